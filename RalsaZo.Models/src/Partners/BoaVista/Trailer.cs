using Ardalis.SmartEnum;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// File trailer, type 99. The counts must match the lines written, or the totals will not agree
    /// with the file.
    /// </summary>
    public class Trailer : Registro
    {
        /// <summary>
        /// 99 – Registro trailler
        /// </summary>
        public int TipoRegistro { get { return 99; } }

        /// <summary>
        /// 14 dígitos
        /// CNPJ da Fonte que está gerando o arquivo de remessa
        /// </summary>
        public long CnpjFonte { get; set; }

        /// <summary>
        /// 6 Dígitos - Soma das Linhas Cadastros sem o Header e o Trailler
        /// </summary>
        public int RegistrosCadastro { get; set; }

        /// <summary>
        /// 6 Dígitos - Soma das Linhas dos Contratos contidos nos Cadastros
        /// </summary>
        public int RegistrosContrato { get; set; }

        /// <summary>
        /// 6 Dígitos - Soma das Linhas de Parcela contidas nos Contratos
        /// </summary>
        public int RegistrosParcela { get; set; }

        /// <summary>
        /// 6 Dígitos - Soma das Linhas de Contestação contidas nos Contratos
        /// </summary>
        public int RegistrosContestacao { get; set; }

        /// <summary>
        /// Builds the type-99 line. Counts are written unpadded, e.g. 5 becomes "5".
        /// </summary>
        public string GetAsTextLine()
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(TipoRegistro.ToString());
            strReturn.Append("|");
            strReturn.Append(CnpjFonte.ToString().PadLeft(14, '0'));
            strReturn.Append("|");
            strReturn.Append(RegistrosCadastro.ToString());
            strReturn.Append("|");
            strReturn.Append(RegistrosContrato.ToString());
            strReturn.Append("|");
            strReturn.Append(RegistrosParcela.ToString());
            strReturn.Append("|");
            strReturn.Append(RegistrosContestacao.ToString());

            return strReturn.ToString();
        }
    }
}
