/*
 * Payment details for an order: provider and method enums, installments, date, billet URL, link,
 * QR data and the transaction list. Value is an int, and Transactions is null until set.
 */
using System.Collections.Generic;
using System;

namespace RalsaZo.Models.UpStore
{
    public class UpStoreOrderPayment
    {
        public string BilletUrl { get; set; }
        public DateTime Date { get; set; }
        public int Installments { get; set; }
        public string Link { get; set; }
        public UpStorePaymentMethodsEnum PaymentMethod { get; set; }
        public UpStorePaymentProvidersEnum PaymentProvider { get; set; }
        public string QrCode { get; set; }
        public string QrCodeBase64 { get; set; }
        public int Value { get; set; }
        public List<UpStorePaymentTransaction> Transactions { get; set; }
    }
}
