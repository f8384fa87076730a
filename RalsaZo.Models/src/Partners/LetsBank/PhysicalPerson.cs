/*
 * Describes an individual with text identity fields and dates, nullable integer codes and amounts,
 * a nullable politicallyExposedPerson flag, and a nested homeAddress.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class PhysicalPerson
    {
        public string cpf { get; set; }
        public string fullName { get; set; }
        public string sex { get; set; }
        public int? nationalityCode { get; set; }
        public int? maritalStatusCode { get; set; }
        public string spouseFullName { get; set; }
        /// <summary>
        /// Kept as a string, so its format is whatever the caller supplies and nothing here parses
        /// it.
        /// </summary>
        public string birthDate { get; set; }
        public string motherName { get; set; }
        public string fatherName { get; set; }
        public int? professionCode { get; set; }
        /// <summary>
        /// The bool? type keeps three states, so null means not given, which is distinct from
        /// false.
        /// </summary>
        public bool? politicallyExposedPerson { get; set; }
        public int? monthlyIncome { get; set; }
        public int? equityValue { get; set; }
        public Address homeAddress { get; set; }
    }
}
