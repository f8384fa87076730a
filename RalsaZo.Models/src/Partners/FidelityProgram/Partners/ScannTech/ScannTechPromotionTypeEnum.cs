/*
 * Promotion kinds with Spanish member names and Portuguese Description templates using x, y and z
 * as placeholders; values run 1 to 6, leaving 0, the default, unnamed.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.FidelityProgram.Partners.ScannTech
{
    public enum ScannTechPromotionTypeEnum
    {
        [Description("Leve x e pague y")]
        LLEVA_PAGA = 1,
        [Description("Leve x e ganhe Desconto de y%")]
        DESCUENTO_VARIABLE = 2,
        [Description("Leve x por R$ y")]
        PRECIO_FIJO = 3,
        [Description("Leve x e ganhe y")]
        ADICIONAL_REGALO = 4,
        [Description("Leve x e ganhe desconto de y% em z")]
        ADICIONAL_DESCUENTO = 5,
        [Description("Leve x e ganhe Desconto de R$ y")]
        DESCUENTO_FIJO = 6
    }

}
