/*
 * Pairs a business-type identifier with its name, set through the two-argument constructor or
 * through the properties after parameterless construction.
 */
namespace RalsaZo.Models.Partners.Brivato
{
    public class BusinessType
    {
        public BusinessType(string businessTypeID, string name)
        {
            this.BusinessTypeID = businessTypeID;
            this.Name = name;
        }
        public BusinessType()
        {

        }
        public virtual string BusinessTypeID { get; set; }
        public virtual string Name { get; set; }
    }
}
