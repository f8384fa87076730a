/*
 * The constructor fixes the statement descriptor to "RalsaZo" and nests a BOLETO funding
 * instrument carrying the given expiration date string.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipCreateBilletRequest
    {
        public string StatementDescriptor { get; set; }
        public MoipFundingInstrument FundingInstrument { get; set; }

        public MoipCreateBilletRequest(string expirationDate)
        {
            StatementDescriptor = "RalsaZo";
            FundingInstrument = new MoipFundingInstrument(expirationDate);
        }
    }
}
