/*
 * Describes an invoice issued outside the usual order flow: client with billing and delivery
 * addresses, items, dates, related IDs and stored totals.
 */
#region Usings

using RalsaZo.Models.Person;
using System;
using System.Collections.Generic;

#endregion

namespace RalsaZo.Models.Fiscal
{
    public class OtherInvoice
    {
        #region Extra Properties

        /// <summary>
        /// Client, the two addresses and Items are objects beside the plain IDs below, which this
        /// class does not keep in step.
        /// </summary>
        public Client Client { get; set; }

        public ClientAddress BillingAddress { get; set; }

        public ClientAddress DeliveryAddress { get; set; }

        /// <summary>
        /// No constructor, so Items is null until assigned.
        /// </summary>
        public List<OtherInvoiceItem> Items { get; set; }
        #endregion

        #region Properties

        public int OtherInvoiceID { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime DeliveryDate { get; set; }

        /// <summary>
        /// CancelDate is not nullable, so an invoice that is not cancelled reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CancelDate { get; set; }

        public int ClientID { get; set; }

        public int ClientAddressID { get; set; }

        public int DeliveryAddressID { get; set; }

        public int InvoiceID { get; set; }

        public long InvoiceNumber { get; set; }

        public int TransactionNatureID { get; set; }

        public int TransactionNatureCfopID { get; set; }

        /// <summary>
        /// The totals are stored values; nothing here sums items, taxes, shipping and insurance
        /// into InvoiceTotal.
        /// </summary>
        public decimal ItensTotal { get; set; }

        public decimal AditionalTaxes { get; set; }

        public decimal Shipping { get; set; }

        public decimal Insurance { get; set; }

        public decimal InvoiceTotal { get; set; }

        #endregion
    }
}
