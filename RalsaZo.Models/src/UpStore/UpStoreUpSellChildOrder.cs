/*
 * Links an order and a signature to an UpSellOrderID.
 */
namespace RalsaZo.Models.UPStore
{
    public class UpStoreUpSellChildOrder
    {
        public int OrderID { get; set; }
        public int SignatureID { get; set; }
        public int UpSellOrderID { get; set; }
    }
}
