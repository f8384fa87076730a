/*
 * Plain data record that pairs a client type ID and name with two decimal discount values.
 */
namespace RalsaZo.Models.Sync
{
    public class ClientType
    {
        public int ClientTypeID { get; set; }

        public string Name { get; set; }

        public decimal Discount { get; set; }

        public decimal WholesaleDiscount { get; set; }
    }
}
