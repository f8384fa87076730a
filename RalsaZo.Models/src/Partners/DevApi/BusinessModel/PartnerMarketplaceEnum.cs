/*
 * Marketplace partners numbered 1 to 6, each with a fixed string in its Description attribute;
 * code needing that string must read the attribute, since ToString returns the member name.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.DevApi.BusinessModel
{
    public enum PartnerMarketplaceEnum
    {
        [Description("60118875e54f0b00327fad5c")]
        B2W = 1,
        [Description("60252f98544e4c0032eeab3e")]
        MercadoLivre = 2,
        [Description("60116f26e54f0b00327fa53e")]
        MagazineLuiza= 3,
        [Description("602cf8eb544e4c0032ef6e0c")]
        ViaVarejo = 4,
        [Description("600ac81fe54f0b00327f4b00")]
        Bling = 5,
        [Description("6011b9c2e54f0b00327fb6b1")]
        ContaAzul = 6
    }
}
