/*
 * Describes a sale order exchanged with OpenCart as nested classes with no logic. The order header
 * carries amounts, a customer with a main telephone, shipping and billing addresses, and plain
 * items. It also carries kits that group their own items, a payment form and a chosen freight
 * option. Any totals check or mapping is done by the code that fills these objects.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartSaleOrderRequest
    {
        /// <summary>
        /// openCartOrderid is a string here, while
        /// OpenCartSaleOrderStatusUpdateRequest.OpenCartOrderId is an int, so moving an id between
        /// the two needs a conversion.
        /// </summary>
        public string openCartOrderid { get; set; }
        public int saleOrderId { get; set; }
        public DateTime orderDate { get; set; }
        /// <summary>
        /// Each amount below is set on its own; the class derives none of them from the others.
        /// </summary>
        public decimal totalInterestAmount { get; set; }
        public decimal totalAmount { get; set; }
        public decimal total { get; set; }
        public decimal subTotal { get; set; }
        public decimal freightTotal { get; set; }
        public decimal discount { get; set; }
        public OpenCartOrderCustomerRequest customer { get; set; }
        public OpenCartOrderAddressesRequest addresses { get; set; }
        /// <summary>
        /// Kit entries reuse OpenCartOrderItemRequest, so every item inside a kit carries its own
        /// quantity, prices and item code.
        /// </summary>
        public List<OpenCartKitRequest> kit { get; set; }
        public List<OpenCartOrderItemRequest> items { get; set; }
        public OpenCartOrderPaymentRequest paymentForm { get; set; }
        public OpenCartOrderFreightRequest choosenFreightOption { get; set; }
    }

    public class OpenCartOrderCustomerRequest
    {
        public string customerCode { get; set; }
        public string email { get; set; }
        public string gender { get; set; }
        public string cpf { get; set; }
        public string fullName { get; set; }
        /// <summary>
        /// telephones holds only a main number, split into a ddd part and a number part, both kept
        /// as strings.
        /// </summary>
        public OpenCartOrderCustomerTelephoneRequest telephones { get; set; }
    }

    public class OpenCartOrderCustomerTelephoneRequest
    {
        public OpenCartOrderCustomerTelephoneMainRequest main { get; set; }
    }

    public class OpenCartOrderCustomerTelephoneMainRequest
    {
        public string ddd { get; set; }
        public string number { get; set; }
    }

    public class OpenCartOrderCustomerTypePFRequest
    {
        public string gender { get; set; }
        public string cpf { get; set; }
        public string fullName { get; set; }
    }

    public class OpenCartOrderAddressesRequest
    {
        public OpenCartOrderAddressRequest shipping { get; set; }
        public OpenCartOrderAddressRequest billing { get; set; }
    }

    public class OpenCartKitRequest
    {
        public string name { get; set; }
        public List<OpenCartOrderItemRequest> items { get; set; }

    }

    public class OpenCartOrderItemRequest
    {
        public int quantity { get; set; }
        /// <summary>
        /// totalPrice and price are separate fields; nothing here computes totalPrice from quantity
        /// times price.
        /// </summary>
        public decimal totalPrice { get; set; }
        public decimal price { get; set; }
        public string itemCode { get; set; }
        public string customMessage { get; set; }
    }


    public class OpenCartOrderPaymentRequest
    {
        public decimal value { get; set; }
        /// <summary>
        /// installment is a whole-number count, while value holds the paid amount as a decimal.
        /// </summary>
        public int installment { get; set; }
        public string type { get; set; }
    }

    public class OpenCartSaleOrderResponse
    {

    }
}
