/*
 * Payment plans numbered 1 to 4; 0, the default, names none.
 */
namespace RalsaZo.Models.Partners.FourReal.Api
{
    public enum EnumPaymentPLan
    {
        BasicPayment = 1,
        ProfessionalPayment = 2,
        NinjaPayment = 3,

        Premiumi = 4,
    }
}
