/*
 * Asks to change an install's domain, giving the new domain, email, install ID and auth token.
 */
namespace RalsaZo.Models.Register
{
    public class ChangeDomainRequest
    {
        public string newDomain { get; set; }
        public string email { get; set; }
        public int installID { get; set; }
        public string authToken { get; set; }
    }
}
