/*
 * Describes one product by its name, price, text fields, categories and a sales id.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.MyTapp
{
    public class ProductMyTapp
    {
        public string name { get; set; }
        /// <summary>
        /// Price is a double, so a decimal amount such as 0.1 is stored as a binary approximation.
        /// </summary>
        public double price { get; set; }
        public string description { get; set; }
        public string sku { get; set; }
        public string type { get; set; }
        /// <summary>
        /// This is nullable, so visibility can be true, false or left unset.
        /// </summary>
        public bool? visible { get; set; }
        public List<CategoryMyTapp> category { get; set; }
        public string image_beer { get; set; }
        public int product_sales_id { get; set; }
    }
}
