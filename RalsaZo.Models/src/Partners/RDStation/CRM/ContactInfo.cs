/*
 * Describes one contact for an install: an int user ID, a long install ID, login and contact
 * channels, a profile string and an active flag.
 */
using RalsaZo.Models.Partners.RDStation.CRM;

namespace RalsaZo.Models.Partners.RDStation.CRM
{
    public class ContactInfo
    {
        public int UserID { get; set; }
        public long InstallID { get; set; }
        public string Contact { get; set; }
        public string Login { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Profile { get; set; }
        public bool Active { get; set; }
    }
}
