/*
 * Holds a customer's name, document, phones and email, together with separate billing and shipping
 * addresses.
 */
namespace RalsaZo.Models.Partners.Provu
{
    public class ProvuSimpleCustomer
    {
        public string Name { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentType { get; set; }
        public string Phone { get; set; }
        public string CellPhone { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Both addresses use ProvuSimpleDeliveryAddress as separate references, so they can differ
        /// and either one can be null.
        /// </summary>
        public ProvuSimpleDeliveryAddress BillingAddress { get; set; }
        public ProvuSimpleDeliveryAddress ShippingAddress { get; set; }
    }
}
