/*
 * Bar tab listing with total, available and in-use counts alongside the list. Nothing in this
 * class ties the counts to the list's length.
 */
using System.Collections.Generic;

namespace CyraRel.Models
{
    public class ListBarTabResponse : BaseResponse
    {
        public int TotalQuantity { get; set; }

        public int AvailableQuantity { get; set; }

        public int InUseQuantity { get; set; }

        public List<RalsaZo.Models.Sync.BarTab> BarTabs { get; set; }
    }
}
