/*
 * One sold product. Price, discount and netPrice are decimals, while quantity and addition are
 * ints. netPrice is stored, not computed from the others.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueSaleProduct
    {
        public int productReference { get; set; }
        public string status { get; set; }
        public string barcode { get; set; }
        public string description { get; set; }
        public int quantity { get; set; }
        public decimal price { get; set; }
        public decimal discount { get; set; }
        public int addition { get; set; }
        public decimal netPrice { get; set; }
    }
}
