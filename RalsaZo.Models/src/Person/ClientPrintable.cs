/*
 * Flat, all-string view of a client for printing. Every field, including flags, amounts, dates and
 * IDs, is held as already formatted text, so whatever fills the object decides the formatting.
 */
namespace RalsaZo.Models.Person
{
    public class ClientPrintable
    {
        public string OfficialName { get; set; }
        public string ClientType { get; set; }
        public string PersonEntityType { get; set; }
        public string Blocked { get; set; }
        public string CreditLimit { get; set; }
        public string Observation { get; set; }
        /// <summary>
        /// This field stands for a whole group of data, as do Address, Contact, BankDetail,
        /// Document, Credit and History below. Each one holds a single preformatted block rather
        /// than a list.
        /// </summary>
        public string PersonEntityInformation { get; set; }
        public string Name { get; set; }
        public string Site { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentIssuer { get; set; }
        public string DocumentState { get; set; }
        public string PersonGender { get; set; }
        public string Birthday { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string IcmsContributorTypeID { get; set; }
        public string EmailNfe { get; set; }
        public string IsIssRetained { get; set; }
        public string FinalConsumer { get; set; }
        public string RuralProducer { get; set; }
        public string Address { get; set; }
        public string Contact { get; set; }
        public string BankDetail { get; set; }
        public string Document { get; set; }
        public string Credit { get; set; }
        public string History { get; set; }
        /// <summary>
        /// Holds the current date as text. Nothing here fills it, so the caller must set it.
        /// </summary>
        public string CurrentDate { get; set; }
    }
}
