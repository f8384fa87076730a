/*
 * Request payload carrying a single BrabedorAccessToken string.
 */
namespace RalsaZo.Models.Security
{
    public class RegisterBrabedorRequest
    {
        public string BrabedorAccessToken { get; set; }
    }
}
