/*
 * Request payload carrying an email and an optional, nullable source ID.
 */
namespace RalsaZo.Models.Security
{
    public class DomainsByEmailRequest
    {
        public string Email { get; set; }
        public int? SourceId { get; set; }
    }
}
