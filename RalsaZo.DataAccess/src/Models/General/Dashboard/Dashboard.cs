/*
 * The general dashboard, holding two graph lists: financial and sales.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.General.Dashboard
{
    public class Dashboard
    {
        public List<DashboardFinancialGraph> DashBoardFinancialGraph { get; set; }
        public List<DashboardSalesGraph> DashBoardSalesGraph { get; set; }
    }
}
