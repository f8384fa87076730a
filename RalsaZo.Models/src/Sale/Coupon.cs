/*
 * Describes a sale coupon as scalar IDs and amounts, plus lists of items, payment types,
 * conditions and installments, and loaded Client, Operator and Seller objects. Each ID and its
 * matching object are separate properties, so setting one does not fill the other.
 */
using System;
using System.Collections.Generic;

using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;

namespace RalsaZo.Models.Sale
{

    public class Coupon
    {
        public int CouponID { get; set; }

        public int PdvID { get; set; }

        public int OperatorID { get; set; }

        public int OmegaID { get; set; }

        /// <summary>
        /// Nullable, so a coupon can exist without a client, while SellerID and OperatorID are
        /// plain ints that default to 0 when unset.
        /// </summary>
        public int? ClientID { get; set; }

        public int SellerID { get; set; }

        public int? InvoiceID { get; set; }

        public string OfflineID { get; set; }

        public string ClientCPF { get; set; }

        public decimal Subtotal { get; set; }

        public decimal Discount { get; set; }

        public decimal Total { get; set; }

        public decimal PaidValue { get; set; }

        public decimal Exchange { get; set; }

        public DateTime IssueDate { get; set; }

        public bool IsCanceled { get; set; }

        /// <summary>
        /// Nothing here initializes the lists, so they stay null until assigned and callers must
        /// create or check them before use.
        /// </summary>
        public List<PaymentType> PaymentType { get; set; }

        public List<PaymentCondition> PaymentCondition { get; set; }

        public List<CouponItem> Items { get; set; }

        public List<CouponPaymentInstallment> Installments { get; set; }

        public Client Client { get; set; }

        public Employee Operator { get; set; }

        public Employee Seller { get; set; }
    }
}
