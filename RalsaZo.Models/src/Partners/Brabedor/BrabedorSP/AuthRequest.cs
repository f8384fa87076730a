/*
 * Credentials body with login and senha strings, sent for authentication.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorSP
{
    public class AuthRequest
    {
        public string login { get; set; }
        public string senha { get; set; }
    }
}
