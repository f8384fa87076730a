using Ardalis.SmartEnum;
using System;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Dispute record, type 6. It is listed under a contract in Contrato.Contestacoes.
    /// </summary>
    public class Contestacao : Registro
    {
        /// <summary>
        /// 6 – Registro Trailler Contestação
        /// </summary>
        public int TipoRegistro { get { return 6; } }

        /// <summary>
        /// 14 dígitos
        /// CNPJ da entidade que concedeu o crédito/financiamento sendo contestado.
        /// </summary>
        public long? CnpjContratacao { get; set; }

        /// <summary>
        /// 02 – Pessoa Jurídica
        /// </summary>
        public int TipoCliente { get; set; }

        /// <summary>
        /// 14 dígitos
        /// Identificador único do cliente na fonte
        /// </summary>
        public long Identificacao { get; set; }

        /// <summary>
        /// 22 dígitos 
        /// Numero unico de contestação. Valor único de cada contestação 
        /// </summary>
        public long NumeroUnicoContestacao { get; set; }

        public string TipoContestacao { get; set; }

        public DateTime DataHoraAcolhimento { get; set; }

        public int CodigoOcorrenciaContestacao { get; set; }

        /// <summary>
        /// Até 40 caracteres
        /// Número único do Contrato na Fonte
        /// </summary>
        public string NumeroUnico { get; set; }

        /// <summary>
        /// Até 480 caracteres
        /// </summary>
        public string Justificativa { get; set; }

        /// <summary>
        /// Builds the type-6 line. Every field keeps its "|" even when it is empty, so field
        /// positions stay fixed.
        /// </summary>
        public string GetAsTextLine()
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(TipoRegistro.ToString());
            strReturn.Append("|");
            // With no lending CNPJ, the field is left empty rather than zero-filled.
            if (CnpjContratacao.HasValue)
            {
                strReturn.Append(CnpjContratacao.Value.ToString().PadLeft(14, '0'));
            }
            strReturn.Append("|");
            strReturn.Append(TipoCliente.ToString());
            strReturn.Append("|");
            strReturn.Append(Identificacao.ToString().PadLeft(14, '0'));
            strReturn.Append("|");
            // Pads to 22 digits. A long holds at most 19 digits, so the result always starts with
            // at least three zeros.
            strReturn.Append(NumeroUnicoContestacao.ToString().PadLeft(22,'0'));
            strReturn.Append("|");
            strReturn.Append(TipoContestacao.ToString());
            strReturn.Append("|");
            // Timestamp written as "ddMMyyyy-HHmmss", e.g. 6 Sep 2011 14:30:05 becomes
            // "06092011-143005".
            strReturn.Append(DataHoraAcolhimento.ToString("ddMMyyyy-HHmmss"));
            strReturn.Append("|");
            // Outcome code padded to 5 digits, e.g. 7 becomes "00007".
            strReturn.Append(CodigoOcorrenciaContestacao.ToString().PadLeft(5, '0'));
            strReturn.Append("|");
            // Contract number limited to 40 and justification to 480 via Utils.Left.
            strReturn.Append(Utils.Left(NumeroUnico, 40));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(Justificativa, 480));


            return strReturn.ToString();
        }
    }
}
