/*
 * Basic client record: an id and an active flag, with nullable name, document and contact fields,
 * so any of those may be absent. The address is split into Address, Number, Complement and
 * District, then City, State, Country and Zipcode.
 */
namespace RalsaZo.Models.Person
{
    public class ClientBasicInfo
    {
        public int ClientID { get; set; }
        public string? OfficialName { get; set; }

        public string? Document { get; set; }
        public string? Email { get; set; }
        public string? Phone { get; set; }
        public bool IsActive { get; set; }

        public string? Address { get; set; }
        public string? Number { get; set; }
        public string? Complement { get; set; }
        public string? District { get; set; }

        public string? City { get; set; }
        public string? State { get; set; }
        public string? Country { get; set; }
        public string? Zipcode { get; set; }
    }
}
