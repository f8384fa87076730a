/*
 * Tax kinds numbered 1 to 8, with no zero member.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum TaxTribute
    {
        ICMS = 1,
        PIS = 2,
        COFINS = 3,
        IPI = 4,
        II = 5,
        ISSQN = 6,
        PISST = 7,
        COFINSST = 8
    }
}
