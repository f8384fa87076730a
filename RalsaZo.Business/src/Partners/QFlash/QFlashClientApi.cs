/*
 * Wraps a partner REST API for onboarding a company: logging in, registering and updating the
 * company, its individual and corporate partners, documents and bank accounts, and reading bank,
 * country, state and city lists. Each API operation first calls Auth, which keeps the cached
 * bearer token unless it is within an hour of expiry. GetApiClient then builds a fresh RestClient
 * that carries that token. SetConfig must run before any operation, because Auth and GetApiClient
 * read config directly. Write operations turn a failed response into a failed ServiceResult
 * through GetErrorMessage, which also logs it, while Auth and the list reads throw on failure.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.QFlash;
using RalsaZo.Utils;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners.QFlash
{
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    /// <summary>
    /// One instance keeps Token and ExpiredToken between calls, so every operation on it shares and
    /// refreshes the same login.
    /// </summary>
    internal class QFlashClientApi : IQFlashClientApi
    {
        /// <summary>
        /// Null until SetConfig is called; it supplies the API base URL and the login name and
        /// password.
        /// </summary>
        private Config config;
        /// <summary>
        /// Auth reuses the token only while more than this span remains before ExpiredToken; at or
        /// below it, it logs in again.
        /// </summary>
        private TimeSpan minTimeSpanToReAuthenticate;
        private readonly ILogger logger;
        public string Token { get; private set; }
        /// <summary>
        /// Starts at DateTime.MinValue, so the first Auth sees a hugely negative remaining time and
        /// always requests a token.
        /// </summary>
        public DateTime ExpiredToken { get; private set; }
        public QFlashClientApi(ILogger logger)
        {
            // One hour, set as hours, minutes, seconds.
            minTimeSpanToReAuthenticate = new TimeSpan(1, 0, 0);
            ExpiredToken = DateTime.MinValue;
            this.logger = logger;
        }
        public void SetConfig(Config config)
        {
            this.config = config;
        }
        /// <summary>
        /// Refreshes the cached token when needed, otherwise returns at once. Example: with
        /// ExpiredToken at 14:00 and the clock at 12:30, 1.5 hours remain, so nothing happens; at
        /// 13:10 only 50 minutes remain, so a new login is posted. DateTime.Now is local time,
        /// which matches the AssumeLocal parsing of the expiry below.
        /// </summary>
        public void Auth()
        {
            //Se faltar 1h ou mais para expirar o token, utiliza o já existente...
            if (ExpiredToken.Subtract(DateTime.Now) > minTimeSpanToReAuthenticate)
                return;
            var request = new RestRequest("api/core/v1/auth", Method.Post);
            // The body is serialized to a JSON string by JsonHelper and then handed to
            // AddJsonBody, with the credentials taken from config.
            request.AddJsonBody(JsonHelper.Serialize(new { user = new { username = config.name, password = config.password } }));
            var response = GetApiClient().Execute(request);
            // A failed login throws instead of returning a ServiceResult, so the exception passes
            // out of whichever operation called Auth.
            if (!response.IsSuccessful)
                throw new Exception($"StatusCode {response.StatusCode} - Content {response.Content}");
            var authResponse = JsonHelper.Deserialize<AuthResponse>(response.Content);
            Token = authResponse.token;
            var provider = new CultureInfo("en-US");
            // The expiry text is parsed with en-US rules and read as local time. If it is missing
            // or unparsable, the token is treated as valid for one day from now. With that
            // fallback, the next 23 hours of calls reuse the token.
            ExpiredToken = DateTime.TryParse(authResponse.exp, provider, DateTimeStyles.AssumeLocal, out DateTime exp) ? exp : DateTime.Now.AddDays(1);
        }
        public ServiceResult<string> RegisterNewCompany(Account account)
        {
            // Creates the company and returns the company id from the response, the same kind of
            // id that UpdateCompanyRegister reads from account.empresa_id.
            this.Auth();
            var request = new RestRequest("/api/core/v1/cadastro_empresa/empresas", Method.Post);
            // CNPJ and CPF pass through GetNumericCharacters before they are sent. The terms flag
            // is sent as the text "true" or "false", unlike the boolean fields in the other
            // payloads.
            var empresaRequest = new EmpresaRequest
            {
                empresa = new Empresa
                {
                    cnpj = account.CNPJ.GetNumericCharacters(),
                    cpf = account.CPF.GetNumericCharacters(),
                    email = account.email,
                    telefone_celular = account.Mobile,
                    faturamento_anual = account.AccountingBilling,
                    termos_de_uso = account.termos_de_uso ? "true" : "false",
                    password = account.password
                }
            };
            request.AddJsonBody(JsonHelper.Serialize(empresaRequest));
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
            {
                // The password is cleared before the request is serialized for the error text, so
                // neither the logged payload nor the returned message contains it.
                empresaRequest.empresa.password = null;
                return ServiceResult<string>.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(empresaRequest), "Registro da empresa falhou. ", false, MethodBase.GetCurrentMethod()));
            }
            var accountResponse = JsonHelper.Deserialize<AccountResponse>(response.Content);
            return ServiceResult<string>.BuildSuccess(accountResponse.empresa_id);
        }
        /// <summary>
        /// Completes the company record with a PUT to the company's own URL. The state id is sent
        /// both as the address state and as regiao_atuacao_id, and validar_cadastro is always true.
        /// </summary>
        public ServiceResult UpdateCompanyRegister(Account account, string zipCode, string streetName, string streetNumber, string addressComplement, string quarter, string countryId, string stateId, string cityId)
        {
            this.Auth();
            var request = new RestRequest($"api/core/v1/cadastro_empresa/empresas/{account.empresa_id}", Method.Put);
            var empresaComplementoRequest = new EmpresaComplementoRequest
            {
                empresa = new EmpresaComplemento
                {
                    razao_social = account.CorporateName,
                    nome_fantasia = account.FantasyName,
                    cep = zipCode.GetNumericCharacters(),
                    logradouro = streetName,
                    numero = streetNumber,
                    complemento = addressComplement,
                    bairro = quarter,
                    cidade_id = cityId,
                    estado_id = stateId,
                    email_empresa = account.email,
                    ramo_da_atividade = account.BranchActivity,
                    contato_na_empresa = account.ContactCompany,
                    telefone = account.Phone,
                    celular = account.Mobile,
                    regiao_atuacao_id = stateId,
                    valor_patrimonio = account.EquityValue,
                    valor_capital_social = account.ShareCapitalValue,
                    endividamento = account.Indebtedness,
                    termo_de_cessao_aceito = account.termos_de_uso,
                    validar_cadastro = true
                }
            };
            request.AddJsonBody(JsonHelper.Serialize(empresaComplementoRequest));
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                return ServiceResult.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(empresaComplementoRequest), "Atualização da empresa falhou. ", false, MethodBase.GetCurrentMethod()));
            return ServiceResult.BuildSuccess();
        }
        /// <summary>
        /// Posts a new individual partner and writes the id the API returns into pf.PartnerId, so
        /// the caller's object is changed in place and also returned.
        /// </summary>
        public ServiceResult<CompanyPartnerPF> RegisterIndividualPartner(string empresaId, CompanyPartnerPF pf, string birthStateId, string countryId, string stateId, string cityId)
        {
            this.Auth();
            var request = new RestRequest("api/core/v1/cadastro_empresa/pessoas_fisicas", Method.Post);
            // The same builder serves the update method, so both send an identical body and differ
            // only in verb and URL.
            var socioPFRequest= BuildSocioPFRequest(empresaId, pf, birthStateId, countryId, stateId, cityId);
            request.AddJsonBody(JsonHelper.Serialize(socioPFRequest));
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                return ServiceResult<CompanyPartnerPF>.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(socioPFRequest), $"Registro do sócio {pf?.Name} falhou. ", false, MethodBase.GetCurrentMethod()));
            var accountResponse = JsonHelper.Deserialize<PartnerResponse>(response.Content);
            pf.PartnerId = accountResponse.id;
            return ServiceResult<CompanyPartnerPF>.BuildSuccess(pf);
        }
        /// <summary>
        /// Sends a PUT to the partner's own URL. Unlike RegisterIndividualPartner, it does not read
        /// the response body, so pf is returned as passed in.
        /// </summary>
        public ServiceResult<CompanyPartnerPF> UpdateIndividualPartner(string empresaId, CompanyPartnerPF pf, string birthStateId, string countryId, string stateId, string cityId, string partnerId)
        {
            this.Auth();
            var request = new RestRequest($"api/core/v1/cadastro_empresa/pessoas_fisicas/{partnerId}", Method.Put);
            var socioPFRequest = BuildSocioPFRequest(empresaId, pf, birthStateId, countryId, stateId, cityId);
            request.AddJsonBody(JsonHelper.Serialize(socioPFRequest));
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                return ServiceResult<CompanyPartnerPF>.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(socioPFRequest), $"Atualização do sócio pf {pf?.Name} falhou. ", false, MethodBase.GetCurrentMethod()));
            return ServiceResult<CompanyPartnerPF>.BuildSuccess(pf);
        }
        /// <summary>
        /// Posts a new corporate partner and copies the id from the response into pj.PartnerId
        /// before returning pj.
        /// </summary>
        public ServiceResult<CompanyPartnerPJ> RegisterLegalEntityPartner(string empresaId, CompanyPartnerPJ pj)
        {
            this.Auth();
            var request = new RestRequest("api/core/v1/cadastro_empresa/pessoas_juridicas", Method.Post);
            var socioPJRequest = this.BuildSocioPJRequest(empresaId, pj);
            request.AddJsonBody(JsonHelper.Serialize(socioPJRequest));
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                return ServiceResult<CompanyPartnerPJ>.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(socioPJRequest), $"Registro do sócio {pj?.CorporateName} falhou. ", false, MethodBase.GetCurrentMethod()));
            var accountResponse = JsonHelper.Deserialize<PartnerResponse>(response.Content);
            pj.PartnerId = accountResponse.id;
            return ServiceResult<CompanyPartnerPJ>.BuildSuccess(pj);
        }
        /// <summary>
        /// Unlike the individual update, this parses the response and overwrites pj.PartnerId with
        /// the returned id.
        /// </summary>
        public ServiceResult<CompanyPartnerPJ> UpdateLegalEntityPartner(string empresaId, CompanyPartnerPJ pj, string partnerId)
        {
            this.Auth();
            var request = new RestRequest($"api/core/v1/cadastro_empresa/pessoas_juridicas/{partnerId}", Method.Put);
            var socioPJRequest = this.BuildSocioPJRequest(empresaId, pj);
            request.AddJsonBody(JsonHelper.Serialize(socioPJRequest));
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                return ServiceResult<CompanyPartnerPJ>.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(socioPJRequest), $"Atualização do sócio {pj?.CorporateName} falhou. ", false, MethodBase.GetCurrentMethod()));
            var accountResponse = JsonHelper.Deserialize<PartnerResponse>(response.Content);
            pj.PartnerId = accountResponse.id;
            return ServiceResult<CompanyPartnerPJ>.BuildSuccess(pj);
        }
        /// <summary>
        /// Uploads a file for the owner named by resourceId and resource, with the enum's name sent
        /// as text.
        /// </summary>
        public ServiceResult<DocumentoResponse> RegisterLegalDocument(string resourceId, DocumentoResourceOwner resource, string category, Document document)
        {
            this.Auth();
            var request = new RestRequest("api/core/v1/cadastro_empresa/documentos", Method.Post);
            var requestData = new DocumentoRequest
            {
                documento = new Documento
                {
                    resource_id = resourceId,
                    resource = resource.ToString(),
                    categoria = category,
                    file_content = Convert.ToBase64String(document.FileContent),
                    file_name = document.FileName,
                    file_type = document.FileType == FileType.ApplicationPDF ? "application/pdf" : "image/jpeg",
                }
            };
            request.AddJsonBody(JsonHelper.Serialize(requestData));
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                return ServiceResult<DocumentoResponse>.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(requestData), $"Registro do documento {document?.FileName} falhou. ", false, MethodBase.GetCurrentMethod()));
            // On success the whole parsed response is returned to the caller.
            return ServiceResult<DocumentoResponse>.BuildSuccess(JsonHelper.Deserialize<DocumentoResponse>(response.Content));
        }
        public ServiceResult RemoveLegalDocument(string documentId)
        {
            this.Auth();
            var request = new RestRequest($"api/core/v1/cadastro_empresa/documentos/{documentId}", Method.Delete);
            var response = GetApiClient().Execute(request);
            // A 404 counts as success, so deleting a document that no longer exists does not fail.
            // The payload logged on failure is the serialized RestRequest object, since a DELETE
            // has no body.
            if (!response.IsSuccessful && response.StatusCode != HttpStatusCode.NotFound)
                return ServiceResult.BuildFail(GetErrorMessage(response, JsonHelper.Serialize(request), "Remoção do documento falhou. ", false, MethodBase.GetCurrentMethod()));
            return ServiceResult.BuildSuccess();
        }
        /// <summary>
        /// Without a BankAccountId the account is created with a POST. With one, the same
        /// collection URL gets a PUT whose body carries the id. Either way the id in the response
        /// is returned, or null if the body parses to null.
        /// </summary>
        public ServiceResult<string> RegisterAuthorizedBank(string empresaId, BankAccount bankAccount, string banco_id)
        {
            this.Auth();
            RestRequest request;
            string payload = null;
            // The two payloads differ only in the id field.
            if (string.IsNullOrEmpty(bankAccount.BankAccountId))
            {
                payload = JsonHelper.Serialize(new
                {
                    informacao_basica = new
                    {
                        empresa_id = empresaId,
                        banco_id = banco_id,
                        numero_da_agencia = bankAccount.AgencyNumber,
                        digito_verificador_da_agencia = bankAccount.AgencyDigit,
                        numero_da_conta = bankAccount.AccountNumber,
                        digito_verificador_da_conta = bankAccount.AccountDigit
                    }
                });
                request = new RestRequest("api/core/v1/informacoes_bancarias", Method.Post);
            }
            else
            {
                payload = JsonHelper.Serialize(new
                {
                    informacao_basica = new
                    {
                        id = bankAccount.BankAccountId,
                        empresa_id = empresaId,
                        banco_id = banco_id,
                        numero_da_agencia = bankAccount.AgencyNumber,
                        digito_verificador_da_agencia = bankAccount.AgencyDigit,
                        numero_da_conta = bankAccount.AccountNumber,
                        digito_verificador_da_conta = bankAccount.AccountDigit
                    }                    
                });
                request = new RestRequest($"api/core/v1/informacoes_bancarias", Method.Put);
            }    
            request.AddJsonBody(payload);
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                return ServiceResult<string>.BuildFail(GetErrorMessage(response, payload, "Registro da conta bancária falhou. ", false, MethodBase.GetCurrentMethod()));
            var bankInfo = JsonHelper.Deserialize<BankAccountResponse>(response.Content);
            return ServiceResult<string>.BuildSuccess(bankInfo?.id);
        }

        #region Get Operations
        /// <summary>
        /// These reads throw on a non-success status instead of returning a ServiceResult, and
        /// return whatever JsonHelper builds from the body.
        /// </summary>
        public List<BankInfo> GetBankList()
        {
            this.Auth();
            var request = new RestRequest("api/core/v1/bancos", Method.Get);
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                throw new Exception($"StatusCode {response.StatusCode} - Content {response.Content}");
            return JsonHelper.Deserialize<List<BankInfo>>(response.Content);
        }
        public List<CountryResponse> GetCountryList()
        {
            this.Auth();
            var request = new RestRequest("api/core/v1/paises", Method.Get);
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                throw new Exception($"StatusCode {response.StatusCode} - Content {response.Content}");
            return JsonHelper.Deserialize<List<CountryResponse>>(response.Content);
        }
        public List<StateResponse> GetStateList(string qflashCountryId)
        {
            this.Auth();
            // The country id goes straight into the path, so it must be an id from GetCountryList.
            var request = new RestRequest($"api/core/v1/paises/{qflashCountryId}/estados", Method.Get);
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                throw new Exception($"StatusCode {response.StatusCode} - Content {response.Content}");
            return JsonHelper.Deserialize<List<StateResponse>>(response.Content);
        }
        public List<CityResponse> GetCityList(string estado_id)
        {
            this.Auth();
            // Cities are listed per state id, normally one returned by GetStateList.
            var request = new RestRequest($"api/core/v1/estados/{estado_id}/cidades", Method.Get);
            var response = GetApiClient().Execute(request);
            if (!response.IsSuccessful)
                throw new Exception($"StatusCode {response.StatusCode} - Content {response.Content}");
            return JsonHelper.Deserialize<List<CityResponse>>(response.Content);
        }
        #endregion

        #region Private Methods        
        /// <summary>
        /// Builds the body shared by the corporate partner register and update calls, with
        /// validar_cadastro always true. The opening date is formatted dd/MM/yyyy. In .NET custom
        /// formats the slash is the current culture's date separator, so 5 March 2020 gives
        /// 05/03/2020 under a culture whose separator is a slash.
        /// </summary>
        private SocioPJRequest BuildSocioPJRequest(string empresaId, CompanyPartnerPJ pj)
        {
            return new SocioPJRequest
            {
                pessoa_juridica = new SocioPJ
                {
                    empresa_id = empresaId,
                    beneficiario_final = pj.IsFinalBeneficiary,
                    participacao_societaria = pj.PartnerParticipation,
                    cnpj = pj.CNPJ.GetNumericCharacters(),
                    razao_social = pj.CorporateName,
                    nome_fantasia = pj.FantasyName,
                    inscricao_municipal = pj.inscricao_municipal_partner,
                    inscricao_estadual = pj.inscricao_estadual_partner,
                    email_empresa = pj.email,
                    telefone = pj.Phone,
                    data_de_abertura = pj.OpeningDate.ToString("dd/MM/yyyy"),
                    faturamento_contabil = pj.AccountingBilling,
                    valor_capital_social = pj.ShareCapitalValue,
                    valor_patrimonio = pj.EquityValue,
                    possui_participacao_outras_empresas = pj.OwnsParticipationOtherCompanies,
                    validar_cadastro = true
                }
            };
        }
        /// <summary>
        /// Builds the body shared by the individual partner register and update calls. The one
        /// email is sent in both email and email_confirmation. The document type is fixed to RG,
        /// and terms acceptance and validation are always true.
        /// </summary>
        private SocioPFRequest BuildSocioPFRequest(string empresaId, CompanyPartnerPF pf, string birthStateId, string countryId, string stateId, string cityId)
        {
            return new SocioPFRequest
            {
                pessoa_fisica = new SocioPF
                {
                    empresa_id = empresaId,
                    assinador = pf.IsSubscriber,
                    avalista = pf.IsGuarantor,
                    representante = pf.IsRepresentative,
                    procurador = pf.IsAttorney,
                    beneficiario_final = pf.IsFinalBeneficiary,
                    socio = pf.IsPartner,
                    participacao_societaria = pf.PartnerParticipation,
                    nome = pf.Name,
                    cpf = pf.CPF.GetNumericCharacters(),
                    data_nascimento = pf.BirthDate.ToString("dd/MM/yyyy"),
                    tipo_documento_identificatorio = "RG",  // RG
                    numero_documento_identificatorio = pf.RG,
                    orgao_emissor = pf.IssuingBody,
                    data_expedicao = pf.DocumentIssueDate.ToString("dd/MM/yyyy"),
                    email = pf.EmailIndividual,
                    email_confirmation = pf.EmailIndividual,
                    celular = pf.Mobile,
                    telefone = pf.PhoneIndividual,
                    sexo = pf.Genre,
                    estado_civil = pf.MaritalStatus,
                    profissao = pf.Profession,
                    naturalidade_id = birthStateId,
                    endereco_cep = pf.AddressZipCode,
                    endereco_logradouro = pf.AddressStreet,
                    endereco_numero = pf.AddressNumber,
                    endereco_bairro = pf.AddressNeighborhood,
                    endereco_cidade_id = cityId,
                    endereco_estado_id = stateId,
                    possui_atividade_politica = pf.HasPoliticalActivity,
                    atividade_politica = pf.PoliticalActivity,
                    patrimonio = pf.ValueHeritageIndividual,
                    possui_participacao_outras_empresas = pf.OwnsParticipationOtherCompanies,
                    renda_mensal = pf.MonthlyIncome,
                    termo_de_uso_aceito = true,
                    validar_cadastro = true
                }
            };
        }
        /// <summary>
        /// Builds a readable error from a failed response, logs the full details and either throws
        /// or returns the short message. Every caller here passes false, so they get the message
        /// back.
        /// </summary>
        private string GetErrorMessage(RestResponse response, string payload = null, string preliminaryMessage = null, bool throwException = true, MethodBase method = null)
        {
            var responseContent = response.Content;
            var messageError = new StringBuilder();
            messageError.Append(preliminaryMessage);
            // The body is read as AccountResponse only to reach its errors list. Any parse failure
            // is swallowed, leaving this null.
            AccountResponse dataResponsee = null;
            try
            {
                dataResponsee = JsonHelper.Deserialize<AccountResponse>(responseContent);
            }
            catch
            {

            }
            if (dataResponsee != null && dataResponsee.errors != null)
            {
                foreach (var error in dataResponsee.errors)
                {
                    // A text error becomes its own line. For a JSON object, the first property's
                    // path and scalar value are joined with " - " and followed by an HTML line
                    // break.
                    if (error is string)
                        messageError.AppendLine($"{error}");
                    else if (((JContainer)error).HasValues)
                        messageError.Append($"{((JContainer)error).First.Path} - {((JValue)((JProperty)((JContainer)error).First).Value).Value?.ToString()}").Append(string.Format("<br />"));
                }
            }
            // The log text holds the parsed messages plus the resource path and status.
            var errorDetails = new StringBuilder();
            errorDetails.Append(messageError);
            errorDetails.Append($"URL: {response.Request.Resource}  Status: {response.StatusCode}  ");
            // The raw body is logged only when it did not parse, since otherwise its errors are
            // already in the message.
            if (dataResponsee == null)
            {
                errorDetails.Append("Response Content: ");
                errorDetails.AppendLine(responseContent);
            }
            if (!string.IsNullOrEmpty(payload))
            {
                errorDetails.Append("Payload: ");
                errorDetails.AppendLine(payload);
            }
            // When no method is passed, the log names GetErrorMessage itself as the source.
            logger.WriteError(null, preliminaryMessage, errorDetails.ToString(), method ?? MethodInfo.GetCurrentMethod());

            if (throwException)
                throw new Exception(errorDetails.ToString());
            // Only the short message goes back, without URL, status or payload.
            return messageError.ToString();
        }
        /// <summary>
        /// Builds a new client on each call, with the Authorization header taken from Token at that
        /// moment. Auth must therefore run first, or the header carries the old or empty token.
        /// </summary>
        private RestClient GetApiClient()
        {
            var client = new RestClient(config.ApiUrl);
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", $"Bearer {this.Token}");
            return client;
        }
        #endregion
    }
}
