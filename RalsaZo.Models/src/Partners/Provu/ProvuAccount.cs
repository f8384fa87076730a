/*
 * Holds an account name together with its API key and token.
 */
namespace RalsaZo.Models.Partners.Provu
{
    public class ProvuAccount
    {
        public string Account { get; set; }
        public string ApiKey { get; set; }
        public string ApiToken { get; set; }
    }
}
