/*
 * OpenFacil account settings plus wallet shapes: a wallet with enable and key flags, and an
 * available wallet with a name, value and Pix flag.
 */
namespace RalsaZo.Models.Partners.OpenFacil
{
    public class Account
    {
        /// <summary>
        /// Phone format -> (553599990000)
        /// </summary>
        public string Phone { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Kept as plain text, so nothing in this type checks what it holds.
        /// </summary>
        public string CustomerJson { get; set; }
        public int PaymentTypeID { get; set; }
        public bool IsActive { get; set; }
        public string Token { get; set; }
    }

    public class Wallet
    {
        public string wallet { get; set; }
        public string walletkey { get; set; }
        public bool enable { get; set; }
        public bool hasKey { get; set; }
        public string key { get; set; }
    }

    public class AvailableWallet
    {
        public string name { get; set; }
        public string value { get; set; }
        public bool isPix { get; set; }
    }
}
