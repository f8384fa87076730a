/*
 * Wraps a CancelDetailsRequest under order, and the constructor creates it, so order is not null
 * right after construction.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio.Cancel
{
    public class CancelOrderResquest
    {
        public CancelOrderResquest()
        {
            order = new CancelDetailsRequest();
        }

        public CancelDetailsRequest order { get; set; }
    }

    public class CancelDetailsRequest
    {
        public string id { get; set; }
        /// <summary>
        /// reason_id is held as a string, not a number.
        /// </summary>
        public string reason_id { get; set; }
        public string description { get; set; }
    }
}
