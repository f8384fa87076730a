/*
 * Invoice totals: a decimal InvoiceTotal plus int counts of invoices and clients.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportPosTransactionsAliquotSummaryDb
    {
        public decimal InvoiceTotal { get; set; }
        public int InvoiceQuantity { get; set; }
        public int ClientQuantity { get; set; }
    }
}
