/*
 * Query for one user's opt-in status under a contract term code.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class GetOptInStatusRequest
    {
        public string contractTermCode { get; set; }

        public string userIdentifier { get; set; }
    }
}
