/*
 * Partner account settings: an active flag, a scope, an item and a payment type. The payment type
 * uses its full path, which pins it to the Financial type.
 */
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.SuperTroco
{
    public class AccountInformation
    {
        public bool active { get; set; }

        public string scope { get; set; }

        public RalsaZo.Models.Financial.PaymentType paymentType { get; set; }

        public Item item { get; set; }
    }
}
