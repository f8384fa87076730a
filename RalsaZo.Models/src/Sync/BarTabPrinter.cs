/*
 * Plain data record that links a bar tab, by numeric ID, to one printer number, with its change
 * time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class BarTabPrinter
    {
        public long ID { get; set; }

        public long BarTabID { get; set; }

        public int PrinterNumber { get; set; }

        public DateTime LastChange { get; set; }
    }
}
