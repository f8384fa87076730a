/*
 * Request body for registering an attendance. The constructor presets the type, a fixed client
 * CPF, the availability code and the realization type. The caller sets the start time, CNPJ,
 * moment and description.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorWL
{
    public class AttendanceRequest
    {
        public string tipo { get; set; }
        public string dataHoraInicio { get; set; }
        public string cpfCliente { get; set; }
        public string cnpjEmpreendimento { get; set; }
        public string codDisponibilizacao { get; set; }
        public string tipoRealizacao { get; set; }
        public AttendanceProduct codMomento  { get; set; }
        public string descRealizacao { get; set; }

        public AttendanceRequest()
        {
            this.tipo = "REGISTRO_FERRAMENTA";
            this.cpfCliente = "99999999999";
            // The availability code is looked up under the BrabedorWL:CodeAvailability key each
            // time an instance is constructed.
            this.codDisponibilizacao = RalsaZo.Library.Configuration.GetString("BrabedorWL:CodeAvailability", null, true);
            this.tipoRealizacao = "NFE";
        }
    }
}
