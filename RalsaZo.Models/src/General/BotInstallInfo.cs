/*
 * Data holder tying an installation ID to a contact email and WhatsApp number, a premium-support
 * flag and a domain.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.General
{
    public class BotInstallInfo
    {
        public int InstallID { get; set; }
        public string Email { get; set; }
        public string WhatsApp { get; set; }
        public bool SuportePremium { get; set; }
        public string Domain { get; set; }
    }
}
