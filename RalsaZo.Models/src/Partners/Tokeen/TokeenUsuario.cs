/*
 * Holds a user's external code, the company's external code, and the user's cpf, email, name and
 * phone as strings.
 */
namespace RalsaZo.Models.Partners.Tokeen
{
    public class TokeenUsuario
    {
        public string codigoExterno { get; set; }
        public string codigoExternoEmpresa { get; set; }
        public string cpf { get; set; }
        public string email { get; set; }
        public string nome { get; set; }
        public string telefone { get; set; }
    }
}
