/*
 * Holds a person's contact and tax details. BirthDate is a string whose format this class does not
 * enforce, and PersonRoleType is an int that defaults to 0.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PersonLimitedAccount
    {
        public string Name { get; set; }
        public int PersonRoleType { get; set; }
        public bool PubliclyExposedPerson { get; set; }
        public string Phone { get; set; }
        public string Mail { get; set; }
        public string BirthDate { get; set; }
        public string TaxNumber { get; set; }
    }
}
