/*
 * Three small data holders: a response with a message, a client check with situacao, and an
 * install that pairs InstallID with Cnpj and Cpf strings.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    public class AttendanceResponse
    {
        public string message { get; set; }
    }

    public class IsClientResponse
    {
        public string situacao { get; set; }
    }
    
    public class InstallToCheck
    {
        public int InstallID { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
    }
    
}
