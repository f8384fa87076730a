/*
 * Holds two families of QFlash types. The first are English-named app-side types such as Account,
 * CompanyPartnerPF, CompanyPartnerPJ, Document and BankAccount. The second are types marked
 * IgnoreAngularGenerator, with lowercase underscored names. Moving data from one family to the
 * other needs explicit conversions because the types differ: DateTime dates become strings,
 * Document bytes become the string file_content, and the bool terms flag becomes a string in
 * Empresa. Each request wraps its payload in a one-member envelope, and the responses return IDs
 * plus error lists.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.QFlash
{
    /// <summary>
    /// Errors here are typed Detail items carrying only a cnpj string, unlike the
    /// List&lt;object&gt; errors of AccountResponse and PartnerResponse.
    /// </summary>
    public class BaseModel
    {
        public List<Detail> errors { get; set; }
    }
    public class Detail
    {
        public string cnpj { get; set; }
    }
    /// <summary>
    /// Gathers everything held for one company: identifiers, contact data, decimal financial
    /// figures, bank details, lists of person and company partners, and two documents. It mixes
    /// English names with underscored ones such as inscricao_estadual, which share names with
    /// fields of EmpresaComplemento.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// Shares its name and string type with empresa_id in AccountResponse, SocioPF and SocioPJ.
        /// </summary>
        public string empresa_id { get; set; }
        public string CNPJ { get; set; }
        public string CorporateName { get; set; }
        public string FantasyName { get; set; }
        public string inscricao_municipal { get; set; }
        public string inscricao_estadual { get; set; }
        public string BranchActivity { get; set; }
        public string ContactCompany { get; set; }
        public string CPF { get; set; }
        public string email { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// Money figures are decimal, as in Empresa, EmpresaComplemento and SocioPJ, so copying
        /// them needs no floating-point conversion, unlike the double amounts of the PicPay and
        /// Pluggy models.
        /// </summary>
        public decimal AccountingBilling { get; set; }
        public decimal ShareCapitalValue { get; set; }
        public decimal EquityValue { get; set; }
        public decimal Indebtedness { get; set; }
        /// <summary>
        /// A bool here and in EmpresaComplemento.socio_americano, so it copies across without
        /// conversion.
        /// </summary>
        public bool socio_americano { get; set; }
        /// <summary>
        /// A bool here, but Empresa.termos_de_uso is a string, so building an Empresa needs an
        /// explicit bool-to-string conversion whose text these types do not fix.
        /// </summary>
        public bool termos_de_uso { get; set; }
        public string password { get; set; }
        public bool IsRegistrationComplete { get; set; }
        /// <summary>
        /// The property named BankAcount holds the QFlash BankAccount defined below, not the Pluggy
        /// type of the same name.
        /// </summary>
        public BankAccount BankAcount { get; set; }

        /// <summary>
        /// Neither list has an initializer, so both are null until assigned and need a null check
        /// before iteration.
        /// </summary>
        public List<CompanyPartnerPF> CompanyPartnerPfList { get; set; }
        public List<CompanyPartnerPJ> CompanyPartnerPjList { get; set; }


        public PjDocumentCategoryEnum ArticleOfAssociationDocumentCategory { get; set; }

        public Document ArticleOfAssociationDocument { get; set; }
        public Document TurnoverProofDocument { get; set; }
    }

    /// <summary>
    /// An entry of Account.CompanyPartnerPjList. It repeats Account's financial and document fields
    /// and adds a participation share and a sequence number. Most fields line up with SocioPJ by
    /// meaning, but the names differ.
    /// </summary>
    public class CompanyPartnerPJ
    {
        public string PartnerId { get; set; }
        public string CorporateName { get; set; }
        public string FantasyName { get; set; }
        public string CNPJ { get; set; }
        public string email { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// A DateTime here, but SocioPJ.data_de_abertura is a string, so sending it needs
        /// formatting. An unset value is DateTime.MinValue.
        /// </summary>
        public DateTime OpeningDate { get; set; }
        public decimal AccountingBilling { get; set; }
        public decimal ShareCapitalValue { get; set; }
        public decimal EquityValue { get; set; }
        /// <summary>
        /// SocioPJ has no indebtedness field, while EmpresaComplemento has endividamento, so this
        /// value has no place in the partner wire form.
        /// </summary>
        public decimal Indebtedness { get; set; }
        public bool OwnsParticipationOtherCompanies { get; set; }
        public bool IsFinalBeneficiary { get; set; }
        public bool hasAmericanPartner { get; set; }
        public string CompanySize { get; set; }
        /// <summary>
        /// A decimal, like SocioPJ.participacao_societaria; the type sets no range or scale for the
        /// share.
        /// </summary>
        public decimal PartnerParticipation { get; set; }
        public string inscricao_municipal_partner { get; set; }
        public string inscricao_estadual_partner { get; set; }
        public PjDocumentCategoryEnum ArticleOfAssociationDocumentCategory { get; set; }
        public Document ArticleOfAssociationDocument { get; set; }
        public Document TurnoverProofDocument { get; set; }
        /// <summary>
        /// A plain int with no initializer, so entries that are never assigned all share sequence
        /// 0.
        /// </summary>
        public int sequence { get; set; }
    }

    /// <summary>
    /// An entry of Account.CompanyPartnerPfList: one person with role flags, identity data,
    /// address, financial figures and two documents. SocioPF adds fields with no source here, such
    /// as email_confirmation, tipo_documento_identificatorio and termo_de_uso_aceito.
    /// </summary>
    public class CompanyPartnerPF
    {
        public string PartnerId { get; set; }
        public string Name { get; set; }
        public string RG { get; set; }
        public string CPF { get; set; }
        /// <summary>
        /// Six independent role flags; nothing here rules out any combination, including none set.
        /// </summary>
        public bool IsSubscriber { get; set; }
        public bool IsGuarantor { get; set; }
        public bool IsRepresentative { get; set; }
        public bool IsAttorney { get; set; }
        public bool IsFinalBeneficiary { get; set; }
        public bool IsPartner { get; set; }
        public decimal PartnerParticipation { get; set; }
        public bool OwnsParticipationOtherCompanies { get; set; }
        /// <summary>
        /// BirthDate and DocumentIssueDate are DateTime, while SocioPF's data_nascimento and
        /// data_expedicao are strings, so both need formatting on the way out.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public string BirthState { get; set; }
        public string IssuingBody { get; set; }
        public DateTime DocumentIssueDate { get; set; }
        public string EmailIndividual { get; set; }
        public string PhoneIndividual { get; set; }
        public string Mobile { get; set; }
        public string Genre { get; set; }
        public string MaritalStatus { get; set; }
        public string Profession { get; set; }
        /// <summary>
        /// Address parts are plain strings, while SocioPF takes city and state as
        /// endereco_cidade_id and endereco_estado_id.
        /// </summary>
        public string AddressZipCode { get; set; }
        public string AddressStreet { get; set; }
        public string AddressNumber { get; set; }
        public string AddressCity { get; set; }
        public string AddressState { get; set; }
        public string AddressNeighborhood { get; set; }
        /// <summary>
        /// The PoliticalActivity text goes with this flag, but the types do not stop text being set
        /// while the flag is false.
        /// </summary>
        public bool HasPoliticalActivity { get; set; }
        public string PoliticalActivity { get; set; }
        public decimal ValueHeritageIndividual { get; set; }
        public decimal MonthlyIncome { get; set; }
        public Document ProofOfResidenceDocument { get; set; }
        public Document IdentificationDocument { get; set; }
        public int sequence { get; set; }


    }

    /// <summary>
    /// Carries a file either inline as FileContent bytes or by reference through documentId and
    /// DocumentUrl; nothing here forces exactly one. Documento takes the content and type as
    /// strings, so both FileContent and FileType need conversion.
    /// </summary>
    public class Document
    {
        public string documentId { get; set; }
        public string FileName { get; set; }
        public FileType FileType { get; set; }
        public string DocumentUrl { get; set; }
        public byte[] FileContent { get; set; }
    }
    /// <summary>
    /// Agency and account numbers, each with a separate digit, all stored as strings so leading
    /// zeros survive. BankAccountResponse returns the same parts under agencia, conta and their
    /// digito fields.
    /// </summary>
    public class BankAccount
    {
        public string BankAccountId { get; set; }
        public string BankCode { get; set; }
        public string AccountDigit { get; set; }
        public string AccountNumber { get; set; }
        public string AgencyDigit { get; set; }
        public string AgencyNumber { get; set; }
    }

    /// <summary>
    /// Connection settings: a name, a password and the API URL.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Config
    {
        public string name { get; set; }
        public string password { get; set; }
        public string ApiUrl { get; set; }
    }

    /// <summary>
    /// Wraps Empresa in a public field. A serializer that reads only properties would emit an empty
    /// object, because both this member and Empresa's members are fields.
    /// </summary>
    [IgnoreAngularGenerator]
    public class EmpresaRequest
    {
        public Empresa empresa;
    }

    /// <summary>
    /// Uses public fields rather than properties. faturamento_anual is decimal, while termos_de_uso
    /// is a string.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Empresa
    {
        public string cnpj;
        public string cpf;
        public string email;
        public string telefone_celular;
        public decimal faturamento_anual;
        public string termos_de_uso;
        public string password;

    }

    /// <summary>
    /// Envelope around EmpresaComplemento, built on a field like EmpresaRequest.
    /// </summary>
    [IgnoreAngularGenerator]
    public class EmpresaComplementoRequest
    {
        public EmpresaComplemento empresa;
    }

    /// <summary>
    /// Company details that Empresa does not carry: names, address, size, activity, contacts,
    /// registrations, decimal figures and three bools, validar_cadastro among them.
    /// </summary>
    [IgnoreAngularGenerator]
    public class EmpresaComplemento
    {
        public string razao_social { get; set; }
        public string nome_fantasia { get; set; }
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string numero { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        /// <summary>
        /// cidade_id, estado_id and regiao_atuacao_id are strings, the same type as the id of
        /// CityResponse, StateResponse and RegionResponse.
        /// </summary>
        public string cidade_id { get; set; }
        public string estado_id { get; set; }
        public string porte { get; set; }
        public string ramo_da_atividade { get; set; }
        public string contato_na_empresa { get; set; }
        public string email_empresa { get; set; }
        public string telefone { get; set; }
        public string celular { get; set; }
        public string regiao_atuacao_id { get; set; }
        public string complemento_regiao_atuacao { get; set; }
        public string inscricao_municipal { get; set; }
        public string inscricao_estadual { get; set; }
        public decimal valor_capital_social { get; set; }
        public decimal valor_patrimonio { get; set; }
        public decimal endividamento { get; set; }
        public bool socio_americano { get; set; }
        public bool termo_de_cessao_aceito { get; set; }
        /// <summary>
        /// validar_cadastro is a bool in EmpresaComplemento, SocioPF and SocioPJ alike.
        /// </summary>
        public bool validar_cadastro { get; set; }

    }

    /// <summary>
    /// Envelope with pessoa_fisica as a property, unlike the field-based EmpresaRequest and
    /// SocioPJRequest.
    /// </summary>
    [IgnoreAngularGenerator]
    public class SocioPFRequest
    {
        public SocioPF pessoa_fisica { get; set; }
    }

    /// <summary>
    /// Wire form of a person partner: every date is a string, and birthplace, city and state are
    /// carried as *_id strings.
    /// </summary>
    [IgnoreAngularGenerator]
    public class SocioPF
    {
        /// <summary>
        /// Links the partner to a company through the string empresa_id also found in Account and
        /// AccountResponse.
        /// </summary>
        public string empresa_id { get; set; }
        public bool assinador { get; set; }
        public bool avalista { get; set; }
        public bool representante { get; set; }
        public bool procurador { get; set; }
        public bool beneficiario_final { get; set; }
        public bool socio { get; set; }
        public decimal participacao_societaria { get; set; }
        public string nome { get; set; }
        public string cpf { get; set; }
        public string data_nascimento { get; set; }
        public string tipo_documento_identificatorio { get; set; }
        public string numero_documento_identificatorio { get; set; }
        public string orgao_emissor { get; set; }
        public string data_expedicao { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Set separately from email; the type does not check that the two match.
        /// </summary>
        public string email_confirmation { get; set; }
        public string telefone { get; set; }
        public string celular { get; set; }
        public string sexo { get; set; }
        public string estado_civil { get; set; }
        public string profissao { get; set; }
        public string naturalidade_id { get; set; }
        public string endereco_cep { get; set; }
        public string endereco_logradouro { get; set; }
        public string endereco_numero { get; set; }
        public string endereco_bairro { get; set; }
        public string endereco_cidade_id { get; set; }
        public string endereco_estado_id { get; set; }
        public bool possui_atividade_politica { get; set; }
        public string atividade_politica { get; set; }
        public decimal patrimonio { get; set; }
        public bool possui_participacao_outras_empresas { get; set; }
        public decimal renda_mensal { get; set; }
        public bool termo_de_uso_aceito { get; set; }
        public bool validar_cadastro { get; set; }
    }

    /// <summary>
    /// Uses a public field for pessoa_juridica, unlike the property in SocioPFRequest.
    /// </summary>
    [IgnoreAngularGenerator]
    public class SocioPJRequest
    {
        public SocioPJ pessoa_juridica;
    }

    /// <summary>
    /// Wire form of a company partner. data_de_abertura is a string where CompanyPartnerPJ uses
    /// DateTime, and the type has no indebtedness field.
    /// </summary>
    [IgnoreAngularGenerator]
    public class SocioPJ
    {
        public string empresa_id { get; set; }

        public bool beneficiario_final { get; set; }

        public decimal participacao_societaria { get; set; }

        public string cnpj { get; set; }

        public string razao_social { get; set; }

        public string nome_fantasia { get; set; }

        public string inscricao_municipal { get; set; }

        public string inscricao_estadual { get; set; }

        public string email_empresa { get; set; }

        public string telefone { get; set; }

        public string data_de_abertura { get; set; }

        public decimal faturamento_contabil { get; set; }

        public decimal valor_capital_social { get; set; }

        public decimal valor_patrimonio { get; set; }

        public bool possui_participacao_outras_empresas { get; set; }

        public bool validar_cadastro { get; set; }
    }

    /// <summary>
    /// Wraps one Documento in a property.
    /// </summary>
    [IgnoreAngularGenerator]
    public class DocumentoRequest
    {
        public Documento documento { get; set; }
    }

    /// <summary>
    /// Returns an id and a download URL as strings, the same types as Document.documentId and
    /// DocumentUrl.
    /// </summary>
    [IgnoreAngularGenerator]
    public class DocumentoResponse
    {
        public string id { get; set; }
        public string url_download { get; set; }
    }

    /// <summary>
    /// Wire form of a file with every member a string, so the bytes of Document.FileContent must be
    /// encoded as text before they go into file_content.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Documento
    {
        public string resource { get; set; }
        public string resource_id { get; set; }
        public string categoria { get; set; }
        public string file_content { get; set; }
        public string file_name { get; set; }
        public string file_type { get; set; }
    }

    /// <summary>
    /// Token and exp are both strings, so expiry is not parsed here. This type is distinct from the
    /// Pluggy AuthResponse in another namespace.
    /// </summary>
    [IgnoreAngularGenerator]
    public class AuthResponse
    {
        public string token { get; set; }
        public string exp { get; set; }
    }

    /// <summary>
    /// errors is List&lt;object&gt;, so each entry has no fixed shape; BaseModel offers a typed
    /// Detail list instead.
    /// </summary>
    [IgnoreAngularGenerator]
    public class AccountResponse
    {
        public string empresa_id { get; set; }
        public List<object> errors { get; set; }
    }

    /// <summary>
    /// Same shape as AccountResponse, but with a plain id.
    /// </summary>
    [IgnoreAngularGenerator]
    public class PartnerResponse
    {
        public string id { get; set; }
        public List<object> errors { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CountryResponse
    {
        public string id { get; set; }
        public string nome { get; set; }
        public string sigla { get; set; }
    }

    [IgnoreAngularGenerator]
    public class RegionResponse
    {
        public string id { get; set; }
        public string nome { get; set; }
    }

    /// <summary>
    /// StateResponse refers to a region and a country through regiao_id and pais_id, and
    /// CityResponse refers to a state through estado_id, so these four types can be chained as
    /// lookups.
    /// </summary>
    [IgnoreAngularGenerator]
    public class StateResponse
    {
        public string id { get; set; }
        public string nome { get; set; }
        public string acronimo { get; set; }
        public string regiao_id { get; set; }
        public string pais_id { get; set; }
        /// <summary>
        /// Typed object, so any JSON value shape is accepted.
        /// </summary>
        public object cod_ibge { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CityResponse
    {
        public string id { get; set; }
        public string nome { get; set; }
        public bool capital { get; set; }
        public string estado_id { get; set; }
        public object cod_ibge { get; set; }
    }

    /// <summary>
    /// Bank reference with id, codigo, nome and ispb strings, nested in BankAccountResponse.banco.
    /// </summary>
    [IgnoreAngularGenerator]
    public class BankInfo
    {
        public string id { get; set; }
        public string codigo { get; set; }
        public string nome { get; set; }
        public string ispb { get; set; }
    }

    /// <summary>
    /// Holds a BankCode string beside the nested banco, whose codigo is a second code; nothing here
    /// keeps the two equal.
    /// </summary>
    [IgnoreAngularGenerator]
    public class BankAccountResponse
    {
        public string id { get; set; }
        public string BankCode { get; set; }
        public string digito_conta { get; set; }
        public string conta { get; set; }
        public string digito_agencia { get; set; }
        public string agencia { get; set; }
        public BankInfo banco { get; set; }
    }


    /// <summary>
    /// The only constructor takes all three values, so no Bank can be created without them.
    /// </summary>
    public class Bank
    {
        public string id { get; set; }
        public string bankCode { get; set; }
        public string name { get; set; }

        public Bank(string id, string bankCode, string name)
        {
            this.id = id;
            this.bankCode = bankCode;
            this.name = name;
        }
    }

}
