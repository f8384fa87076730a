/*
 * Bar tab dashboard data as four graph lists: client count, financial, per hour and per week.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.General.Dashboard
{
    public class BartabDashboard
    {
        public List<BartabDashboardClientCountGraph> BartabDashBoardClientCountGraph { get; set; }
        public List<BartabDashboardFinancialGraph> BartabDashBoardFinancialGraph { get; set; }
        public List<BartabDashboardHourGraph> BartabDashBoardHourGraph { get; set; }
        public List<BartabDashboardWeekGraph> BartabDashBoardWeekGraph { get; set; }
    }
}
