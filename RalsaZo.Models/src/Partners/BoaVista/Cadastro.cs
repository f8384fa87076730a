using Ardalis.SmartEnum;
using System.Collections.Generic;
using System.Text;

namespace RalsaZo.Models.Partners.BoaVista
{
    /// <summary>
    /// Customer record, type 2. Its contracts hang under Contratos, and its line is written on its
    /// own, without them.
    /// </summary>
    public class Cadastro : Registro
    {
        /// <summary>
        /// 2 - Registro Cadastro
        /// </summary>
        public int TipoRegistro { get { return 2; } }

        /// <summary>
        /// 1 - Pessoa Física
        /// 2 - Pessoa Jurídica
        /// </summary>
        public int TipoCliente { get; set; }

        /// <summary>
        /// 14 dígitos
        /// Identificador único do cliente na fonte
        /// </summary>
        public long Identificacao { get; set; }

        /// <summary>
        /// Até 40 caracteres
        /// Valor único do Contrato na Fonte
        /// </summary>
        public string NumeroUnico { get; set; }

        /// <summary>
        /// Até 60 caracteres
        /// Nome do cliente
        /// </summary>
        public string NomeCliente { get; set; }

        /// <summary>
        /// Até 60 caracteres
        /// Logradouro do cliente
        /// </summary>
        public string LogradouroEnderecoCliente { get; set; }

        /// <summary>
        /// Até 6 caracteres
        /// Número do endereço informado.
        /// Podem ser aceitos valores no formato alfanumérico.
        /// OBS.: Caso seja prestado algum serviço pela fonte ao cliente, a informação deverá,
        /// obrigatoriamente, estar no formato numérico.
        /// </summary>
        public string NumeroEnderecoCliente { get; set; }

        /// <summary>
        /// Até 60 caracteres
        /// Complemento do endereço informado
        /// </summary>
        public string ComplementoEnderecoCliente { get; set; }

        /// <summary>
        /// Até 60 caracteres
        /// Bairro do endereço informado
        /// </summary>
        public string BairroEnderecoCliente { get; set; }

        /// <summary>
        /// 8 dígitos
        /// CEP do endereço informado.
        /// Caso seja ausente, deverá ser preenchido com 8 zeros.
        /// Caso esse campo seja inconsistente - OUTROS CEPS que não são pertencentes
        /// à cidade que está na localidade onde o sistema identificar o IPV4, será setado "00000000".							
        /// </summary>
        public string CEPEnderecoCliente { get; set; }

        /// <summary>
        /// Até 60 caracteres
        /// Município do endereço informado
        /// </summary>
        public string MunicipioEnderecoCliente { get; set; }

        /// <summary>
        /// Até 2 caracteres
        /// UF do endereço informado
        /// </summary>
        public string UFEnderecoCliente { get; set; }

        /// <summary>
        /// 2 dígitos
        /// DDD do telefone informado 
        /// </summary>
        public string DDDTelefoneCliente { get; set; }

        /// <summary>
        /// 15 dígitos
        /// Número do telefone informado.
        /// Campos alfanuméricos (letras e/ou símbolos) não serão aceitos.
        /// </summary>
        public string NumeroTelefoneCliente { get; set; }

        /// <summary>
        /// Até 100 caracteres
        /// Endereço de e-mail informado
        /// </summary>
        public string EmailCliente { get; set; }

        public List<Contrato> Contratos { get; set; }

        /// <summary>
        /// Builds the type-2 line with fields split by "|". An empty or null optional field still
        /// keeps its delimiter, so later fields stay in position.
        /// </summary>
        public string GetAsTextLine()
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(TipoRegistro.ToString());
            strReturn.Append("|");
            strReturn.Append(TipoCliente.ToString());
            strReturn.Append("|");
            // Pads to 14 digits, e.g. 1234567 becomes "00000001234567". A value longer than 14
            // digits is not cut.
            strReturn.Append(Identificacao.ToString().PadLeft(14, '0'));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(NomeCliente, 60));
            strReturn.Append("|");
            // Utils.Left is given each field's maximum width: 60 here, and 6 for the address
            // number below.
            strReturn.Append(Utils.Left(LogradouroEnderecoCliente, 60));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(NumeroEnderecoCliente, 6));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(ComplementoEnderecoCliente, 60));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(BairroEnderecoCliente, 60));
            strReturn.Append("|");
            // A missing postal code is written as "00000000". Otherwise it is padded to 8,
            // e.g. "1310100" becomes "01310100".
            if (!string.IsNullOrEmpty(CEPEnderecoCliente))
            {
                strReturn.Append(CEPEnderecoCliente.PadLeft(8, '0'));
            }
            else
            {
                strReturn.Append("00000000");
            }
            strReturn.Append("|");
            strReturn.Append(Utils.Left(MunicipioEnderecoCliente, 60));
            strReturn.Append("|");
            strReturn.Append(Utils.Left(UFEnderecoCliente, 2));
            strReturn.Append("|");
            // The area code is padded to 2 digits, e.g. "1" becomes "01".
            if (!string.IsNullOrEmpty(DDDTelefoneCliente))
            {
                strReturn.Append(DDDTelefoneCliente.PadLeft(2, '0'));
            }
            strReturn.Append("|");
            // The phone number is padded to 15 digits. Non-digit characters pass through
            // unchanged.
            if (!string.IsNullOrEmpty(NumeroTelefoneCliente))
            {
                strReturn.Append(NumeroTelefoneCliente.PadLeft(15, '0'));
            }
            strReturn.Append("|");
            strReturn.Append(EmailCliente);

            return strReturn.ToString();
        }
    }
}
