using System;
using System.Collections.Generic;
using RalsaZo.Models.Register;

namespace RalsaZo.Models.General
{
    /// <summary>
    /// Sign-up lead for a new client company. A lead built from a request mirrors that request
    /// field by field, and it always has a non-null CnaeList.
    /// </summary>
    public class RegisterLead
    {
        /// <summary>
        /// ID do cadastro
        /// </summary>
        public int RegisterLeadID { get; set; }

        /// <summary>
        /// Código externo para atualização
        /// </summary>
        public string ExternalCode { get; set; }

        /// <summary>
        /// Nome do atendimento
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Email do atendimento
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Nome do usuário do cadastro (este cliente será o administrador do sistema)
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Senha do cadastro
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Domínio do cliente. Ex.: minhaloja.com
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// ID do Facebook
        /// </summary>
        public string FacebookID { get; set; }

        /// <summary>
        /// ID do Google +
        /// </summary>
        public string GplusID { get; set; }

        /// <summary>
        /// CNPJ do cliente
        /// </summary>
        public string Cnpj { get; set; }

        /// <summary>
        /// Nome oficial (Razão social) do cliente
        /// </summary>
        public string OfficialName { get; set; }

        /// <summary>
        /// Nome fantasia do cliente
        /// </summary>
        public string AlternativeName { get; set; }

        /// <summary>
        /// Data de abertura da empresa
        /// </summary>
        public DateTime? Since { get; set; }

        /// <summary>
        /// Define se a empresa usa o regime tributário simples
        /// </summary>
        public bool UseSimpleTax { get; set; }

        /// <summary>
        /// Define se o cliente está habilitado
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Nome da rua
        /// </summary>
        public string StreetName { get; set; }

        /// <summary>
        /// Numero do endereço
        /// </summary>
        public string StreetNumber { get; set; }

        /// <summary>
        /// Complemento do endereço
        /// </summary>
        public string AddressComplement { get; set; }

        /// <summary>
        /// Bairro do endereço
        /// </summary>
        public string Quarter { get; set; }

        /// <summary>
        /// Cidade do endereço
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// IBGE da cidade do endereço
        /// </summary>
        public int CityIbgeCode { get; set; }

        /// <summary>
        /// Estado (UF) do cliente
        /// </summary>
        public string StateUF { get; set; }

        /// <summary>
        /// Lista com os CNAEs do cliente
        /// </summary>
        public List<RegisterCNAE> CnaeList { get; set; }


        /// <summary>
        /// CEP do cliente
        /// </summary>
        public string ZipCode { get; set; }


        /// <summary>
        /// Telefone do cliente
        /// </summary>
        public string Phone { get; set; }


        /// <summary>
        /// Número de celular do cliente
        /// </summary>
        public string MobilePhone { get; set; }


        /// <summary>
        /// ID do segmento do cliente
        /// </summary>
        public int SegmentID { get; set; }


        /// <summary>
        /// ID da origem do cliente
        /// </summary>
        public int SourceID { get; set; }


        /// <summary>
        /// ID da instalação (no multilogin)
        /// </summary>
        public int InstallID { get; set; }


        /// <summary>
        /// URL da instalação do cliente
        /// </summary>
        public string UrlInstall { get; set; }


        /// <summary>
        /// Indica se o cadastro foi confirmado por email
        /// </summary>
        public bool Confirmed { get; set; }



        /// <summary>
        /// Nullable date copied as-is from the request, so it stays null when the request leaves it
        /// unset.
        /// </summary>
        public DateTime? LeadDate { get; set; }

        /// <summary>
        /// Token de validação do cadastro
        /// </summary>
        public string Token { get; set; }
        
        /// <summary>
        /// Construtor que instancia a lista de CNAEs
        /// </summary>
        public RegisterLead()
        {
            // Starting with an empty list keeps CnaeList non-null. The request constructor chains
            // here and relies on this, because it calls Add without checking for null.
            CnaeList = new List<RegisterCNAE>();
        }

        /// <summary>
        /// Construtor que preenche a Model a partir do Request
        /// </summary>
        /// <param name="createRequest">Request de cadastro</param>
        public RegisterLead(CreateRequest createRequest) : this()
        {
            // Values are copied straight from the request with no validation, trimming or
            // defaulting. Only SourceID is converted and CnaeList is rebuilt.
            RegisterLeadID = createRequest.RegisterLeadID;
            ExternalCode = createRequest.ExternalCode;
            Name = createRequest.Name;
            Email = createRequest.Email;
            Login = createRequest.Login;
            Password = createRequest.Password;
            Domain = createRequest.Domain;
            FacebookID = createRequest.FacebookID;
            GplusID = createRequest.GplusID;
            Cnpj = createRequest.Cnpj;
            OfficialName = createRequest.OfficialName;
            AlternativeName = createRequest.AlternativeName;
            Since = createRequest.Since;
            UseSimpleTax = createRequest.UseSimpleTax;
            Active = createRequest.Active;
            StreetName = createRequest.StreetName;
            StreetNumber = createRequest.StreetNumber;
            AddressComplement = createRequest.AddressComplement;
            Quarter = createRequest.Quarter;
            City = createRequest.City;
            CityIbgeCode = createRequest.CityIbgeCode;
            StateUF = createRequest.StateUF;
            ZipCode = createRequest.ZipCode;
            Phone = createRequest.Phone;
            MobilePhone = createRequest.MobilePhone;
            SegmentID = createRequest.SegmentID;
            // The request's SourceID is cast explicitly to int, and the lead keeps only that
            // number.
            SourceID = (int)createRequest.SourceID;
            InstallID = createRequest.InstallID;
            UrlInstall = createRequest.UrlInstall;
            Confirmed = createRequest.Confirmed;
            LeadDate = createRequest.LeadDate;
            Token = createRequest.Token;

            // When the request has no CNAE list, CnaeList stays the empty list created by the
            // parameterless constructor, not null.
            if(createRequest.CnaeList != null)
            {
                // Order matters: only the first code in the request becomes the main CNAE.
                // Duplicate codes are not filtered, so each one becomes its own entry.
                var isMain = true;

                foreach(string cnae in createRequest.CnaeList)
                {
                    // The request carries only the codes, so Description repeats the code. Each
                    // entry is tied to the request's RegisterLeadID.
                    CnaeList.Add(new RegisterCNAE()
                    {
                        RegisterLeadID = createRequest.RegisterLeadID,
                        Code = cnae,
                        Description = cnae,
                        IsMain = isMain
                    });

                    // Cleared after the first pass, so a list like ["a", "b", "c"] marks only "a"
                    // as main.
                    isMain = false;
                }
            }

        }
    }
}
