/*
 * Holds fidelity program partner settings as plain settable properties with no logic; only enabled
 * has a default, true, and the rest start at null or zero.
 */
namespace RalsaZo.Models.Partners.FidelityProgram
{
    public class FidelityProgramConfig
    {
        public bool enabled { get; set; } = true;
        public string ApiUrl { get; set; }
        public string Scope { get; set; }
        public string ClientID { get; set; }
        public decimal SaleValueMinimumToReceivePoints { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so when never set it holds DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime ExpirationDate { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ApiKey { get; set; }
        public string ClientSecret { get; set; }        
        public string OfferCode { get; set; }
        public int CurrencyConvertion { get; set; }
        public string ContractTermCode { get; set; }
    }
}
