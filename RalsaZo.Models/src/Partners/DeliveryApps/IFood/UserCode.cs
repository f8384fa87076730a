/*
 * Holds authorizationCodeVerifier and verificationUrlComplete strings, both null until set.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class UserCode
    {
        public string authorizationCodeVerifier { get; set; }
        public string verificationUrlComplete { get; set; }
    }
}
