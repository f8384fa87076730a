/*
 * Consumer presence codes 0 to 5 and 9; no member takes 6 to 8.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceConsumerPresenceCodeEnum
    {
        NotApplicable = 0,
        Presential = 1,
        NotPresentialInternet = 2,
        NotPresentialPhone = 3,
        Delivery = 4,
        PresentialOutCompany = 5,
        NotPresential = 9
    }
}
