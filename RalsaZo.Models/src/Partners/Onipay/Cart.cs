namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Shopping Cart
    /// Field obligatory for MerchantCategoryID forming MCC Octa, for other MCC does not need to fill
    /// </summary>
    public class Cart
    {
        /// <summary>
        /// SKU (Stock Keeping Unit) is the stock code of an article
        /// </summary>
        public string sku { get; set; }

        /// <summary>
        /// Barcode
        /// </summary>
        public string productBarcode { get; set; }

        /// <summary>
        /// Product category
        /// </summary>
        public string productCategory { get; set; }

        /// <summary>
        /// Product name
        /// </summary>
        public string productName { get; set; }

        /// <summary>
        /// Product description
        /// </summary>
        public string productDescription { get; set; }

        /// <summary>
        /// Unit cost
        /// </summary>
        public int unitCost { get; set; }

        /// <summary>
        /// Quantity purchased
        /// </summary>
        public int quantity { get; set; }

        /// <summary>
        /// Item registration time or First day of stock
        /// </summary>
        public string dateCreation { get; set; }
    }
}
