/*
 * Describes one wallet set up for a POS: name, payment condition, flags, external id and minimum
 * payment.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayWallet
    {
        public string WalletName { get; set; }

        public int? PaymentConditionID { get; set; }

        public bool PaymentConditionActive { get; set; }

        public bool Active { get; set; }

        public bool Favorite { get; set; }

        public string ExternalWalletID { get; set; }

        public int? ShipayPosConfigurationWalletID { get; set; }

        /// <summary>
        /// Decimal, so a minimum such as 1.50 is stored exactly.
        /// </summary>
        public decimal MinimumPaymentValue { get; set; }

        public int PosID { get; set; }
    }
}
