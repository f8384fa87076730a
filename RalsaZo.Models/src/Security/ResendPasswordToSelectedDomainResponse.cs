/*
 * Response holding a single int Status and no other data.
 */
namespace RalsaZo.Models.Security
{
    public class ResendPasswordToSelectedDomainResponse
    {
        public int Status { get; set; }
    }
}
