/*
 * Collects a lead's contact data, company, subject and message, along with two contact-channel
 * flags.
 */
namespace RalsaZo.Models.Partners.Nexxera
{
    public class NexxeraLead
    {
        public string Name { get; set; }
        /// <summary>
        /// EmailContact holds the address as text, and the bool Email below is a separate flag.
        /// </summary>
        public string EmailContact { get; set; }
        public string Phone { get; set; }
        public string CompanyName { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public bool Email { get; set; }
        public bool Whatsapp { get; set; }
    }
}
