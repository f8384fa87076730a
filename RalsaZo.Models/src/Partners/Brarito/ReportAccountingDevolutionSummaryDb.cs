/*
 * Devolution totals: a decimal DevolutionTotal plus int counts of devolutions and clients.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportAccountingDevolutionSummaryDb
    {
        public decimal DevolutionTotal { get; set; }
        public int DevolutionQuantity { get; set; }
        public int ClientQuantity { get; set; }
    }
}
