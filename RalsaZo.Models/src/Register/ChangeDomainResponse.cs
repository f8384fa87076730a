/*
 * Adds nothing to BaseResponse, so it carries only the success flag and messages.
 */
namespace RalsaZo.Models.Register
{
    public class ChangeDomainResponse : BaseResponse
    {
    }
}
