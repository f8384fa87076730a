using Ardalis.SmartEnum;
using System;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Future-instalment record, type 5. It sums what falls due from the file's generation date
    /// onward.
    /// </summary>
    public class ParcelaFutura : Registro
    {
        /// <summary>
        /// 05 – Registro Parcela Futura
        /// </summary>
        public int TipoRegistro { get { return 5; } }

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
        /// Até 40 caracteres
        /// Número único do Contrato na Fonte
        /// </summary>
        public string NumeroUnico { get; set; }

        /// <summary>
        /// 8 dígitos - DDMMAAAA
        /// Data de vencimento da parcela
        /// </summary>
        public DateTime? DataVencimentoProximaParcela { get; set; }

        /// <summary>
        /// 1 caractere
        /// Periodicidade da Parcela:
        ///  M - Registro Mensal
        ///  B - Registro Bimestral
        ///  T - Registro Trimestral
        ///  E - Registro Semestral
        ///  A - Registro Anual
        /// </summary>
        public string PeriodicidadeParcelasFuturas { get; set; }

        /// <summary>
        /// 16 dígitos
        /// Somatoria das parcelas futuras com vencimento a partir da data de geração do arquivo
        /// </summary>
        public long? ValorProximaParcela { get; set; }
        
        /// <summary>
        /// Até 3 digitos
        /// Numero de parcelas a vencer
        /// </summary>
        public int QuantidadeParcelasAVencer { get; set; }

        /// <summary>
        /// Até 3 digitos
        /// Numero de parcelas a Pagar
        /// </summary>
        public int QuantidadeParcelasAPagar { get; set; }

        /// <summary>
        /// Builds the type-5 line. The two counts are always written, including 0.
        /// </summary>
        public string GetAsTextLine()
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(TipoRegistro.ToString());
            strReturn.Append("|");
            strReturn.Append(TipoCliente.ToString());
            strReturn.Append("|");
            strReturn.Append(Identificacao.ToString().PadLeft(14, '0'));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(NumeroUnico, 40));
            strReturn.Append("|");
            // With no next due date, the field is left empty between delimiters.
            if (DataVencimentoProximaParcela.HasValue)
            {
                strReturn.Append(DataVencimentoProximaParcela.Value.ToString("ddMMyyyy"));
            }
            strReturn.Append("|");
            strReturn.Append(PeriodicidadeParcelasFuturas);
            strReturn.Append("|");
            if (ValorProximaParcela.HasValue)
            {
                // The sum is written as bare digits with no padding.
                strReturn.Append(ValorProximaParcela.Value.ToString());
            }
            strReturn.Append("|");
            strReturn.Append(QuantidadeParcelasAVencer.ToString());
            strReturn.Append("|");
            strReturn.Append(QuantidadeParcelasAPagar.ToString());

            return strReturn.ToString();
        }
    }
}
