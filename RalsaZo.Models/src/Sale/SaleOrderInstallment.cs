/*
 * One installment of a sale order, keyed by SaleOrderID, with date, sale value, value, interest
 * and discount, number and count, balance, payment type and condition by ID and object, protest
 * settings, and optional billet, partner transaction and B2c payment objects. All fields are plain
 * properties, and Value is not computed from SaleValue, Interest or Discount here.
 */
using System;

using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;

namespace RalsaZo.Models.Sale
{
    public class SaleOrderInstallment
    {
        public int SaleOrderInstallmentID { get; set; }

        public int SaleOrderID { get; set; }

        public DateTime Date { get; set; }

        public decimal SaleValue { get; set; }

        public decimal Value { get; set; }

        public decimal Interest { get; set; }

        public decimal Discount { get; set; }

        /// <summary>
        /// InstallmentNumber and InstallmentCount are separate ints, and nothing here checks the
        /// number against the count.
        /// </summary>
        public int InstallmentNumber { get; set; }

        public int InstallmentCount { get; set; }

        public string Description { get; set; }

        public string InvoiceDocument { get; set; }

        // Valor será setado a partir da última transacao .
        public decimal Balance { get; set; }

        public int EventID { get; set; }

        /// <summary>
        /// Nullable, so an installment with no recorded payment date leaves it null.
        /// </summary>
        public DateTime? LastPaymentDate { get; set; }

        public Billet Billet { get; set; }

        public PartnerTransaction PartnerTransaction { get; set; }

        public int PaymentTypeID { get; set; }

        public int PaymentConditionID { get; set; }

        /// <summary>
        /// Usado para lançar o código do parcelamento
        /// </summary>
        public long PaymentGuid { get; set; }

        public bool IsAccepted { get; set; }

        public bool ToProtest { get; set; }

        /// <summary>
        /// Nullable, beside the plain ToProtest flag.
        /// </summary>
        public int? DaysToProtest { get; set; }

        /// <summary>
        /// A nullable int, not an enum.
        /// </summary>
        public int? PaymentProvider { get; set; }

        public PaymentType PaymentType { get; set; }

        public PaymentCondition PaymentCondition { get; set; }

        public B2cSaleOrderPayment B2cSaleOrderPayment { get; set; }
    }
}
