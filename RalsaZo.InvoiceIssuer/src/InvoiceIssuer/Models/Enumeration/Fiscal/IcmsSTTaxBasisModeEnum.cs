/*
 * ICMS-ST tax base modes numbered 1 to 7. ListPrice and OperationValue reuse names from
 * IcmsTaxBasisModeEnum but with different values: 1 and 7 here, 2 and 4 there. Converting between
 * the two enums by number therefore mismatches them.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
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
        [Description("Valor da Operação")]
        OperationValue = 7
    }
}
