/*
 * Carries a single domain string for a domain check request.
 */
namespace RalsaZo.Models.Register
{
    public class CheckDomainRequest
    {
        public string domain { get; set; }
    }
}
