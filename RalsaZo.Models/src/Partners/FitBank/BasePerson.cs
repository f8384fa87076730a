/*
 * Holds a person's identifying and personal details as plain settable properties with no
 * validation, so any string field stays null until assigned.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public class BasePerson
    {
        public string Name { get; set; }
        public string TaxNumber { get; set; }
        public string Mail { get; set; }
        public string Occupation { get; set; }
        public string Nationality { get; set; }
        public string BirthCity { get; set; }
        public string SpouseName { get; set; }
        /// <summary>
        /// BirthDate is a string rather than a DateTime, so no date format is enforced or parsed
        /// here.
        /// </summary>
        public string BirthDate { get; set; }
        public string Nickname { get; set; }
        public bool PubliclyExposedPerson { get; set; }
    }
}
