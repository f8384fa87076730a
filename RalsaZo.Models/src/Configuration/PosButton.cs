/*
 * A POS button within a group, with its order, its name, its items and its combo printers.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class PosButton
    {
        /// <summary>
        /// Only the item list is created here, so items can be added right away;
        /// PosButtonComboPrinterList stays null until assigned.
        /// </summary>
        public PosButton()
        {
            this.PosButtonItemList = new List<PosButtonItem>();
        }
        public long PosButtonID { get; set; }
        public long PosButtonGroupID { get; set; }
        public string PosButtonGroupName { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public long TempID { get; set; }
        public int ItemID { get; set; }

        public virtual List<PosButtonItem> PosButtonItemList { get; set; }
        public virtual List<PosButtonComboPrinter> PosButtonComboPrinterList { get; set; }
    }
}
