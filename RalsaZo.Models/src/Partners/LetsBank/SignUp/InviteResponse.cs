/*
 * Reports a request count against a maximum number of requests, with a detailed message.
 */
namespace RalsaZo.Models.Partners.LetsBank.SignUp
{
    public class InviteResponse
    {
        public int numberRequests { get; set; }
        public int maxRequests { get; set; }
        public string detailedMessage { get; set; }
    }
}
