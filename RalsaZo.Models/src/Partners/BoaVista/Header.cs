using Ardalis.SmartEnum;
using System;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// File header, type 1. It must come before the customer records of a remittance.
    /// </summary>
    public class Header : Registro
    {
        /// <summary>
        /// 1 – Registro Header
        /// </summary>
        public int TipoRegistro { get { return 1; } }

        /// <summary>
        /// 14 dígitos
        /// CNPJ da Fonte que está gerando o arquivo de remessa
        /// </summary>
        public long CnpjFonte { get; set; }

        /// <summary>
        /// 5 dígitos
        /// Número Remessa – Número sequencial da remessa. Cada vez que for enviado ao Bureau
        /// de Crédito em formaro de arquivo, esse número deve ser incrementado em 1.
        /// Deverão ser utilizados apenas números – não deve ser preenchido com alfabeto ou símbolos
        /// </summary>
        public int NumeroRemessa { get; set; }

        /// <summary>
        /// 5 dígitos
        /// Número Sequencial de remessas que é enviado para a Boa Vista.  A unica
        /// coisa em comum entre essa coluna e a 'Número Remessa', acima, é ser produzida e enviada
        /// para esta Bureau.
        /// Está coluna só será usada em caso de Contestação.
        /// Em caso de envio de um arquivo de dados cadastral, apenas com contratação
        /// desta coluna igualmente preenchida com Zeros
        /// </summary>
        public int SequencialRemessa { get; set; }

        /// <summary>
        /// 8 dígitos
        /// Data em que a remessa está sendo gerada
        /// Data no formato: 
        /// DDMMAAAA 
        /// Ex.: 06/09/2011 => '06092011'
        /// </summary>
        public DateTime DataRemessa { get; set; }

        /// <summary>
        /// Builds the type-1 line. Both remittance numbers are written unpadded, e.g. 42 becomes
        /// "42" rather than "00042".
        /// </summary>
        public string GetAsTextLine()
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(TipoRegistro.ToString());
            strReturn.Append("|");
            strReturn.Append(CnpjFonte.ToString().PadLeft(14, '0'));
            strReturn.Append("|");
            strReturn.Append(NumeroRemessa.ToString());
            strReturn.Append("|");
            strReturn.Append(SequencialRemessa.ToString());
            strReturn.Append("|");
            // The remittance date is written as "ddMMyyyy".
            strReturn.Append(DataRemessa.ToString("ddMMyyyy"));

            return strReturn.ToString();
        }
    }
}
