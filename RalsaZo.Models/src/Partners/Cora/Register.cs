/*
 * Holds Name, Email, Phone and CNPJ strings, all null until set.
 */
namespace RalsaZo.Models.Partners.Cora
{
    public class Register
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string CNPJ { get; set; }
    }
}
