/*
 * Holds one responsible person's details; BirthDate stays a string and PersonRoleType a plain int,
 * so neither is validated here.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public class LegalResponsible
    {
        public string TaxNumber { get; set; }
        public string Mail { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string BirthDate { get; set; }
        public int PersonRoleType { get; set; }
        public string MotherFullName { get; set; }
        public string Nationality { get; set; }
    }
}
