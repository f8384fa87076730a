/*
 * Extends the sale order request with the order id and follow-up email returned for it, and can
 * fill itself from an existing request.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
   public class VtexSaleOrderResponse : VtexSaleOrderRequest
    {
        public string orderId { get; set; }
        public string followUpEmail { get; set; }

        /// <summary>
        /// Assigns the ten listed fields from the request and leaves orderId, followUpEmail and any
        /// other inherited members unchanged. A null request throws.
        /// </summary>
        public void FromRequest(VtexSaleOrderRequest request)
        {
            ClientProfileData = request.ClientProfileData;
            Items = request.Items;
            MarketingData = request.MarketingData;
            MarketplaceOrderId = request.MarketplaceOrderId;
            MarketplacePaymentValue = request.MarketplacePaymentValue;
            MarketplaceServicesEndpoint = request.MarketplaceServicesEndpoint;
            OpenTextField = request.OpenTextField;
            paymentData = request.paymentData;
            ShippingData = request.ShippingData;
            totals = request.totals;
        }
    }
}
