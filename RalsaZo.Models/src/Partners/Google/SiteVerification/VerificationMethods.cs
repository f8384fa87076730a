/*
 * Two site verification methods, FILE as 0 and META as 1.
 */
namespace RalsaZo.Models.Partners.Google.SiteVerification
{
    public enum VerificationMethods
    {
        FILE,
        META
    }
}
