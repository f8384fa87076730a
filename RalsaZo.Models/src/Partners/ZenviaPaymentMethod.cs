/*
 * Describes a payment method by name, code and mode, with its selectable options.
 */
namespace RalsaZo.Models.Partners
{
    using System.Collections.Generic;

    public class ZenviaPaymentMethod
    {
        public string Name { get; set; }

        public int Code { get; set; }

        public string PaymentMode { get; set; }

        public List<ZenviaPaymentMethodOption> Options { get; set; }

    }
}
