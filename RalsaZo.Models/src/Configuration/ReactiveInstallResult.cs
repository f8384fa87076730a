/*
 * Result data for one install: its ID, domain, email and a message.
 */
namespace RalsaZo.Models.Configuration
{
    public class ReactiveInstallResult
    {
        public int InstallID { get; set; }

        public string Domain { get; set; }

        public string Email { get; set; }

        public string Message { get; set; }
    }
}
