/*
 * Payment history row with date and value as readonly fields, plus XmlUrl and PdfUrl strings.
 */
using System;

namespace RalsaZo.Models.UpStore
{
    public class UpstorePaymentTransactionHistory
    {
        public readonly DateTime Date;
        public readonly decimal PaymentValue;
        public string XmlUrl;
        public string PdfUrl;
    }
}
