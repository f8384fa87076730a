/*
 * Connects the company to an external banking partner's REST API: it keeps that partner's account
 * settings as JSON in the company partner configuration, registers the company, and creates and
 * activates a bank account. It also uploads files taken from S3 and sends contract lots. The
 * account is loaded and cached in brivatoAccount when the object is built, and SaveBrivatoAccount
 * writes changes back and refreshes that cache. Every remote call goes through Request, which
 * builds the URL from the configured base address and hands the response to ResponseValidate,
 * which logs it and throws on failure for most endpoints.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Security;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Brivato;
using RalsaZo.Models.Partners.Brivato.Response;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Bank = RalsaZo.Models.Partners.Brivato.Bank;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Partners
{
    public class BrivatoBusiness
    {
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// The base URL is joined to each relative path by plain concatenation in Request, so it
        /// must carry its own trailing separator.
        /// </summary>
        private readonly string API_URL = RalsaZo.Library.Configuration.GetString("BrivatoApiUrl");
        /// <summary>
        /// The application-level access key is sent as the Authorization header on the endpoints
        /// that do not use the account's own AccessKey.
        /// </summary>
        private readonly string ACCESS_KEY_RALSAZO = RalsaZo.Library.Configuration.GetString("BrivatoAccessKey");

        /// <summary>
        /// Cached account settings: filled by GetBrivatoAccount and replaced by SaveBrivatoAccount.
        /// Most methods read and mutate this field directly.
        /// </summary>
        private BrivatoAccount brivatoAccount;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;

        public BrivatoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);

            // The account is loaded eagerly because most methods read brivatoAccount directly
            // without calling this getter.
            GetBrivatoAccount();
        }

        #region Account
        /// <summary>
        /// Retorna a Configuração do Brivato
        /// </summary>
        public BrivatoAccount GetBrivatoAccount()
        {
            // The lookup runs only once per instance. When no configuration or only a blank JSON
            // string is stored, an empty account is cached instead of null.
            if (brivatoAccount == null)
            {
                var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Brivato);
                if (companyPartnerConfig != null && !string.IsNullOrWhiteSpace(companyPartnerConfig.ConfigJson))
                {
                    brivatoAccount = JsonHelper.Deserialize<BrivatoAccount>(companyPartnerConfig.ConfigJson);
                }
                else
                {
                    brivatoAccount = new BrivatoAccount();
                }
            }
            return brivatoAccount;
        }

        /// <summary>
        /// Salva a conta do Brivato
        /// </summary>
        public BrivatoAccount SaveBrivatoAccount(BrivatoAccount brivatoAccount)
        {
            // The whole account is serialized and stored before the cache is swapped, so the cache
            // matches what was written.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Brivato, JsonHelper.Serialize(brivatoAccount), null, true);
            this.brivatoAccount = brivatoAccount;
            return brivatoAccount;
        }

        /// <summary>
        /// Cria uma nova Account na Brivato
        /// </summary>
        public BrivatoAccount CreateBrivatoAccount(InsertCompany _company, BankAccount _bankAccount, string s3FileUrl, int? userID)
        {
            // A null userID is stored as 0.
            brivatoAccount.UserID = userID.HasValue ? userID.Value : 0;
            ValidateNewCompany(_company, _bankAccount, brivatoAccount.s3UrlFile);
            brivatoAccount.Company = _company;
            if (_company?.PersonAddress != null)
            {
                // Only the first city on the first page of up to 20 matches is used. If nothing
                // matches, CityID becomes null.
                _company.PersonAddress.CityID = GetCitiesByFilter(_company.PersonAddress.State, _company.PersonAddress.City, 1, 20)?.FirstOrDefault()?.CityID;
            }
            brivatoAccount.ReturnCompany = InsertCompany(_company);
            // brivatoAccount.Company is the same object as _company, so this also clears the
            // caller's password. The remote call above has already sent it.
            brivatoAccount.Company.Password = null;
            brivatoAccount.Status = BankAccountStatus.Registered;
            return SaveBrivatoAccount(brivatoAccount);
        }

        public void ValidateNewCompany(InsertCompany _company, BankAccount _bankAccount, string s3FileUrl)
        {
            // The phone is checked by character count only. For example, "1234567890" (10
            // characters) is rejected and "12345678901" (11) passes.
            if (_company.ResponsiblePhone.ToString().Length < 11)
                throw new InvalidOperationException("Telefone inválido.");

            // The password needs no whitespace anywhere, at least one of the listed symbols, one
            // uppercase letter, one lowercase letter, one digit and 6 or more characters. "Abc1!x"
            // passes; "abc1!x" fails for lack of an uppercase letter.
            Regex regex = new Regex(@"^(?!.*\s)(?=.*[!@#$%&}{,.^?~=+\-_\/*\-+.\|])(?=.*[A-Z])(?=.*[a-z])(?=.*\d).{6,}$");
            if (!regex.IsMatch(_company.Password))
                throw new InvalidOperationException("Senha inválida: Não é aceito espaços, Mínimo 6 caracteres, Mínimo 1 letra maiúscula, Mínimo 1 letra minúsculo e 1 caractere especial");

            // Any company the partner already has for this CNPJ blocks registration. A failed
            // lookup throws inside Request, because its URL matches neither exception in
            // ResponseValidate.
            var externalCompany = ValidateRegistration(_company.Person.CNPJ.ToString());
            if (externalCompany != null)
            {
                logger?.WriteError(null, string.Format($"BRIVATO - CreateBrivatoAccount Response"), string.Format(" Received Content: {0}", externalCompany), MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException(string.Format("CNPJ: {0} já cadastrado para outro usuário.", _company.Person.CNPJ));
            }
        }

        #endregion

        #region Base

        /// <summary>
        /// Every call gets a new RestClient aimed at the full URL and an empty resource path. The
        /// URL is logged through MaskSecrets before sending, and the call is timed so
        /// ResponseValidate can log how long it took.
        /// </summary>
        private string Request(string url, Method method = Method.Post, Dictionary<string, string> additionalHeaders = null, object body = null, string fileName = null, byte[] bytes = null)
        {
            string requestUrl = API_URL + url;

            var client = new RestClient(requestUrl);
            var request = new RestRequest("", method);
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    request.AddHeader(item.Key, item.Value);
                }
            }

            if (body != null)
                request.AddJsonBody(body, "application/json");

            if (bytes != null)
                request.AddFile("arquivo", bytes, fileName, null);

            logger?.WriteEvent(string.Format("BRIVATO - {0} Request ", request.Method), string.Format("URL: {0} ", MaskSecrets(requestUrl)));

            var sw = Stopwatch.StartNew();
            var response = client.Execute(request);
            sw.Stop();

            return ResponseValidate(requestUrl, body, request, sw, response);
        }

        private Dictionary<string, string> GetApiHeader(string accessKey, string companyID = null)
        {
            Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
            additionalHeaders.Add("Content-Type", "application/json");
            // The key is sent as the raw header value, with no scheme prefix.
            additionalHeaders.Add("Authorization", accessKey);
            // IdContratante is added only when a company ID is known. The account-scoped calls
            // pass brivatoAccount.CompanyID here.
            if (companyID != null)
                additionalHeaders.Add("IdContratante", companyID);

            return additionalHeaders;
        }

        private static string MaskSecrets(string text)
        {
            // Replaces the value of the chaveAcesso query parameter, up to the next '&' or the end
            // of the string. For example, "x?chaveAcesso=K&y=1" becomes "x?chaveAcesso=***&y=1".
            return text == null ? null : Regex.Replace(text, "chaveAcesso=[^&]*", "chaveAcesso=***");
        }

        private string ResponseValidate(string requestUrl, object content, RestRequest request, Stopwatch sw, RestResponse response)
        {
            string loggedUrl = MaskSecrets(requestUrl);
            // Requests to the URL ending in "contratante" carry the company registration, password
            // included, so their body is logged as "***". A missing body is logged as "-".
            object loggedContent = requestUrl.EndsWith("contratante") ? "***" : content ?? "-";
            if (response == null || !response.IsSuccessful)
            {
                logger?.WriteError(null, string.Format("BRIVATO - {0} Response - URL: {1}", request.Method, loggedUrl), string.Format("URL: {0} - StatusCode: {1} - Sent Content: {2} - Received Content: {3}", loggedUrl, response != null ? (int)response.StatusCode : -1, loggedContent, response != null ? response.Content : string.Empty), MethodInfo.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // A failure throws unless the URL contains "/conta/" or "ativar". When it does not
                // throw, the error body falls through and is returned like a normal response.
                if (requestUrl.IndexOf("/conta/") == -1 && requestUrl.IndexOf("ativar") == -1)
                    throw new InvalidOperationException("Não foi possível enviar uma solicitação. " + JsonHelper.Serialize(response.Content) + " " + JsonHelper.Deserialize<string>(response.ErrorMessage));
            }
            else
                if (requestUrl.IndexOf("/conta/") != -1 && requestUrl.IndexOf("ativar") != -1)
                    response.Content = "sucesso";

            logger?.WriteEvent(string.Format("BRIVATO - {0} Response - URL: {1}", request.Method, loggedUrl), string.Format("URL: {0} - StatusCode: {1} - Sent Content: {2} - Received Content: {3}", loggedUrl, response.StatusCode, loggedContent, response.Content), MethodInfo.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Content;
        }

        #endregion


        #region FileManager
        /// <summary>
        /// Download do arquivo original no S3
        /// </summary>
        public byte[] DownloadFileS3(string s3Url)
        {
            byte[] bytes;
            try
            {
                var s3Config = AmazonHelper.GetS3Config(RalsaZo.Utils.AmazonHelper.S3Places.PartnersBrivato, installAttributes.ClientId, null);
                // The bucket URL prefix is removed to get the object key. For example,
                // "<BucketUrl>/docs/file.pdf" becomes "docs/file.pdf".
                bytes = AmazonHelper.DownloadByteArray(s3Config.BucketName, s3Url?.Replace(s3Config.BucketUrl + "/", string.Empty), null);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Importação Brivato -- Não foi possível baixar do S3 o arquivo para enviar para brivato", string.Format("S3Url={0}", s3Url), MethodInfo.GetCurrentMethod());
                // The S3 failure is logged, then rethrown as a user-facing message that wraps the
                // original exception.
                throw new InvalidOperationException($"Não foi possível acessar o arquivo enviado, tente novamente", ex);
            }
            return bytes;
        }

        /// <summary>
        /// Importação de arquivo para conseguir uma aprovação automática do Brivato
        /// </summary>
        public ImportFile ImportFileUsingUrl(string s3Url)
        {
            var bytes = DownloadFileS3(s3Url);

            Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
            additionalHeaders.Add("Content-Type", "multipart/form-data");
            additionalHeaders.Add("Accept", "application/json");
            additionalHeaders.Add("Authorization", ACCESS_KEY_RALSAZO);

            // The upload is sent with no JSON body, only the downloaded bytes, named after the
            // last segment of the S3 path.
            return JsonHelper.Deserialize<ImportFile>(Request("arquivoprocessamento/arquivo", Method.Post, additionalHeaders, null, Path.GetFileName(s3Url), bytes));
        }
        #endregion

        #region Bank Account
        public bool ValidateAccessKey(string accessKey)
        {
            // A non-success status throws, because this URL matches neither exception in
            // ResponseValidate. A successful call returns true only when its body decodes to an
            // empty or null string.
            var response = Request("usuario/validar/chaveacesso?chaveAcesso=" + accessKey, Method.Get, GetApiHeader(accessKey));
            var model = JsonHelper.Deserialize<string>(response);
            return string.IsNullOrEmpty(model);
        }

        public CreateBankAccountResponse CreateBankAccount(BankAccount bankAccount)
        {
            // The bank account is registered under the cached company through the IdContratante
            // header. Failures throw because this URL has neither "/conta/" nor "ativar".
            var response = Request("conta", Method.Post, GetApiHeader(ACCESS_KEY_RALSAZO, brivatoAccount?.CompanyID), JsonHelper.Serialize(bankAccount));
            return JsonHelper.Deserialize<CreateBankAccountResponse>(response);
        }

        public Tuple<BankAccountStatus, string> ActivateBankAccount(double depositedAmount)
        {
            var activate = new ActivateBankAccount()
            {
                DepositedAmount = depositedAmount
            };
            // The body is lowercased so that the keyword checks below do not depend on letter
            // case. Failures do not throw here; the error body comes back instead.
            var response = Request("conta/" + brivatoAccount.BankAccountID + "/ativar", Method.Put, GetApiHeader(ACCESS_KEY_RALSAZO, brivatoAccount?.CompanyID), JsonHelper.Serialize(activate))?.ToLower();
            if (string.IsNullOrEmpty(response))
                response = "Falha ao validar a conta corrente!";

            try
            {
                // Success maps to Approved. An error mentioning the activation amount maps to
                // Incorrect, and one mentioning attempts already made maps to Inactive. Any other
                // text changes nothing. For example, a success body becomes "sucesso" and yields
                // Approved.
                if (response?.IndexOf("sucesso") != -1)
                {
                    brivatoAccount.Status = BankAccountStatus.Approved;
                    brivatoAccount.BankAccount.Status = BankAccountStatus.Approved;
                    SaveBrivatoAccount(brivatoAccount);
                }
                else if (response?.IndexOf("valor de ativa") != -1)
                {
                    brivatoAccount.Status = BankAccountStatus.Incorrect;
                    brivatoAccount.BankAccount.Status = BankAccountStatus.Incorrect;
                    SaveBrivatoAccount(brivatoAccount);
                }
                else if (response?.IndexOf("foram realizadas") != -1)
                {
                    brivatoAccount.Status = BankAccountStatus.Inactive;
                    brivatoAccount.BankAccount.Status = BankAccountStatus.Inactive;
                    SaveBrivatoAccount(brivatoAccount);
                }
            }
            catch (Exception ex)
            {
                // Errors while updating or saving the status are only logged, so the caller still
                // gets a tuple back.
                logger.WriteMessage("ActivateBankAccount", "Erro ao atualizar Status conta brivato " + ex.Message, MethodInfo.GetCurrentMethod());
            }
            // Quotes and backslashes are removed so that a JSON-encoded error string reads as
            // plain text.
            return new Tuple<BankAccountStatus, string>(brivatoAccount.Status, response?.Replace("\"", string.Empty)?.Replace("\\", string.Empty));
        }

        #endregion

        #region Cadastro
        public List<City> GetCitiesByFilter(string state, string city, int page = 1, int pageSize = 20)
        {
            var model = new City()
            {
                State = state,
                Description = city
            };
            // The state and city name are sent as a filter body, and results are paged in
            // ascending order.
            var response = Request($"cidade/porfiltros?numeroPagina={page}&tamanhoPagina={pageSize}&ascendente=true", Method.Post, GetApiHeader(ACCESS_KEY_RALSAZO), JsonHelper.Serialize(model));
            return JsonHelper.Deserialize<PagedListResponseCities<City>>(response)?.Itens;
        }

        public List<Bank> GetBanks(int page = 1, int pageSize = 200)
        {
            // No headers are sent on this call. A null or empty body yields null rather than an
            // empty list.
            var response = Request($"banco?numeroPagina={page}&tamanhoPagina={pageSize}", Method.Get);
            var list = JsonHelper.Deserialize<PagedListResponseBanks<BankResponse>>(response)?.Itens;
            if (list == null) return null;
            return list.Select(x => new Bank(x.BankID, x.Code, x.Description)).ToList();
        }

        public List<BusinessType> GetBusinessTypes()
        {
            var response = Request($"tiponegocio", Method.Get);
            var list = JsonHelper.Deserialize<List<BusinessTypeResponse>>(response);
            if (list == null) return null;
            return list.Select(x => new BusinessType(x.BusinessTypeID, x.Name)).ToList();
        }

        public Campaign GetCampaign()
        {
            // Uses the account's own access key, unlike the default campaign lookup. Only the
            // first campaign returned is kept.
            var response = Request($"calculo/campanha", Method.Get, GetApiHeader(brivatoAccount?.AccessKey));
            var list = JsonHelper.Deserialize<List<Campaign>>(response);
            return list?.FirstOrDefault();
        }

        public DefaultCampaign GetDefaultCampaign()
        {
            var response = Request($"calculo/campanha/padrao", Method.Get, GetApiHeader(ACCESS_KEY_RALSAZO));
            return JsonHelper.Deserialize<DefaultCampaign>(response);
        }

        public InsertCompanyViewModel GetCompany()
        {
            InsertCompanyViewModel _company = new InsertCompanyViewModel();

            CompanyConfigurationBusiness companyConfigurationBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
            // Fiscal data is read from the configuration record with ID 1 and from an address
            // record, and the two are mapped onto the registration view model.
            CompanyConfiguration _companyConfiguration = companyConfigurationBusiness.Get(1, false);

            CompanyAddressBusiness companyAddressBusiness = new CompanyAddressBusiness(installAttributes, logger);
            CompanyAddress _companyAddress = companyAddressBusiness.Get(null, true, false, false);

            _company.Email = _companyConfiguration.Email;
            _company.Person.Name = _companyConfiguration.OfficialName;
            _company.Person.IE = _companyConfiguration.Ie;
            _company.Person.AlternativeName = _companyConfiguration.AlternativeName;
            _company.Person.CNPJ = _companyConfiguration.Cnpj;

            if (!string.IsNullOrEmpty(_companyConfiguration.Phone))
            {
                // The configured phone becomes both the responsible person's phone and a contact
                // typed "Comercial".
                _company.ResponsiblePhone = _companyConfiguration.Phone;
                _company.PersonPhone.Number = _companyConfiguration.Phone;
                _company.PersonPhone.ContactType = "Comercial";
            }

            // Address fields and the responsible person's name are filled only when a stored
            // address with a positive ID exists. The name comes from the address's PersonID,
            // through the user, to that employee's official name.
            if (_companyAddress != null && _companyAddress.CompanyAddressID > 0)
            {
                UserBusiness userBusiness = new UserBusiness(installAttributes, logger);
                var user = userBusiness.Get(_companyAddress.PersonID);

                EmployeeDataAccess employeeRepository = new EmployeeDataAccess(installAttributes, logger);
                var employee = employeeRepository.Get(user.PersonID);

                _company.ResponsibleName = employee.OfficialName;

                _company.PersonAddress.Zipcode = _companyAddress.ZipCode;
                _company.PersonAddress.Address = _companyAddress.StreetName;
                _company.PersonAddress.Number = _companyAddress.StreetNumber;
                _company.PersonAddress.Complement = _companyAddress.AddressComplement;
                _company.PersonAddress.Neighborhood = _companyAddress.Quarter;
                _company.PersonAddress.ContactType = _companyAddress.AddressType;
                _company.PersonAddress.City = _companyAddress.City;
                _company.PersonAddress.State = _companyAddress.StateUF;
            }

            return _company;
        }

        public ReturnCompany InsertCompany(InsertCompany _company)
        {
            // The body logged for this call is masked in ResponseValidate, since the URL ends in
            // "contratante".
            var response = Request($"contratante", Method.Post, GetApiHeader(ACCESS_KEY_RALSAZO), JsonHelper.Serialize(_company));
            return JsonHelper.Deserialize<ReturnCompany>(response);
        }

        public ReturnCompany ValidateRegistration(string cpfcnpj)
        {
            // The CNPJ is passed in the query string with an empty POST body. Only the first
            // company returned is kept, and null means none is registered.
            var response = Request($"contratante/porcpfcnpj?cpfCnpj=" + cpfcnpj, Method.Post, GetApiHeader(ACCESS_KEY_RALSAZO));
            return JsonHelper.Deserialize<List<ReturnCompany>>(response)?.FirstOrDefault();
        }

        #endregion

        #region Contract
        public ImportResponse NewContractLot(List<DefaultingClient> contract)
        {
            // The campaign ID is fetched and saved once. Later lots reuse the stored value.
            if (string.IsNullOrEmpty(brivatoAccount.CampaignID))
            {
                brivatoAccount.CampaignID = GetCampaign()?.IdCampanha;
                SaveBrivatoAccount(brivatoAccount);
            }
            // The lot is posted with the account's own access key, under the campaign ID in the
            // query string.
            var response = Request("contrato/lote?idCampanha=" + brivatoAccount.CampaignID, Method.Post, GetApiHeader(brivatoAccount.AccessKey), JsonHelper.Serialize(contract));
            return JsonHelper.Deserialize<ImportResponse>(response);
        }

        public bool ImportContractByFinancialEvent(List<FinancialEvent> financialEvents)
        {
            // Events are grouped by their (OriginID, OriginKey) pair, and each group becomes one
            // contract. For example, three events keyed (5,"A"), (5,"A") and (5,"B") give two
            // contracts.
            var contract = financialEvents.GroupBy(x => new { x.OriginID, x.OriginKey }).Select(x => new DefaultingClient(x.ToArray())).ToList();
            var response = NewContractLot(contract);
            var brivatoDataAccess = new BrivatoDataAccess(installAttributes, logger);
            // The lot history is recorded even when the response deserialized to null. The return
            // value only reports whether a response object came back.
            brivatoDataAccess.InsertLotHistory(contract, response);
            return response != null;
        }

        public bool UpdateLotHistory(ChangedLot finishedLot)
        {
            var brivatoDataAccess = new BrivatoDataAccess(installAttributes, logger);
            // The history is updated before the null check, so the result only shows whether an
            // argument was passed.
            brivatoDataAccess.UpdateLotHistory(finishedLot);
            return finishedLot != null;
        }

        #endregion
    }
}
