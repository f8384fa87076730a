/*
 * Builds a lead payload whose origin, channel, company size, provider and campaign values are
 * fixed by initializers with private setters. Outside code can therefore set only the website, IP,
 * company name, cnpj and contact details. A Lead is complete only after empresa, contato and
 * campanha are assigned, because they start null.
 */
namespace RalsaZo.Models.Partners.Vr
{
    public class Lead
    {
        public string origemLead { get; private set; } = "RalsaZo";
        public string subdivisaoOrigemLead { get; private set; } = "Oferta 5 SVAs";
        public string subtipoOrigemLead { get; private set; } = "VRPAT";
        public string descricaoLead { get; private set; } = "Lead RalsaZo";
        public string websiteLead { get; set; }
        /// <summary>
        /// ipOrigem is free text; nothing here checks its format.
        /// </summary>
        public string ipOrigem { get; set; }
        public string canal { get; private set; } = "APICS";
        public Company empresa { get; set; }
        public Contact contato { get; set; }
        public Campaign campanha { get; set; }
    }
    public class Company
    {
        public string porteEmpresa { get; private set; } = "de 1 a 10 trabalhadores";
        public string empresaPrestadoraServico { get; private set; } = "Quality";
        public string razaoSocialEmpresa { get; set; }
        public string cnpj { get; set; }
    }

    public class Contact
    {
        public string primeiroNomeContato { get; set; }
        public string ultimoNomeContato { get; set; }
        public string telefoneContatoPrimario { get; set; }
        public string email { get; set; }
    }
    /// <summary>
    /// Every member is fixed, so new Campaign() already holds the full campaign block.
    /// </summary>
    public class Campaign
    {
        public string origemCampanha { get; private set; } = "Origem RalsaZo";
        public string tipoOrigemCampanha { get; private set; } = "Tipo Origem RalsaZo";
        public string conteudoCampanha { get; private set; } = "UPStore RalsaZo";
        public string nomeCampanha { get; private set; } = "Nome RalsaZo";
    }
}
