/*
 * Two report modes, EventType = 1 and EntryType = 2; 0 is undefined.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Report
{
    public enum ReportFinancialDreTypeEnum
    {
        EventType = 1,
        EntryType = 2
    }
}
