/*
 * Describes one ordered item. quantity is decimal, prices sit in nested UnitPrice and TotalPrice
 * objects, and the chosen options come as a list of OptionOrder; each of these is null until
 * assigned.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class ItemOrder
    {
        public string id { get; set; }
        public string name { get; set; }
        public decimal quantity { get; set; }
        public string specialInstructions { get; set; }
        public string externalCode { get; set; }
        public string ean { get; set; }
        public TotalPrice totalPrice { get; set; }
        public UnitPrice unitPrice { get; set; }
        public List<OptionOrder> options { get; set; }
    }
}
