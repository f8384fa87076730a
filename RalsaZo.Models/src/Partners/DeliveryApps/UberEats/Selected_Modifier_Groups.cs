/*
 * Models a chosen modifier group on an ordered item, holding both the options added and the
 * options taken away. Selected_Items and Removed_Items have the same fields but stay separate
 * types, so each array keeps its own element type.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.DeliveryApps.UberEats
{
    [IgnoreAngularGenerator]
    public class Selected_Modifier_Groups
    {
        public String id { get; set; }
        public String title { get; set; }
        public String external_data { get; set; }
        public Selected_Items[] selected_items { get; set; }
        public Removed_Items[] removed_items { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Selected_Items
    {
        public String id { get; set; }
        public String title { get; set; }
        public String external_data { get; set; }
        public int quantity { get; set; }
        public Price price { get; set; }
        /// <summary>
        /// Keeping default_quantity beside quantity shows a change from the default, for example
        /// quantity 2 against a default of 1.
        /// </summary>
        public int default_quantity { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Removed_Items
    {
        public string id { get; set; }
        public string title { get; set; }
        public string external_data { get; set; }
        public int quantity { get; set; }
        public Price price { get; set; }
        /// <summary>
        /// Mirrors Selected_Items field for field, so a removed option keeps its price and default
        /// count.
        /// </summary>
        public int default_quantity { get; set; }
    }
}
