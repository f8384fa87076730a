/*
 * Holds a product's stock data: id, sku, name and quantity as strings, plus per-variant entries.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Xtech
{
	public class XtechGetStock
    {
		public string id { get; set; }
		public string sku { get; set; }
		public string name { get; set; }
		public string quantity { get; set; }
		public List<XtechGetStockVariant> variants { get; set; }
	}
}
