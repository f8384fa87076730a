/*
 * Holds one address type as a numeric ID and its display name.
 */
namespace RalsaZo.Models.Person
{
    public class AddressType
    {
        public int AddressTypeID { get; set; }
        public string Name { get; set; }
    }
}
