/*
 * An installation id with its domain and email, used for recovery lookups.
 */
namespace RalsaZo.Models.Security
{
    public class RecoveryDomainInfo
    {
        public int InstallID { get; set; }
        public string Domain { get; set; }
        public string Email { get; set; }
    }
}
