/*
 * Currencies; BRL is 0, the only member and the default.
 */
namespace RalsaZo.Models.Partners
{
    public enum EnumCurrencyType
    {
        BRL = 0
    }
}
