/*
 * Pairs an install ID with its domain string in one response entry.
 */
namespace RalsaZo.Models.Security
{
    public class ResendPasswordWithEmailResponse
    {
        public int InstallID { get; set; }
        public string Domain { get; set; }
    }
}
