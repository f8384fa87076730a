/*
 * User profile with full name, document, birth date as a string, email and mobile phone.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaUser
    {
        public string FullName { get; set; }
        public SerasaDocument Document { get; set; }
        public string BirthDate { get; set; }
        public SerasaEmail Email { get; set; }
        public Mobile Mobile { get; set; }
    }
}
