/*
 * Holds a stored card's token, expiration, first six and last four digits, and its payment company
 * and method.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class PaymentProfile
    {
        public int? id { get; set; }
        public string token { get; set; }
        public string card_expiration { get; set; }
        public string card_number_last_four { get; set; }
        public PaymentCompany payment_company { get; set; }
        public PaymentMethod payment_method { get; set; }
        public string card_number_first_six { get; set; }
    }
}
