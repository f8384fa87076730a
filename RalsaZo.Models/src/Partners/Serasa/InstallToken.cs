/*
 * Stores an access token with its user, business and target IDs, an expiry kept as a string and a
 * status flag.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class InstallToken
    {
        public string UserId { get; set; }
        public string BusinessId { get; set; }
        public string AccessToken { get; set; }
        public string TargetId { get; set; }
        public string ExpiresIn { get; set; }
        public bool Status { get; set; }
    }
}
