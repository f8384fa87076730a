/*
 * Pairs a numeric sale order status identifier with its name.
 */
namespace RalsaZo.Models.Sale
{
    public class SaleOrderStatus
    {
        public int SaleOrderStatusID { get; set; }

        public string Name { get; set; }

    }//SaleOrderStatus class
}//RalsaZo.Models.Sale namespace
