/*
 * Pairs a URL string with a payment plan value from the Api namespace.
 */
namespace RalsaZo.Models.Partners.FourReal
{
    public class PlanFourReal
    {
        public string URL { get; set; }
        public Api.EnumPaymentPLan PaymentPlan { get; set; }
    }
}
