/*
 * Goomer menu shapes: each ProductMenu names its category and group by both name and id, flags
 * onsite and delivery availability, and lists prices, hours and optional ids. Option describes one
 * optional item with its own price and availability flags.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.Goomer
{
    [Common.IgnoreAngularGenerator]
    public class ProductMenu
    {
        public int id { get; set; }
        public string categoryName { get; set; }
        public int categoryId { get; set; }
        public string groupName { get; set; }
        public int groupId { get; set; }
        public string name { get; set; }
        public bool availableOnsite { get; set; }
        public bool availableDelivery { get; set; }
        public List<Price> prices { get; set; }
        public List<Hour> hours { get; set; }
        /// <summary>
        /// Nullable ints, so an entry may be null; Option.id, by contrast, is non-nullable.
        /// </summary>
        public List<int?> optionals { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Price
    {
        public int? id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Nullable, so a missing price stays null instead of reading as zero.
        /// </summary>
        public float? price { get; set; }
        public string code { get; set; }
        public bool availableOnsite { get; set; }
        public bool availableDelivery { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Hour
    {
        /// <summary>
        /// All four hour fields are strings; nothing here parses them into times.
        /// </summary>
        public string from { get; set; }
        public string to { get; set; }
        public string open { get; set; }
        public string close { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Option
    {
        public int id { get; set; }
        public string name { get; set; }
        public float? price { get; set; }
        public string code { get; set; }
        public bool availableOnsite { get; set; }
        public bool availableDelivery { get; set; }
    }
}
