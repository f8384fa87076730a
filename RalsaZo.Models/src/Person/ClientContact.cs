/*
 * Holds one named contact person of a client, with role, phone and email.
 */
namespace RalsaZo.Models.Person
{
    public class ClientContact
    {
        public int ClientContactID { get; set; }
        public int ClientID { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
