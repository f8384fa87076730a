/*
 * Groups what a carrier shipment takes from a sale order: order ids, carrier, invoice and items,
 * destination address; the constructor pre-creates the nested objects so callers fill them without
 * null checks.
 */
namespace RalsaZo.Models.Carrier
{
	using System.Collections.Generic;
	using RalsaZo.Library;
	using RalsaZo.Models.Common;
	using RalsaZo.Models.Fiscal;
	public class SaleOrderShipment
	{
		public int SaleOrderId { get; set; }
		public int? B2cSaleOrderID { get; set; }
		public string Carrier { get; set; }
		public Invoice Invoice { get; set; }
		public List<InvoiceItem> InvoiceItems { get; set; }
		public ReceiverAddress DestinationAddress { get; set; }
		public SaleOrderShipment()
		{
			InvoiceItems = new List<InvoiceItem>();
			Invoice = new Invoice();
			DestinationAddress = new ReceiverAddress();
		}
	}
}
