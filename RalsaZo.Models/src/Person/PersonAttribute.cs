/*
 * Stores one named value of an attribute type for the person given by PersonID.
 */
namespace RalsaZo.Models.Person
{
    public class PersonAttribute
    {
        public int PersonAttributeID { get; set; }
        public int PersonID { get; set; }
        public string Value { get; set; }
        public int AttributeTypeID { get; set; }
        public string Name { get; set; }
    }
}
