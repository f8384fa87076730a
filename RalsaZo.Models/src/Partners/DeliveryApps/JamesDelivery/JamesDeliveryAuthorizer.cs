/*
 * Holds an item line of product code, description, unit price and quantity. It also holds a
 * response listing orders, each with a pre-order id and a payment breakdown of total, subtotal,
 * fees, method and discount, with all amounts in decimal.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.JamesDelivery
{
    public class JamesDeliveryAuthorizerItems
    {
        /// <summary>
        /// cProd is a string here but a long in JamesDeliveryProducts, so moving codes between the
        /// two needs parsing.
        /// </summary>
        public string cProd { get; set; }
        public string descr { get; set; }
        public decimal precoUnit { get; set; }
        public decimal qtde { get; set; }
    }
    public class JamesDeliveryAuthorizerResponse
    {
        public System.Collections.Generic.List<JamesDeliveryAuthorizerOrderResponse> orders { get; set; }
    }
    public class JamesDeliveryAuthorizerOrderResponse
    {
        public string pre_order_id { get; set; }
        public JamesDeliveryAuthorizerOrderPaymentResponse payment { get; set; }
    }
    public class JamesDeliveryAuthorizerOrderPaymentResponse
    {
        public decimal total { get; set; }
        public decimal sub_total { get; set; }
        public decimal service_fee { get; set; }
        public decimal delivery_fee { get; set; }
        public string payment_method { get; set; }
        public decimal discount { get; set; }
    }
}
