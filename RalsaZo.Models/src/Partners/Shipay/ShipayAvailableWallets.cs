/*
 * Lists a payment type's wallets together with its optional id and active flag.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    using System.Collections.Generic;

    public class ShipayAvailableWallets
    {
        public int? PaymentTypeID { get; set; }

        public bool PaymentTypeActive { get; set; }

        public List<ShipayWallet> Wallets { get; set; }
    }
}
