/*
 * The financial dashboard section, holding the list of top payables.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.General.Dashboard
{
    public class Financial
    {
        public List<FinancialTopPayable> TopPayable { get; set; }
    }
}
