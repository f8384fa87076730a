/*
 * Holds the installments, the card holder and card fields, and a payment type id for one payment.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class PaymentInformation
    {
        public int Installments { get; set; }
        public string CreditCardHolder { get; set; }
        public string CreditCardNumber { get; set; }
        public string CreditCardSecurityCode { get; set; }
        /// <summary>
        /// The expiry month and year are strings, so a value such as 05 keeps its leading zero.
        /// </summary>
        public string CreditCardExpiryMonth { get; set; }
        public string CreditCardExpiryYear { get; set; }
        public int PaymentTypeID { get; set; }
    }
}
