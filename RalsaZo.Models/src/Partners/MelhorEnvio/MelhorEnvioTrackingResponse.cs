/*
 * Holds tracking data for one shipment, with identifiers and statuses as strings and every
 * timestamp as text or object.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class MelhorEnvioTrackingResponse
    {
        public string id { get; set; }
        public string protocol { get; set; }
        public string status { get; set; }
        public string tracking { get; set; }
        public string melhorenvio_tracking { get; set; }

        public string created_at { get; set; }
        public string paid_at { get; set; }
        public string generated_at { get; set; }
        public string posted_at { get; set; }
        /// <summary>
        /// The last three timestamps are typed object, so they can hold null or any value and must
        /// be checked before use as dates or text.
        /// </summary>
        public object delivered_at { get; set; }
        public object canceled_at { get; set; }
        public object expired_at { get; set; }
    }
}
