/*
 * Extends the payment transaction with a provider enum, a token, a request string, signature ID,
 * status, expiry and notification ID, plus install and installment-count integers.
 */
using System;

namespace RalsaZo.Models.UpStore
{
    public class UpStorePaymentTransactionEx : UpStorePaymentTransaction
    {
        #region Properties
        public UpStorePaymentProvidersEnum PaymentProvider { get; set; }
        public string Token { get; set; }
        public string Request { get; set; }
        public int? SignatureID { get; set; }
        public string SignatureStatus { get; set; }
        public DateTime? SignatureExpire { get; set; }
        public string SignatureNotificationID { get; set; }
        public int InstallId { get; set; }
        /// <summary>
        /// This is separate from the inherited Installments, and nothing here keeps the two in
        /// step.
        /// </summary>
        public int InstallmentCount { get; set; }
        public UpStorePaymentTransactionEx()
        { }
        #endregion
    }
}
