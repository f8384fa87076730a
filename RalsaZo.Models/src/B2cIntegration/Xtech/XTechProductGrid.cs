/*
 * Models a product variant as a grid entry: XtechItemGrid carries its ids, price, quantity, weight
 * and codes as strings, plus the parent product's price and sale price. option_values lists the
 * option and value pairs, each by id and name, that define the variant.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Xtech
{
    public class XtechItemGrid
    {
        public string id { get; set; }
        public string product_id { get; set; }
        public string price { get; set; }
        public string quantity { get; set; }
        public string weight { get; set; }
        public string sku { get; set; }
        public string gtin_code { get; set; }
        public string variant_details { get; set; }
        public string product_price { get; set; }
        public string product_saleprice { get; set; }

        public List<OptionValue> option_values { get; set; }
    }

    public class OptionValue
    {
        public string option_id { get; set; }
        public string option_name { get; set; }
        public string option_value_id { get; set; }
        public string option_value_name { get; set; }
    }
}
