/*
 * Holds a named, ordered group of POS buttons with its buttons and printer links. The constructor
 * starts the button list empty, but the printer list stays null until assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class PosButtonGroup
    {
        public PosButtonGroup()
        {
            PosButtonList = new List<PosButton>();
        }

        public long PosButtonGroupID { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }

        public long TempID { get; set; }

        public virtual List<PosButton> PosButtonList { get; set; }
        public virtual List<PosButtonGroupPrinter> PosButtonGroupPrinterList { get; set; }
    }
}
