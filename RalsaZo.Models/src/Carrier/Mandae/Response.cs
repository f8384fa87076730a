/*
 * Shapes returned for processed items and pushed tracking updates. Each MandaeProcessedItem pairs
 * the partner item id with its tracking code, URL and price text, and ItemDimensions holds float
 * sizes, where the request Dimensions uses strings. A MandaeTrackingEventUpdate groups one
 * tracking code's events.
 */
namespace RalsaZo.Models.Carrier.Mandae
{
    [Common.IgnoreAngularGenerator]
	public class MandaeProcessedItem
	{
		public int id { get; set; }

		/// <summary>
		/// ID DO OE Vtex
		/// </summary>
		public string partnerItemId { get; set; }
		public string trackingCode { get; set; }
		public string trackingUrl { get; set; }

		/// <summary>
		/// Custo do envio
		/// </summary>
		public string price { get; set; }

		public ItemDimensions dimensions { get; set; }

		public string reference { get; set; }

		public string[] qrCodes { get; set; }
	}

	[Common.IgnoreAngularGenerator]
	public class ItemDimensions
	{
		/// <summary>
		/// Altura
		/// </summary>
		public float height { get; set; }

		/// <summary>
		/// Largura
		/// </summary>
		public float width { get; set; }

		/// <summary>
		/// Comprimento
		/// </summary>
		public float length { get; set; }

		/// <summary>
		/// Peso
		/// </summary>
		public float weight { get; set; }		
	}

	[Common.IgnoreAngularGenerator]
	public class MandaeTrackingEventUpdate
	{
		public string trackingCode { get; set; }
		public string carrierCode { get; set; }
		public string carrierName { get; set; }
		public string idItemParceiro { get; set; }
		public string customerId { get; set; }
		/// <summary>
		/// Event resolves to this namespace's Event, not the Loggi type of the same name.
		/// </summary>
		public Event[] events { get; set; }

	}


	[Common.IgnoreAngularGenerator]
	public class Event
	{
		public string id { get; set; }
		public string date { get; set; }
		/// <summary>
		/// timestamp binds as a DateTime while date stays text, so both forms are kept.
		/// </summary>
		public System.DateTime timestamp { get; set; }
		public string name { get; set; }
		public string description { get; set; }
	}

}
