/*
 * Holds a postal address as eight strings; Install uses this type for its nested Address.
 */
namespace RalsaZo.Models.Register
{
    public class InstallAddress
    {
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
    }
}
