/*
 * Bundles a token reply, a FinancialAccount and an Account into one object.
 */
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.Btg
{
    public class UserConfig
    {
        public TokenResponse tokenResponse { get; set; }
        public FinancialAccount financialAccount { get; set; }
        public Account account { get; set; }
    }
}
