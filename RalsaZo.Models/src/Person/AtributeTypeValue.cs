/*
 * Holds one value of an attribute type, linked by AttributeTypeID, with its name, value, a default
 * flag and a ShowInput flag.
 */
namespace RalsaZo.Models.Person
{
    public class AtributeTypeValue
    {
        public int AttributeTypeValueID { get; set; }
        public int AttributeTypeID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsDefault { get; set; }
        public bool ShowInput { get; set; }
    }
}
