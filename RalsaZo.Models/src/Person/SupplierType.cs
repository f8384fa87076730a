/*
 * A named supplier category, flagged when it is predefined.
 */
namespace RalsaZo.Models.Person
{
    public class SupplierType
    {
        public int SupplierTypeID { get; set; }
        public string Name { get; set; }
        public bool IsPreDefined { get; set; }
    }
}
