/*
 * Holds Name, AlternativeName, IE and CNPJ as plain strings, with no format checking.
 */
namespace RalsaZo.Models.Partners.Brivato
{
    public class PersonViewModel
    {
        public string Name { get; set; }
        public string AlternativeName { get; set; }
        public string IE { get; set; }
        public string CNPJ { get; set; }
    }
}
