/*
 * Holds an access key together with a POS product id and a payment plan.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayConfiguration
    {
        #region [ Fields ]
        public string AccessKey { get; set; }

        public string PosProductId { get; set; }

        public string PaymentPlan { get; set; }
        #endregion
    }
}
