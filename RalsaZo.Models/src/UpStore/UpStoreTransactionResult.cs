/*
 * Reports the result of a payment for an order. It holds the order and transaction status, link,
 * QR code and billet URL, provider and method enums, installments, token, request, signature
 * details, an error message, and a list of transactions.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.UpStore
{
    public class UpStoreTransactionResult
    {
        #region Properties
        public int OrderID { get; set; }
        public UpStoreOrderStatusEnum OrderStatus { get; set; }
        public string TransactionID { get; set; }
        public UpStoreTransactionStatusEnum Status { get; set; }
        public string PaymentLink { get; set; }
        public string PaymentQrCode { get; set; }
        public string PaymentBilletUrl { get; set; }
        public UpStorePaymentProvidersEnum PaymentProvider { get; set; }
        /// <summary>
        /// This is an enum, whereas UpStorePaymentTransaction.PaymentMethod is an int.
        /// </summary>
        public UpStorePaymentMethodsEnum PaymentMethod { get; set; }
        public int Installments { get; set; }
        public string Token { get; set; }
        public string Request { get; set; }
        public int? SignatureID { get; set; }
        public string SignatureStatus { get; set; }
        public DateTime? SignatureExpire { get; set; }
        public string SignatureNotificationID { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The constructor does not create this list, so it stays null until it is assigned.
        /// </summary>
        public List<UpStorePaymentTransaction> Transactions { get; set; }
        public UpStoreTransactionResult()
        { }
        #endregion
    }
}
