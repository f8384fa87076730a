/*
 * Carries the outcome of a company lookup: a numeric result code, the company record, file URLs,
 * the raw Json and a message. The static table maps each known result code to its Portuguese text
 * and an error flag. Every class here carries the IgnoreAngularGenerator attribute.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DirectDigital
{
    [IgnoreAngularGenerator]
    public class DirectDigitalResult
    {

        /// <summary>
        /// This code is the key to look up in DirectDigitalResultTypes.
        /// </summary>
        public int TransactionResultTypeCode { get; set; }
        /// <summary>
        /// Company data for the lookup; for error codes the shown code does not say whether this is
        /// filled.
        /// </summary>
        public DirectDigitalCompanyData Result { get; set; }
        public string PdfUrl { get; set; }
        public string OriginalFilesUrl { get; set; }
        /// <summary>
        /// The raw response text, kept beside the parsed Result.
        /// </summary>
        public string Json { get; set; }
        public string Message { get; set; }


        /// <summary>
        /// Each key equals its entry's ResultTypeCode. Codes 1 and 2 are successes, and 103 also
        /// has Error false although it reads as unavailable; every other code is an error. Codes
        /// not listed, such as 12 or 200, make the indexer throw KeyNotFoundException, so use
        /// TryGetValue for codes from outside. This is a public static mutable field, so a change
        /// to an entry is seen by every caller.
        /// </summary>
        public static Dictionary<int, DirectDigitalResultType> DirectDigitalResultTypes = new Dictionary<int, DirectDigitalResultType>()
                {
                    {1, new DirectDigitalResultType(){ ResultTypeCode = 1, Message = "Sucesso", Error = false } },
                    {2, new DirectDigitalResultType(){ ResultTypeCode = 2, Message = "Sucesso parcial ou com observações", Error = false } },

                    {3, new DirectDigitalResultType(){ ResultTypeCode = 3, Message = "Entrada ou documento inválido", Error = true } },
                    {4, new DirectDigitalResultType(){ ResultTypeCode = 4, Message = "Dados não disponíveis", Error = true } },
                    {5, new DirectDigitalResultType(){ ResultTypeCode = 5, Message = "Entidade ou documento inexistente/não encontrado", Error = true } },
                    {6, new DirectDigitalResultType(){ ResultTypeCode = 6, Message = "Parâmetros de entrada inválidos", Error = true } },
                    {7, new DirectDigitalResultType(){ ResultTypeCode = 7, Message = "Combinação de parâmetros não suportados", Error = true } },
                    {8, new DirectDigitalResultType(){ ResultTypeCode = 8, Message = "Fonte de dados ou sistema remoto indisponível", Error = true } },
                    {9, new DirectDigitalResultType(){ ResultTypeCode = 9, Message = "Limite de tempo esgotado", Error = true } },
                    {10, new DirectDigitalResultType(){ ResultTypeCode = 10, Message = "Limite de tentativas atingido", Error = true } },
                    {11, new DirectDigitalResultType(){ ResultTypeCode = 11, Message = "Erro na fonte de dados ou sistema remoto", Error = true } },


                    {101, new DirectDigitalResultType(){ ResultTypeCode = 101, Message = "Saldo em créditos insuficiente, entre em contato", Error = true } },
                    {102, new DirectDigitalResultType(){ ResultTypeCode = 102, Message = "Limite de transações simultâneas atingido, entre em contato", Error = true } },
                    {103, new DirectDigitalResultType(){ ResultTypeCode = 103, Message = "Transação não disponível, entre em contato", Error = false } },
                    {104, new DirectDigitalResultType(){ ResultTypeCode = 104, Message = "Credenciais inválidas ou acesso negado, entre em contato", Error = true } },
                    {105, new DirectDigitalResultType(){ ResultTypeCode = 105, Message = "Transação cancelada, entre em contato", Error = true } },
                    {255, new DirectDigitalResultType(){ ResultTypeCode = 255, Message = "Erro interno não esperado, entre em contato", Error = true } },
                };

        /// <summary>
        /// A row of the result table: the code, its fixed message and whether it counts as an
        /// error.
        /// </summary>
        [IgnoreAngularGenerator]
        public class DirectDigitalResultType
        {
            public int ResultTypeCode { get; set; }
            public string Message { get; set; }
            public bool Error { get; set; }
        }

        /// <summary>
        /// The company record with Portuguese field names; every date here is kept as a string and
        /// is not parsed.
        /// </summary>
        [IgnoreAngularGenerator]
        public class DirectDigitalCompanyData
        {
            public string NumeroInscricao { get; set; }
            public bool Matriz { get; set; }
            public string DataAbertura { get; set; }
            public string NomeEmpresarial { get; set; }
            public string NomeFantasia { get; set; }
            public string AtividadeEconomicaPrincipal { get; set; }
            /// <summary>
            /// Secondary activities are a list of strings, one per activity.
            /// </summary>
            public List<string> AtividadesEconomicasSecundarias { get; set; }
            public string NaturezaJuridica { get; set; }
            public string Logradouro { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string CEP { get; set; }
            public string BairroDistrito { get; set; }
            public string Municipio { get; set; }
            public string UF { get; set; }
            public string SituacaoCadastral { get; set; }
            public string DataSituacaoCadastral { get; set; }
            public string MotivoSituacaoCadastral { get; set; }
            public string SituacaoEspecial { get; set; }
            public string DataEmissao { get; set; }
            public string DataConsulta { get; set; }
            public string EnderecoEletronico { get; set; }
            public string Telefone { get; set; }
            public string EFR { get; set; }
            /// <summary>
            /// The partners listed for the company, one DirectDigitalSocial per person or entity.
            /// </summary>
            public List<DirectDigitalSocial> SociosBaseDados { get; set; }
        }

        /// <summary>
        /// One partner of the company: a name, an integer Tipo and a document string.
        /// </summary>
        [IgnoreAngularGenerator]
        public class DirectDigitalSocial
        {
            public string NomeNomeEmpresarial { get; set; }
            public int Tipo { get; set; }
            public string Documento { get; set; }
        }
    }
}
