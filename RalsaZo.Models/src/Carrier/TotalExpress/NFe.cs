/*
 * Carries one invoice's number, series and key as text, two decimal totals and a DateTime; decimal
 * keeps currency amounts free of binary rounding.
 */
using System;

namespace RalsaZo.Models.Carrier.TotalExpress
{
    [Common.IgnoreAngularGenerator]
    public class NFe
    {
        public string NfeNumero { get; set; }
        public string NfeSerie { get; set; }
        public string NfeChave { get; set; }
        public decimal NfeValTotal { get; set; }
        public decimal NfeValProd { get; set; }
        public DateTime NfeData { get; set; }
    }
}
