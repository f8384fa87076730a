using Ardalis.SmartEnum;
using System;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Instalment record, type 4. It belongs to a contract's Parcelas list.
    /// </summary>
    public class Parcela : Registro
    {
        /// <summary>
        /// 04 – Registro Parcela
        /// </summary>
        public int TipoRegistro { get { return 4; } }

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
        public DateTime DataVencimento { get; set; }

        /// <summary>
        /// 1 caractere
        /// Periodicidade da Parcela:
        ///  M - Registro Mensal
        ///  B - Registro Bimestral
        ///  T - Registro Trimestral
        ///  E - Registro Semestral
        ///  A - Registro Anual
        /// </summary>
        public string PeriodicidadeParcela { get; set; }

        /// <summary>
        /// 16 dígitos
        /// Valor original da parcela
        /// </summary>
        public long Valor { get; set; }

        /// <summary>
        /// 8 dígitos - DDMMAAAA
        /// Data do pagamento da parcela
        /// </summary>
        public DateTime? DataPagamento { get; set; }

        /// <summary>
        /// 16 dígitos
        /// Valor do pagamento da parcela
        /// </summary>
        public long? ValorPagamento { get; set; }

        /// <summary>
        /// 1 caractere
        /// Tipo de pagamento da parcela:
        ///  R - Regular
        ///  L - Liquidação
        /// </summary>
        public string TipoPagamento { get; set; }

        /// <summary>
        /// Builds the type-4 line. Payment date and amount stay empty while unpaid, keeping their
        /// "|".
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
            strReturn.Append(DataVencimento.ToString("ddMMyyyy"));
            strReturn.Append("|");
            strReturn.Append(PeriodicidadeParcela);
            strReturn.Append("|");
            // The original amount is written as raw digits with no padding.
            strReturn.Append(Valor.ToString());
            strReturn.Append("|");
            if (DataPagamento.HasValue)
            {
                strReturn.Append(DataPagamento.Value.ToString("ddMMyyyy"));
            }
            strReturn.Append("|");
            if (ValorPagamento.HasValue)
            {
                strReturn.Append(ValorPagamento.ToString());
            }
            strReturn.Append("|");
            strReturn.Append(TipoPagamento);

            return strReturn.ToString();
        }
    }
}
