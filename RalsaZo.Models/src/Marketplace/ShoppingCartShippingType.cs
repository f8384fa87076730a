/*
 * Cart shipping quote: string ID, name, price, estimated days and whether those are business days.
 */
namespace RalsaZo.Models.Marketplace
{
    public class ShoppingCartShippingType
    {
        public string shippingtypeID { get; set; }
        public string name { get; set; }
        public decimal value { get; set; }
        public int shippingEstimateDays { get; set; }
        public bool shippingEstimateIsBusinessDays { get; set; }
    }
}
