/*
 * Property bag holding a contact's name, email and phone, with no behaviour.
 */
namespace RalsaZo.Models.B2cIntegration.ContabilidadeConsciente
{
    public class ContabilidadeConscienteEmail
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
