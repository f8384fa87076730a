/*
 * Plain data record that links a button item combo, by numeric ID, to one printer number, with its
 * change time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ButtonItemComboPrinter
    {
        public long ID { get; set; }

        public long ButtonItemComboID { get; set; }

        public int PrinterNumber { get; set; }

        public DateTime LastChange { get; set; }
    }
}
