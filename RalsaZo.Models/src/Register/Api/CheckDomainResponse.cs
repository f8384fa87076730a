/*
 * Result of checking a domain: a status enum, the domain checked, whether it is valid and the
 * reason.
 */
using RalsaZo.Models.Security;

namespace RalsaZo.Models.Register.Api
{
    public class CheckDomainResponse : BaseResponse
    {
        public RegisterResponseStatusEnum Status { get; set; }

        public string domain { get; set; }
        public bool valid { get; set; }
        public string reason { get; set; }
    }
}
