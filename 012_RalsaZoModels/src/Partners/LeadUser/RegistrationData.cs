namespace RalsaZo.Models.Partners.LeadUser
{
    public class RegistrationData
    {
    }
}
