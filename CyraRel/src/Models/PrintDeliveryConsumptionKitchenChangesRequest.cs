/*
 * A delivery consumption and the changed items to print in the kitchen. It carries the same
 * CurrentPrinterCount and TotalPrinterCount pair that SendConsumptionRequest uses.
 */
using System.Collections.Generic;

namespace CyraRel.Models
{
    public class PrintDeliveryConsumptionKitchenChangesRequest : BaseRequest
    {
        public RalsaZo.Models.Sync.DeliveryConsumption DeliveryConsumption { get; set; }

        public List<RalsaZo.Models.Sync.ConsumptionItem> ConsumptionItems { get; set; }

        public int CurrentPrinterCount { get; set; }

        public int TotalPrinterCount { get; set; }
    }
}
