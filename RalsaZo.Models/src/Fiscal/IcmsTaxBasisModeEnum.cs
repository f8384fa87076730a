/*
 * Ways to build the ICMS tax basis, numbered 1 to 4. Margin is 1 and ListPrice is 2, so an integer
 * cast from the ST enum lands on a different name.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Fiscal
{
    public enum IcmsTaxBasisModeEnum
    {
        [Description("Margem Valor Agregado (%)")]
        Margin = 1,
        [Description("Pauta (Valor)")]
        ListPrice = 2,
        [Description("Preço Tabelado Máx. (valor)")]
        MaxListPrice = 3,
        [Description("Valor da operação")]
        NeutralListPrice = 4
    }
}
