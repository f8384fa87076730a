/*
 * Describes one fulfillment issue on an order: the issue and action types, the root item it
 * concerns with its own action, and how many units were requested compared with how many are
 * available. The types are kept as strings, so any value passes through unchecked.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.UberEats
{
    [IgnoreAngularGenerator]
    public class Fulfillment_Issues
    {
        public string fulfillment_issue_type { get; set; }
        public string fulfillment_action_type { get; set; }
        public Root_Item root_item { get; set; }
        public Item_Availability_Info item_availability_info { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Root_Item
    {
        public string id { get; set; }
        public string instance_id { get; set; }
        public string title { get; set; }
        public string external_data { get; set; }
        public int quantity { get; set; }
        public Fulfillment_Action fulfillment_action { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Fulfillment_Action
    {
        public string fulfillment_action_type { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Item_Availability_Info
    {
        /// <summary>
        /// Example: items_requested 3 and items_available 1 means the order is two units short.
        /// </summary>
        public int items_requested { get; set; }
        public int items_available { get; set; }
    }
}
