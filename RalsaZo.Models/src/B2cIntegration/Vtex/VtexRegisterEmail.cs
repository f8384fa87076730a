/*
 * Property bag with name, email, phone, CNPJ and store URL strings.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexRegisterEmail
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
        public string CNPJ { get; set; }
        public string EcommerceURL { get; set; }
    }
}
