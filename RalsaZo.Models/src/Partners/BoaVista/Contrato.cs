using Ardalis.SmartEnum;
using System;
using System.Collections.Generic;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Contract record, type 3. Its instalments, future instalments and disputes are kept in child
    /// lists, and this line carries none of them.
    /// </summary>
    public class Contrato : Registro
    {
        /// <summary>
        /// 03 – Registro Contrato
        /// </summary>
        public int TipoRegistro { get { return 3; } }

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
        /// 8 dígitos
        /// Data da contratação
        /// Data no formato: 
        /// DDMMAAAA 
        /// Ex.: 06/09/2011 => '06092011'
        /// Não pode ser superior à Data da Remessa
        /// Não pode ser superior a 24 meses anteriores à data da Remessa atual
        /// </summary>
        public DateTime DataContratacao { get; set; }

        /// <summary>
        /// 14 dígitos
        /// CNPJ da entidade que concedeu o crédito/financiamento.
        /// Pode ser diferente ao enviado no campo 2 da registro 6.
        /// </summary>
        public long? CnpjContratacao { get; set; }

        /// <summary>
        /// Até 3 caracteres
        /// Código que identifica a modalidade do contrato.
        /// Consultar códigos de Modalidade (31) para verificar os possíveis valores.
        /// </summary>
        public string Modalidade { get; set; }

        /// <summary>
        /// 1 caractere
        /// Indica o Tipo de relação com o Cliente.
        /// Tipos Válidos de Restrição:
        ///  O - Obrigações Diretas: Valores que devem ser pagos pelo devedor;
        ///  O1 - Obrigações Diretas do Avalista;
        ///  C - Co-obrigado                                  Devedor Solidario
        ///  C1 - Coobrigado do Avalista
        ///  C' - Coobrigado de endosso caucao
        ///  D -  Devedor                                     Devedor Principal
        ///  F - Fiador
        ///  F' - Fiador de Endosso Caução
        ///  J -  Devedor Solidário Pessoa Física 
        ///  J' – Devedor Solidário Caução (Pessoa Física)
        ///  P - Devedor Principal/Pessoa Física
        ///  R - Credor
        /// </summary>
        public string TipoRestricao { get; set; }

        /// <summary>
        /// 8 dígitos
        /// Data de vencimento da última parcela do contrato
        /// Data no formato: 
        /// DDMMAAAA 
        /// Ex.: 06/09/2011 => '06092011'
        /// </summary>
        public DateTime? DataVencimentoUltimaParcela { get; set; }

        /// <summary>
        /// 16 dígitos
        /// Somatória de todas as parcelas futuras do contrato com vencimento a partir da data de geração do arquivo
        /// </summary>
        public long? ValorContratadoFuturo { get; set; }

        /// <summary>
        /// 3 dígitos
        /// Quantidade de parcelas do contrato
        /// </summary>
        public int? QuantidadeParcelas { get; set; }

        public List<Parcela> Parcelas { get; set; }

        public List<ParcelaFutura> ParcelasFuturas { get; set; }

        public List<Contestacao> Contestacoes { get; set; }

        /// <summary>
        /// Builds the type-3 line. Optional fields left unset write nothing but keep their "|", so
        /// positions do not shift.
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
            // Dates use "ddMMyyyy", e.g. 6 Sep 2011 becomes "06092011".
            strReturn.Append(DataContratacao.ToString("ddMMyyyy"));
            strReturn.Append("|");
            if (CnpjContratacao.HasValue)
            {
                strReturn.Append(CnpjContratacao.Value.ToString().PadLeft(14, '0'));
            }
            strReturn.Append("|");
            strReturn.Append(Modalidade);
            strReturn.Append("|");
            strReturn.Append(TipoRestricao);
            strReturn.Append("|");
            if (DataVencimentoUltimaParcela.HasValue)
            {
                strReturn.Append(DataVencimentoUltimaParcela.Value.ToString("ddMMyyyy"));
            }
            strReturn.Append("|");
            if (ValorContratadoFuturo.HasValue)
            {
                // The amount is written as bare digits with no padding. The value is a long, so
                // units are whatever the caller stored and no decimal point appears.
                strReturn.Append(ValorContratadoFuturo.ToString());
            }
            strReturn.Append("|");
            if (QuantidadeParcelas.HasValue)
            {
                // The instalment count is written unpadded, e.g. 12 becomes "12".
                strReturn.Append(QuantidadeParcelas.ToString());
            }

            return strReturn.ToString();
        }
    }
}
