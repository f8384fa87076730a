/*
 * Authentication result carrying a token, a login and a message.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorSP
{
    public class AuthResponse
    {
        public string token { get; set; }
        public string login { get; set; }
        public string message { get; set; }
    }
}
