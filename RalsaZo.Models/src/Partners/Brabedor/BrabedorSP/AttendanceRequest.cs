/*
 * Bundles an idProduto of type AttendanceProduct with cnpj, cpf and descRealizacao strings.
 * dataAtendimento is also a string, so the caller sets its format.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorSP
{
    public class AttendanceRequest
    {
        public AttendanceProduct idProduto { get; set; }
        public string cnpj { get; set; }
        public string cpf { get; set; }
        public string dataAtendimento { get; set; }
        public string descRealizacao { get; set; }
    }
}
