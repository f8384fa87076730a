/*
 * Holds only an email string for a single sign-on request.
 */
namespace RalsaZo.Models.Partners.Vivo
{
    public class VivoSingleSignOnRequest
    {
        public string email { get; set; }
    }
}
