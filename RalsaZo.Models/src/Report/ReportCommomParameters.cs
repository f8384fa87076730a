/*
 * Carries a start and end date pair for reports; this class does not check their order.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportCommomParameters
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }//ReportCommomParameters
}//RalsaZo.Models.Report namespace
