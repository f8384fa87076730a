/*
 * Sets the regular and wholesale discount that one client type gets on one item, linked by
 * ClientTypeID and ItemID.
 */
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Person
{
    public class ClientTypeItemDiscount
    {
        public int ClientTypeItemDiscountID { get; set; }
        public int ClientTypeID { get; set; }
        public int ItemID { get; set; }
        public string Name { get; set; }
        public decimal Discount { get; set; }
        public decimal WholesaleDiscount { get; set; }

        public Item Item { get; set; }
    }
}
