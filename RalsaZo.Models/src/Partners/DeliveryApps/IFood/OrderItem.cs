/*
 * Describes an ordered item and the options chosen for it, which nest in its options list.
 * Quantities on both classes are decimal, so fractional amounts fit.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class OrderItem
    {
        public string id { get; set; }
        public string name { get; set; }
        public decimal unitPrice { get; set; }
        public string observations { get; set; }
        public string externalCode { get; set; }
        public decimal quantity { get; set; }
        public System.Collections.Generic.List<OrderItemOption> options { get; set; }
    }

    public class OrderItemOption
    {
        public string id { get; set; }
        public string name { get; set; }
        public string externalCode { get; set; }
        public decimal quantity { get; set; }
        public decimal unitPrice { get; set; }
        /// <summary>
        /// addition, price and unitPrice are stored side by side; none of them is computed from
        /// quantity here.
        /// </summary>
        public decimal addition { get; set; }
        public decimal price { get; set; }
    }
}
