/*
 * Operation direction: Entrada is 1 and Saida is 2, with uppercase Portuguese descriptions.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Fiscal
{
    public enum OperationTypeEnum
    {
        [Description("ENTRADA")]
        Entrada = 1,
        [Description("SAÍDA")]
        Saida = 2
    }
}
