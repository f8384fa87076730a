/*
 * Holds only an access_token string, which is null until assigned.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    public class AuthResponse
    {
        public string access_token { get; set; }
    }
}
