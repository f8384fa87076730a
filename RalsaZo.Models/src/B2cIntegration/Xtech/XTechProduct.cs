/*
 * Models a product record for the Xtech integration: XtechItem holds the product with its
 * categories, variants and properties, XtechProductCategory links a category to a product_id, and
 * XtechProductVariant describes one variant with price, stock and codes. Property names are
 * lowercase and snake_case as they stand, so renaming one changes the name that any name-based
 * serializer reads or writes.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Xtech
{
	public class XtechItem
	{
		public string id { get; set; }
		public string enabled { get; set; }
		public string name { get; set; }
		public string sku { get; set; }
		public string slug { get; set; }
		public string description { get; set; }
		public string excerpt { get; set; }
		/// <summary>
		/// Numbers and flags such as price, quantity and enabled are held as strings, so callers
		/// must parse them; XtechProductVariant types price and quantity as decimal and int
		/// instead.
		/// </summary>
		public string price { get; set; }
		public string saleprice { get; set; }
		public string factory_price { get; set; }
		public string installments { get; set; }
		public string quantity { get; set; }
		public string fixed_quantity { get; set; }
		public string track_stock { get; set; }
		public string free_shipping { get; set; }
		public string taxable { get; set; }
		public string shippable { get; set; }
		public string processing_days { get; set; }
		public string weight { get; set; }
		public string height { get; set; }
		public string width { get; set; }
		public string depth { get; set; }
		public string ncm_code { get; set; }
		public string gtin_code { get; set; }
		public string lookable { get; set; }
		public string variant_details { get; set; }
		public string reduction_type { get; set; }
		public string reduction_amount { get; set; }
		public string subscription_days { get; set; }
		public string subscription_period { get; set; }
		public string subscription_trial { get; set; }
		public string seo_title { get; set; }
		public string seo_description { get; set; }
		public string seo_keywords { get; set; }
		public string meta { get; set; }
		public string related_products { get; set; }
		/// <summary>
		/// findBarCode, idItemERP and synched are camel-case and nullable, unlike the string fields
		/// above, so they stay null when no value is set.
		/// </summary>
		public bool? findBarCode { get; set; }
		public int? idItemERP { get; set; }
		public bool? synched { get; set; }

		public List<XtechProductCategory> categories { get; set; }
		/// <summary>
		/// variants is a public field, not a property, so whether it is read or written depends on
		/// whether the serializer in use binds fields.
		/// </summary>
		public List<XtechProductVariant> variants;
		/// <summary>
		/// properties reuses the XtechProductCategory shape.
		/// </summary>
		public List<XtechProductCategory> properties { get; set; }
	}

	public class XtechProductCategory
	{
		public string id { get; set; }
		public string name { get; set; }
		public string slug { get; set; }
		public string product_id { get; set; }
	}
	public class XtechProductVariant
	{
        public string id { get; set; }

        public decimal price { get; set; }

        public int quantity { get; set; }

        public string sku { get; set; }

        public string gtin_code { get; set; }

        public string product_id { get; set; }

        /// <summary>
        /// idSizeApp and idColorApp are nullable ints and stay null when no local size or color id
        /// is set.
        /// </summary>
        public int? idSizeApp { get; set; }

        public int? idColorApp { get; set; }
    }
}
