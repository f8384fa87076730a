/*
 * Plain data record that links a button combo item, by numeric ID, to one printer number, with its
 * change time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ButtonComboItemPrinter
    {
        public long ID { get; set; }

        public long ButtonComboItemID { get; set; }

        public int PrinterNumber { get; set; }

        public DateTime LastChange { get; set; }
    }
}
