/*
 * Kinds of tax numbered one to nine; a zero value names no member.
 */
namespace RalsaZo.Models.Tax
{
    public enum EnumTaxTribute
    {
        ICMS = 1,
        PIS = 2,
        COFINS = 3,
        IPI = 4,
        II = 5,
        ISSQN = 6,
        IRPJ = 7,
        CSLL = 8,
        INSS = 9
    }
}
