/*
 * Outgoing Beblue sale: BeblueSaleSend names the store, terminal and sale reference and nests a
 * BeblueSaleInfo holding document data, payments, products, date and net amount. The completed
 * flag and each payment status are plain values set by the caller; nothing here derives them.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueSaleSend
    {
        public string storeKey { get; set; }
        public string terminalId { get; set; }
        public string saleReference { get; set; }
        public string metadata { get; set; }
        public bool completed { get; set; }
        public BeblueSaleInfo info { get; set; }
    }

    public class BeblueSaleInfo
    {
        public string documentType { get; set; }
        public string documentKey { get; set; }
        public string documentNumber { get; set; }
        public string documentSeries { get; set; }
        public List<BeblueSalePayment> payments { get; set; }
        public List<BeblueSaleProduct> products { get; set; }
        /// <summary>
        /// A value type, so an unset date stays DateTime.MinValue rather than null.
        /// </summary>
        public DateTime date { get; set; }
        public decimal netAmount { get; set; }
        public string taxId { get; set; }
        public string sellerTaxId { get; set; }
        public string saleReference { get; set; }   
    }

    public class BeblueSalePayment
    {
        public int number { get; set; }
        public string type { get; set; }
        public string brand { get; set; }
        /// <summary>
        /// A decimal here, while BeblueUserAuthorization.amount is a double, so moving a value
        /// between them needs a cast.
        /// </summary>
        public decimal amount { get; set; }
        public string paymentReference { get; set; }
        public string metadata { get; set; }
        public string status { get; set; }
        public string paymentId { get; set; }
    }

}
