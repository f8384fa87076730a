/*
 * Payment details sent with an order: chosen condition, amount, card number, holder, expiry month
 * and year, validation code, installment count, document number and billing address.
 */
namespace RalsaZo.Models.Marketplace
{
    public class PaymentInformationRequestOrder
    {
        /// <summary>
        /// An int here, while PaymentCondition holds paymentConditionID as a string.
        /// </summary>
        public int paymentConditionID { get; set; }
        public decimal value { get; set; }
        public string cardNumber { get; set; }
        public string holderName { get; set; }
        public int dueYear { get; set; }
        public int dueMonth { get; set; }
        public string validationCode { get; set; }
        public int installmentsQuantity { get; set; }
        public string DocumentNumber { get; set; }
        public string BillingAddressStreet { get; set; }
        public string BillingAddressNumber { get; set; }
        public string BillingAddressQuarter { get; set; }
        public string BillingAddressComplement { get; set; }
        public string BillingAddressCity { get; set; }
        public string BillingAddressState { get; set; }
        public string BillingAddressCountry { get; set; }
        public string BillingAddressZipCode { get; set; }
    }
}
