/*
 * Manifest events as explicit six-digit codes, each with a Portuguese DescriptionAttribute; no
 * member is 0, so the default names none.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceManifestEnum
    {
        [Description("Confirmacao da Operação")]
        ConfirmationOperation = 210200,
        [Description("Ciência da Operação")]
        OperationScience = 210210,
        [Description("Deconhecimento da operacao")]
        OperationAwareness = 210220,
        [Description("Operação não Realizada")]
        OperationNotPerformed = 210240,
    }
}
