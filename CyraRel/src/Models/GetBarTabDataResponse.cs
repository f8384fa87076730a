/*
 * Bundles the reference data used for bar tabs: companies, item categories and their notes, items
 * and grids, and the button groups, buttons and button items. It also carries the printers linked
 * to button groups, combos and bar tabs, the bar tab change reasons, and the bar tabs themselves.
 */
using System.Collections.Generic;

namespace CyraRel.Models
{
    public class GetBarTabDataResponse : BaseResponse
    {
        public List<RalsaZo.Models.Sync.Company> Companies { get; set; }

        public List<RalsaZo.Models.Sync.ItemCategory> ItemCategories { get; set; }

        public List<RalsaZo.Models.Sync.ItemCategoryNote> ItemCategoryNotes { get; set; }

        public List<RalsaZo.Models.Sync.Item> Items { get; set; }

        public List<RalsaZo.Models.Sync.ButtonGroup> ButtonGroups { get; set; }

        public List<RalsaZo.Models.Sync.Button> Buttons { get; set; }

        public List<RalsaZo.Models.Sync.ButtonItem> ButtonItems { get; set; }

        /// <summary>
        /// These three lists link printers to button groups, button item combos and combo items
        /// respectively.
        /// </summary>
        public List<RalsaZo.Models.Sync.ButtonGroupPrinter> ButtonGroupPrinters { get; set; }

        public List<RalsaZo.Models.Sync.ButtonItemComboPrinter> ButtonItemComboPrinters { get; set; }

        public List<RalsaZo.Models.Sync.ButtonComboItemPrinter> ButtonComboItemPrinters { get; set; }

        public List<RalsaZo.Models.Sync.BarTabChangeReason> BarTabChangeReason { get; set; }

        public List<RalsaZo.Models.Sync.BarTabPrinter> BarTabPrinters { get; set; }

        public List<RalsaZo.Models.Sync.Grid> Grids { get; set; }

        public List<RalsaZo.Models.Sync.BarTab> BarTabs { get; set; }
    }
}
