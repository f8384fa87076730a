using System.Collections.Generic;

namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// Company, client or carrier taking part in the invoice.
    /// </summary>
    public class PartnerPerson
    {
        /// <summary>
        /// Parceiro ID na API Solicitante. Formato -> 100000
        /// </summary>
        public string PartnerLegacyCode { get; set; }
        /// <summary>
        /// Razão Social/Nome do Cliente.
        /// </summary>
        public string OfficialName { get; set; }
        /// <summary>
        /// Nome Fantasia/Apelido do Cliente.
        /// </summary>
        public string AlternativeName { get; set; }
        /// <summary>
        /// Email da Pessoa Jurídica ou Física.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Se o Parceiro é Pessoa Jurídica ou Física. Formato -> 1 = Física | 2 = Jurídica
        /// </summary>
        public int PersonType { get; set; }
        /// <summary>
        /// CPF do Cliente. Formato -> 000.000.000-00
        /// </summary>
        public string CPF { get; set; }
        /// <summary>
        /// CNPJ do Cliente. Formato -> 00.000.000/0000-00
        /// </summary>
        public string CNPJ { get; set; }
        /// <summary>
        /// Inscrição Estadual (Caso Há). Formato -> 0000000000000
        /// </summary>
        public string IE { get; set; }
        /// <summary>
        /// Inscrição Municipal (Caso Há). Formato -> 0000000000000
        /// </summary>
        public string IM { get; set; }
        /// <summary>
        /// Telefone Fixo do Cliente. Formato -> (00)0000-0000 
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// Telefone Móvel do Cliente. Formato -> (00)00000-0000
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// Flag que Identifica o Cliente de Um Consumidor.
        /// </summary>
        public bool IsConsumer { get; set; }
        /// <summary>
        /// Flag que Identificar Se o Cliente é Contribuinte ICMS Ou Não
        /// </summary>
        public int IcmsContributorType { get; set; }
        /// <summary>
        /// Armazena Todos os Endereços do Mesmo.
        /// </summary>
        public List<PartnerPersonAddress> PersonAddress { get; set; }
    }
}
