/*
 * ICMS tax base modes numbered 1 to 4. Margin is 1 here but 5 in IcmsSTTaxBasisModeEnum, so the
 * two enums cannot be swapped by value.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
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
        OperationValue = 4
    }
}
