/*
 * Ways to build the ICMS ST tax basis, numbered 1 to 6, each with a Portuguese
 * DescriptionAttribute; here ListPrice is 1 and Margin is 5, unlike in IcmsTaxBasisModeEnum.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Fiscal
{
    public enum IcmsSTTaxBasisModeEnum
    {
        [Description("Preço tabelado ou máximo sugerido")]
        ListPrice = 1,
        [Description("Lista Negativa (valor)")]
        NegativeList = 2,
        [Description("Lista Positiva (valor)")]
        PositiveList = 3,
        [Description("Lista Neutra (valor)")]
        NeutralList = 4,
        [Description("Margem Valor Agregado(%)")]
        Margin = 5,
        [Description("Pauta (valor)")]
        Tariff = 6,
    }
}
