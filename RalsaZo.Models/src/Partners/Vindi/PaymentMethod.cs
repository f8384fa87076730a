/*
 * Holds a single code string.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class PaymentMethod
    {
        public string code { get; set; }
    }
}
