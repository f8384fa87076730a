/*
 * Holds a nullable id and a code string.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class PaymentCompany
    {
        public int? id { get; set; }
        public string code { get; set; }
    }
}
