/*
 * Request body for one attendance record. The constructor fixes tipo, cpfCliente and
 * tipoRealizacao and reads codDisponibilizacao from configuration. The caller must set
 * dataHoraInicio, cnpjEmpreendimento, codMomento and descRealizacao.
 */
using RalsaZo.Library;

namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    public class AttendanceRequest
    {
        public string tipo { get; set; }
        public string dataHoraInicio { get; set; }
        public string cpfCliente { get; set; }
        public string cnpjEmpreendimento { get; set; }
        public string codDisponibilizacao { get; set; }
        public string tipoRealizacao { get; set; }
        /// <summary>
        /// Despite the cod prefix, codMomento holds an AttendanceProduct object and not a string.
        /// </summary>
        public AttendanceProduct codMomento { get; set; }
        public string descRealizacao { get; set; }

        public AttendanceRequest()
        {
            tipo = "REGISTRO_FERRAMENTA";
            cpfCliente = "99999999999";
            codDisponibilizacao = RalsaZo.Library.Configuration.GetString("BrabedorBR:CodeAvailability", null, true);
            tipoRealizacao = "SCN";
        }

    }
}
