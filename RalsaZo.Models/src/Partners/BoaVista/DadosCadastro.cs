/*
 * Builds one pipe-delimited registration line for the source company from a tracking log. The line
 * combines the company's CNPJ and name with four fixed values.
 */
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    public class DadosCadastro
    {
        public long CnpjFonte { get; set; }
        public string RazaoSocial { get; set; }
        public string TipoLayoutHomologado { get { return "MKUP"; } }
        public string TipoConexao { get { return "Fonte Direta"; } }
        public string TipoProcessamento { get { return "Completo"; } }
        public string ControlaBastao { get { return "Nao"; } }

        public DadosCadastro(TrackingLog trackingLog)
        {
            // long.Parse throws on a null, empty or punctuated value, so the tracking log's Cnpj
            // must hold digits only.
            CnpjFonte = long.Parse(trackingLog.Cnpj);
            RazaoSocial = trackingLog.OfficialName;
        }

        public string GetAsTextLine()
        {
            StringBuilder strReturn = new StringBuilder();
            // Left-pads to 14 digits, restoring any leading zero lost by the parse; for example,
            // 1234567000190 becomes 01234567000190.
            strReturn.Append(CnpjFonte.ToString().PadLeft(14, '0'));
            strReturn.Append("|");
            // RazaoSocial must be non-null, and it is written whole rather than cut to a maximum
            // length.
            strReturn.Append(RazaoSocial.ToString());
            strReturn.Append("|");
            strReturn.Append(TipoLayoutHomologado.ToString());
            strReturn.Append("|");
            strReturn.Append(TipoConexao.ToString());
            strReturn.Append("|");
            strReturn.Append(TipoProcessamento.ToString());
            strReturn.Append("|");
            strReturn.Append(ControlaBastao.ToString());

            return strReturn.ToString();
        }
    }
}
