/*
 * Holds one variant's id, sku, price, quantity and weight, all as strings.
 */
namespace RalsaZo.Models.B2cIntegration.Xtech
{
	public class XtechGetStockVariant
    {
		public string id { get; set; }
		public string sku { get; set; }
		public string price { get; set; }
		public string quantity { get; set; }
		public string weight { get; set; }
	}
}
