/*
 * Request payload carrying a single BrabedorAccessToken string and nothing else.
 */
namespace RalsaZo.Models.Security
{
    public class ListByBrabedorUserRequest
    {
        public string BrabedorAccessToken { get; set; }
    }
}
