/*
 * Holds one contact of a supplier by name, role, phone and email, keyed by its own id.
 */
namespace RalsaZo.Models.Person
{
    public class SupplierContact
    {
        public int SupplierContactID { get; set; }
        public int SupplierID { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
