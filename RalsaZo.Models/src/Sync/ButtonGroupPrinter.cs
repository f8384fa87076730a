/*
 * Plain data record that links a button group, by numeric ID, to one printer number, with its
 * change time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ButtonGroupPrinter
    {
        public long ID { get; set; }

        public long ButtonGroupID { get; set; }

        public int PrinterNumber { get; set; }

        public DateTime LastChange { get; set; }
    }
}
