/*
 * Plain data record that gives one item, by ID and description, decimal discount values under a
 * client type.
 */
namespace RalsaZo.Models.Sync
{
    public class PriceItem
    {
        public int ID { get; set; }

        public int ClientTypeID { get; set; }

        public int ItemID { get; set; }

        public string ItemDescription { get; set; }

        public decimal Discount { get; set; }

        public decimal WholesaleDiscount { get; set; }
    }
}
