/*
 * Inquiry lookup kinds: by receipt (0) or by invoice (1).
 */
using System.ComponentModel;

namespace RalsaZo.Enums.InvoiceIssuer
{
    public enum InquireType
    {
        [Description("Recibo")] Receipt = 0,
        [Description("Nota Fiscal")] Invoice = 1
    }
}
