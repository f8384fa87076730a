/*
 * Mini banner kinds with implicit values 0 to 3; a DescriptionAttribute lookup finds display text
 * only on LojaSegura and ParcelasEspeciais.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Ecommerce
{
    public enum MiniBannerTypeEnum
    {
        Frete,
        [Description("Loja Segura")]
        LojaSegura,
        Descontos,
        [Description("Parcelas Especiais")]
        ParcelasEspeciais
    }
}
