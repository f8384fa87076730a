/*
 * Holds only an access_token string, which is null until assigned.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorCpe
{
    public class AuthResponse
    {
        public string access_token { get; set; }
    }
}
