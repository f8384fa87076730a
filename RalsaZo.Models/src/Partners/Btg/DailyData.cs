/*
 * Shapes a daily report: DailyData holds DailyRow entries plus a separate quantityRows count. Each
 * row pairs a customer Person with a DailyBalance and with payable and receivable cash-flow
 * buckets. Ticket records one processing run: its base date, start and end times, status and error
 * text.
 */
using System;

namespace RalsaZo.Models.Partners.Btg
{

    public class DailyBalance
    {
        public int timeWhithCustomerFromErp { get; set; }
        public int cashFlowBalance { get; set; }
        public int cashFlowStock { get; set; }
        public int cashFlowOpenSupplier { get; set; }
    }

    public class DailyCashFlowClass
    {
        /// <summary>
        /// The bucket set is three overdue counts (90, 30 and 15 days), eighteen
        /// provisionedUntilDays steps of five days from 5 to 90, and one provisionedOverDays_90,
        /// which makes twenty-two ints in all.
        /// </summary>
        public int overdueDays_90 { get; set; }
        public int overdueDays_30 { get; set; }
        public int overdueDays_15 { get; set; }
        public int provisionedUntilDays_5 { get; set; }
        public int provisionedUntilDays_10 { get; set; }
        public int provisionedUntilDays_15 { get; set; }
        public int provisionedUntilDays_20 { get; set; }
        public int provisionedUntilDays_25 { get; set; }
        public int provisionedUntilDays_30 { get; set; }
        public int provisionedUntilDays_35 { get; set; }
        public int provisionedUntilDays_40 { get; set; }
        public int provisionedUntilDays_45 { get; set; }
        public int provisionedUntilDays_50 { get; set; }
        public int provisionedUntilDays_55 { get; set; }
        public int provisionedUntilDays_60 { get; set; }
        public int provisionedUntilDays_65 { get; set; }
        public int provisionedUntilDays_70 { get; set; }
        public int provisionedUntilDays_75 { get; set; }
        public int provisionedUntilDays_80 { get; set; }
        public int provisionedUntilDays_85 { get; set; }
        public int provisionedUntilDays_90 { get; set; }
        public int provisionedOverDays_90 { get; set; }
    }

    /// <summary>
    /// Payable and receivable add no members. DailyRow holds one of each, and both share the same
    /// twenty-two buckets.
    /// </summary>
    public class DailyCashFlowPayable : DailyCashFlowClass
    {
    }

    public class DailyCashFlowReceivable : DailyCashFlowClass
    {
    }

    public class DailyRow
    {
        public Person customer { get; set; }
        public DailyBalance dailyBalance { get; set; }
        public DailyCashFlowPayable dailyCashFlowPayable { get; set; }
        public DailyCashFlowReceivable dailyCashFlowReceivable { get; set; }
    }

    public class DailyData
    {
        public System.Collections.Generic.List<DailyRow> dailyRows { get; set; }
        /// <summary>
        /// quantityRows is set on its own and is not derived from dailyRows, so the two can
        /// disagree.
        /// </summary>
        public int quantityRows { get; set; }
    }

    public class Ticket
    {
        public int id { get; set; }
        public DateTime baseDate { get; set; }
        /// <summary>
        /// Non-nullable DateTime fields read as DateTime.MinValue until they are set.
        /// </summary>
        public DateTime startProcess { get; set; }
        public DateTime endProcess { get; set; }
        public string status { get; set; }
        public int quantityRows { get; set; }
        public string ticket { get; set; }
        public string errorMessage { get; set; }
    }
}
