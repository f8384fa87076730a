/*
 * Fiscal document models selected on each issuer request.
 */
using System.ComponentModel;

namespace RalsaZo.Enums.InvoiceIssuer
{
    public enum InvoiceModel
    {
        /// <summary>
        /// The enum values run from 1 to 7, while each Description holds a separate two-digit code,
        /// so NFe stores 1 but its Description reads 55.
        /// </summary>
        [Description("55")] NFe = 1,
        [Description("65")] NFCe = 2,
        [Description("75")] NFSe = 3,
        [Description("59")] SAT = 4,
        [Description("57")] CTe = 5,
        [Description("58")] MDFe = 6,
        [Description("60")] DFe = 7
    }
}
