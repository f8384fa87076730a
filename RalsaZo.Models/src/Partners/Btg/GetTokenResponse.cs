/*
 * A BaseResponse that also carries a FinancialAccount.
 */
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.Btg
{
    public class GetTokenResponse : BaseResponse
    {
        public FinancialAccount financialAccount { get; set; }
    }
}
