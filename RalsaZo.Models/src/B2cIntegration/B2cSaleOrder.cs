/*
 * Tracks one store order with its store id, order number and local id, the list of integration
 * statuses, the local SaleOrder, an error flag and message, and the raw JSON request and response
 * kept as strings.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrder
    {
        public int B2cSaleOrderID { get; set; }

        public int b2cPlatformID { get; set; }

        public int B2cConfigurationID { get; set; }

        public int OrderEcommerceID { get; set; }

        public string OrderNumber { get; set; }

        public int OrderAppID { get; set; }

        public List<string> OrderStatusIntegration { get; set; }

        public Sale.SaleOrder SaleOrder { get; set; }

        public bool Error { get; set; }

        public string Message { get; set; }

        public string JsonRequest { get; set; }

        public string JsonResponse { get; set; }
        
        public int? CarrierPersonId { get; set; }
    }
}
