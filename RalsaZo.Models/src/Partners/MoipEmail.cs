/*
 * Wraps an email address as a nested Address object, as used by MoipCreateAccountRequest.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipEmail
    {
        public string Address { get; set; }
    }
}
