/*
 * A numbered bar tab with an active flag and two printer lists: bar tab printers and consumption
 * printers.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class BarTab
    {
        public int BarTabID { get; set; }
        public List<PosBarTabPrinter> BarTabPrinters { get; set; }
        public List<PosConsumptionPrinter> ConsumptionPrinters { get; set; }
        public bool IsActive { get; set; }
        public int Number { get; set; }
    }
}
