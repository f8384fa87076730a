/*
 * Holds two request shapes. One links an item to a category by merchant id, external code and
 * order. The other carries an item's status, price, shifts, bounds and text.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class CategoryItemLinkRequest
    {
        public int merchantId { get; set; }
        public string externalCode { get; set; }
        public int order { get; set; }
    }
    [Common.IgnoreAngularGenerator()]
    public class ItemRequest
    {
        public string status { get; set; }
        public ItemPriceRequest price { get; set; }
        public string externalCode { get; set; }
        public int index { get; set; }
        public List<Shifts> shifts { get; set; }
        /// <summary>
        /// max and min default to 0 when unset, which can't be told apart from an explicit zero
        /// bound.
        /// </summary>
        public int max { get; set; }
        public int min { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }
}
