/*
 * Describes one conflicting item: identifiers from several code spaces, name, availability, a
 * Price, quantity bounds, and untyped tag and problem arrays.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class ItemConflict
    {
        public string restaurantUuid { get; set; }
        public string code { get; set; }
        public string posCode { get; set; }
        public string partnerCode { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string availability { get; set; }
        public Price price { get; set; }
        /// <summary>
        /// These are non-nullable ints, so an unset bound reads as 0, the same as an explicit 0.
        /// </summary>
        public int minQuantity { get; set; }
        public int maxQuantity { get; set; }
        public object[] tags { get; set; }
        public string productId { get; set; }
        public object[] problems { get; set; }
    }
}
