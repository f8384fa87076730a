/*
 * Adds an account category filter to the link carried by BaseRequest.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class AccountListRequest: BaseRequest
    {
        public string AccountCategory { get; set; }
    }
}
