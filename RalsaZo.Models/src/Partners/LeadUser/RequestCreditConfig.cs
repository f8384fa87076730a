
/*
 * Wraps a single RegistrationData for a credit request.
 */
namespace RalsaZo.Models.Partners.LeadUser
{
    public class RequestCreditConfig
    {
        public RegistrationData RegistrationData { get; set; }
    }
}
