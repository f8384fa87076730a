/*
 * Beblue payment-authorization request: the outer wrapper nests a sale id and one
 * BeblueUserAuthorization, which carries the payment reference, type, amount, and a credentials
 * object of user, password and code strings.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueUserAuthorizationRequest
    {
        public BeblueUserAuthorizationSend UserAuthorizationSend { get; set; }
    }

    public class BeblueUserAuthorizationSend
    {
        public string SaleId { get; set; }
        public BeblueUserAuthorization UserAuthorization { get; set; }
    }

    public class BeblueUserAuthorization
    {
        public string paymentReference { get; set; }
        public string metadata { get; set; }
        public string type { get; set; }
        /// <summary>
        /// A double, unlike the decimal amounts in BeblueSalePayment.
        /// </summary>
        public double amount { get; set; }
        public BeblueUserAuthorizationCredentials credentials { get; set; }
    }

    public class BeblueUserAuthorizationCredentials
    {
        public string user { get; set; }
        public string password { get; set; }
        public string code { get; set; }
    }
}
