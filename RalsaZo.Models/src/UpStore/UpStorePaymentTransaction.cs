/*
 * Describes one payment transaction for an order: identifiers, date, status, payment method and
 * installments, and the amount. It also holds the link, barcode and expiry given for payment, card
 * brand, hash, last four digits and expiration. The gateway's own transaction and signature IDs,
 * statuses and current period bounds are kept as well.
 */
using System;

namespace RalsaZo.Models.UpStore
{
    public class UpStorePaymentTransaction
    {
        #region Properties
        public string Transaction { get; set; }
        public string SignaturePlanID { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public UpStoreTransactionStatusEnum Status { get; set; }
        public int OrderID { get; set; }
        /// <summary>
        /// This is a plain int, while UpStoreTransactionResult types PaymentMethod as
        /// UpStorePaymentMethodsEnum, so copying between the two needs a cast.
        /// </summary>
        public int PaymentMethod { get; set; }
        public int Installments { get; set; }
        public string PaymentLink { get; set; }
        public string PaymentBarcode { get; set; }
        /// <summary>
        /// This is nullable, like the gateway dates and InvoiceID, so these fields stay null when
        /// no value is supplied.
        /// </summary>
        public DateTime? PaymentExpirationDate { get; set; }
        public decimal PaymentValue { get; set; }
        public string CardBrand { get; set; }
        public string CreditdCardHash { get; set; }
        public string CardLastFour { get; set; }
        public string CardExpiration { get; set; }
        public string GatewayTransactionID { get; set; }
        public DateTime? GatewayTransactionDate { get; set; }
        public string GatewayTransactionStatusID { get; set; }
        public string GatewaySignatureID { get; set; }
        public DateTime? GatewaySignatureCurrentPeriodStart { get; set; }
        public DateTime? GatewaySignatureCurrentPeriodEnd { get; set; }
        public string GatewaySignatureStatusID { get; set; }
        public int? InvoiceID { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// The parameterless constructor leaves every property at its default: null strings, zero
        /// numbers and null nullable dates.
        /// </summary>
        public UpStorePaymentTransaction()
        { }
        #endregion
    }
}
