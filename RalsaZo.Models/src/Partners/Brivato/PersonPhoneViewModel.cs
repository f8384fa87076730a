/*
 * Holds a phone Number with its Observation and ContactType, all plain strings.
 */
namespace RalsaZo.Models.Partners.Brivato
{
    public class PersonPhoneViewModel
    {
        public string Observation { get; set; }
        public string Number { get; set; }
        public string ContactType { get; set; }
    }
}
