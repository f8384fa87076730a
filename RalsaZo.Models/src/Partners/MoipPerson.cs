/*
 * Person section of an account request: names, tax and identity documents, birth date as a string,
 * phone and address; nested parts start null.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipPerson
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public MoipTaxDocument TaxDocument { get; set; }
        public MoipIdentityDocument IdentityDocument { get; set; }
        public string BirthDate { get; set; }
        public MoipPhone Phone { get; set; }
        public MoipAddress Address { get; set; }
    }
}
