/*
 * Extends BaseResponse with a status enum, the domain, a validity flag and a reason.
 */
namespace RalsaZo.Models.Register
{
    public class CheckDomainResponse : BaseResponse
    {
        public RegisterResponseStatusEnum Status { get; set; }
        public string domain { get; set; }
        public bool valid { get; set; }
        public string reason { get; set; }
    }
}
