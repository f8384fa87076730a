/*
 * One tax row per Date and PdvNumber, with IcmsAliquot, IcmsTaxCalculationBase and IcmsTotal held
 * as decimals.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportPosTransactionsAliquotDb
    {
        public DateTime Date { get; set; }
        public int PdvNumber { get; set; }
        public decimal IcmsAliquot { get; set; }
        public decimal IcmsTaxCalculationBase { get; set; }
        public decimal IcmsTotal { get; set; }
    }
}
