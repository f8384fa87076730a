/*
 * Wraps the Moip payment REST API for the company: it checks whether a tax document already has an
 * account, creates individual or company accounts, exchanges an OAuth authorization code for an
 * existing account's token, and issues boleto payments. Each call goes through a client from
 * GetMoipApiClient with an OAuth header. Account setup uses the class-level token, while billing
 * uses the token kept in the saved account. Account creation and the token exchange save the
 * resulting MoipAccount as JSON through PartnersBusiness, and GetMoipAccount reads it back, so
 * CreateBillet only works after one of them has run and the partner is enabled.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;


namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Dependencies set in the constructor are shared by every method; the string fields hold the
    /// API base address and the app credentials used for account lookup, creation and the OAuth
    /// exchange.
    /// </summary>
    public class MoipBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;

        private string apiDomain = "https://api.moip.com.br/v2/";
        /// <summary>
        /// App id, access token and client secret used for account lookups, account creation and
        /// the token exchange; boleto calls use the saved account's own token instead.
        /// </summary>
        private string appId = "YOUR_MOIP_APP_ID";
        private string accessToken = "YOUR_MOIP_ACCESS_TOKEN";
        private string secret = "YOUR_MOIP_CLIENT_SECRET";
        /// <summary>
        /// Sent both in the authorization link returned for existing accounts and in the token
        /// exchange; OAuth requires the two redirect URIs to match.
        /// </summary>
        private string redirectUri = "https://partners.example/3thpart.html";

        public MoipBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }

        #region :: Initiallize methods ::

        /// <summary>
        /// Builds a new client per call; the token argument lets callers choose between the
        /// class-level app token and a saved account's token.
        /// </summary>
        private RestClient GetMoipApiClient(string accessToken)
        {
            RestClient client = new RestClient(new Uri(this.apiDomain));
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", $"OAuth {accessToken}");
            return client;
        }

        /// <summary>
        /// Any status other than 200 OK, including a failed connection, reads as false, so a lookup
        /// error lets account creation go ahead to the POST.
        /// </summary>
        public bool HasAccount(string personDocument)
        {
            var client = GetMoipApiClient(this.accessToken);

            var request = new RestRequest($"accounts/exists?tax_document={personDocument}", Method.Get);
            var response = client.Execute(request);

            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// If the CPF already has an account, it returns a MoipAccount holding only the OAuth
        /// authorization link and saves nothing, so the user can authorize the existing account
        /// through RequestAccessToken. Otherwise it posts the new account and saves the parsed
        /// result as the active Moip config.
        /// </summary>
        public MoipAccount CreateIndividualAccount(string responsibleEmail, string responsibleName, string responsibleLastName,
            string responsibleDocument, string responsibleBirthDate, string responsiblePhoneNumber,
            string addressStreet, string addressNumber, string addressComplement,
            string addressDistrict, string addressZipCode, string addressCity, string addressState)
        {
            // Verifica se já existe alguma conta com o CPF, caso sim envia o link de alteração de senha também...
            if (HasAccount(responsibleDocument))
            {
                return new MoipAccount()
                {
                    ChangePasswordLink = $"https://connect.moip.com.br/oauth/authorize?response_type=code&client_id={appId}&redirect_uri={redirectUri}&scope=RECEIVE_FUNDS,REFUND,MANAGE_ACCOUNT_INFO"
                };
            }

            // Monta o request...
            MoipCreateAccountRequest request = new MoipCreateAccountRequest();
            request.Email = new MoipEmail();
            request.Email.Address = responsibleEmail;
            request.Person = new MoipPerson();
            request.Person.Name = responsibleName;
            request.Person.LastName = responsibleLastName;
            request.Person.TaxDocument = new MoipTaxDocument();
            // Individual accounts are keyed by CPF, passed as given; only the CNPJ in
            // CreateLegalAccount is reformatted before use.
            request.Person.TaxDocument.Type = "CPF";
            request.Person.TaxDocument.Number = responsibleDocument;
            // DateTime.Parse reads the input in the server's current culture; the API always
            // receives ISO yyyy-MM-dd.
            request.Person.BirthDate = DateTime.Parse(responsibleBirthDate).ToString("yyyy-MM-dd");
            // Strips formatting so the first two digits become the area code: "(11) 98765-4321"
            // becomes "11987654321", giving area 11 and number 987654321. Fewer than two digits
            // make Substring throw.
            var teleNumbers = responsiblePhoneNumber.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            request.Person.Phone = new MoipPhone();
            request.Person.Phone.AreaCode = teleNumbers.Substring(0, 2);
            request.Person.Phone.Number = teleNumbers.Substring(2);
            request.Person.Address = new MoipAddress();
            request.Person.Address.Street = addressStreet;
            request.Person.Address.StreetNumber = addressNumber;
            request.Person.Address.Complement = addressComplement;
            request.Person.Address.District = addressDistrict;
            request.Person.Address.ZipCode = addressZipCode;
            request.Person.Address.City = addressCity;
            request.Person.Address.State = addressState;

            // Cria a conta através da API...
            var client = GetMoipApiClient(this.accessToken);

            var apiRequest = new RestRequest($"accounts", Method.Post);
            string requestContent = JsonHelper.Serialize(request, true, false, true);
            apiRequest.AddJsonBody(requestContent, "application/json");
            var response = client.Execute(apiRequest);

            // The REG-4 code in the body tells a duplicate CPF, CNPJ or email apart from other
            // errors. Nothing is logged on this path, unlike CreateLegalAccount.
            if (!response.IsSuccessful)
            {
                string message = (response.Content.IndexOf("REG-4") > 0 ? "Dados informados (CNPJ, CPF ou Email) ja constam em uma conta Moip." : "Problemas ao criar conta Moip.") +
                    " Tente novamente mais tarde.";

                throw new InvalidOperationException(message);
            }

            // ParseAccountJson runs only after a successful response and throws if any expected
            // field is missing.
            MoipAccount account = ParseAccountJson(response.Content);

            // Salva a conta...
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Moip, JsonHelper.Serialize(account), null, active: true);

            return account;
        }

        /// <summary>
        /// Same flow as CreateIndividualAccount for a company. The responsible person goes under
        /// Person with a CPF, and the company goes under Company with a CNPJ. Both use the one
        /// address. On success it also creates the partner payment type used for billing.
        /// </summary>
        public MoipAccount CreateLegalAccount(string responsableEmail, string responsableName, string responsableLastName, string responsableBirthDate, string responsableDocument, string responsablePhoneNumber,
            string companyName, string companyBusinessName, string companyPhone, string companyDocument,
            string addressStreet, string addressNumber, string addressComplement,
            string addressDistrict, string addressZipCode, string addressCity, string addressState)
        {
            // The flags passed to RemoveSpecialCharacters decide which characters survive. The
            // result is then masked so that the existence check and the request use the same
            // formatted CNPJ.
            companyDocument = Library.Text.RemoveSpecialCharacters(companyDocument, false, true, false, false, "");

            // Example: 12345678000195 becomes 12.345.678/0001-95. Input shorter than 14 characters
            // makes Substring throw ArgumentOutOfRangeException.
            companyDocument =
                $"{companyDocument.Substring(0, 2)}.{companyDocument.Substring(2, 3)}.{companyDocument.Substring(5, 3)}/{companyDocument.Substring(8, 4)}-{companyDocument.Substring(12, 2)}";

            // Verifica se já existe alguma conta com o CNPJ, caso sim envia o link de alteração de senha também...
            if (HasAccount(companyDocument))
            {
                return new MoipAccount()
                {
                    ChangePasswordLink = $"https://connect.moip.com.br/oauth/authorize?response_type=code&client_id={appId}&redirect_uri={redirectUri}&scope=RECEIVE_FUNDS,REFUND,MANAGE_ACCOUNT_INFO"
                };
            }

            // Monta o request...
            MoipCreateAccountRequest request = new MoipCreateAccountRequest();
            request.Email = new MoipEmail();
            request.Email.Address = responsableEmail;
            request.Person = new MoipPerson();
            request.Person.Name = responsableName;
            request.Person.LastName = responsableLastName;
            request.Person.TaxDocument = new MoipTaxDocument();
            request.Person.TaxDocument.Type = "CPF";
            request.Person.TaxDocument.Number = responsableDocument;
            request.Person.BirthDate = DateTime.Parse(responsableBirthDate).ToString("yyyy-MM-dd");
            var responsableNumbers = responsablePhoneNumber.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            request.Person.Phone = new MoipPhone();
            request.Person.Phone.AreaCode = responsableNumbers.Substring(0, 2);
            request.Person.Phone.Number = responsableNumbers.Substring(2);
            request.Person.Address = new MoipAddress();
            request.Person.Address.Street = addressStreet;
            request.Person.Address.StreetNumber = addressNumber;
            request.Person.Address.Complement = addressComplement;
            request.Person.Address.District = addressDistrict;
            request.Person.Address.ZipCode = addressZipCode;
            request.Person.Address.City = addressCity;
            request.Person.Address.State = addressState;

            request.Company = new MoipCompany();
            request.Company.Name = companyName;
            request.Company.BusinessName = companyBusinessName;
            request.Company.TaxDocument = new MoipTaxDocument();
            request.Company.TaxDocument.Type = "CNPJ";
            request.Company.TaxDocument.Number = companyDocument;
            // The company phone is split like the person's: the first two digits are the area code
            // and the rest is the number.
            var companyNumbers = companyPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");
            request.Company.Phone = new MoipPhone();
            request.Company.Phone.AreaCode = companyNumbers.Substring(0, 2);
            request.Company.Phone.Number = companyNumbers.Substring(2);
            // The company address repeats the person's address field by field, because the method
            // takes only one address.
            request.Company.Address = new MoipAddress();
            request.Company.Address.Street = addressStreet;
            request.Company.Address.StreetNumber = addressNumber;
            request.Company.Address.Complement = addressComplement;
            request.Company.Address.District = addressDistrict;
            request.Company.Address.ZipCode = addressZipCode;
            request.Company.Address.City = addressCity;
            request.Company.Address.State = addressState;

            // Cria a conta através da API...
            var client = GetMoipApiClient(this.accessToken);

            var apiRequest = new RestRequest($"accounts", Method.Post);
            string requestContent = JsonHelper.Serialize(request, true, false, true);
            apiRequest.AddJsonBody(requestContent, "application/json");
            var response = client.Execute(apiRequest);

            if (!response.IsSuccessful)
            {
                StringBuilder message = new StringBuilder();
                // REG-4 marks data already registered. The body is then scanned for the clashing
                // field paths, so the HTML message lists e-mail, CPF and/or CNPJ, in that order.
                if (response.Content.IndexOf("REG-4") >= 0)
                {
                    message.Append("Dados informados já constam em uma conta MOIP:<br />");
                    if (response.Content.IndexOf("email[address]") >= 0)
                        message.Append("- E-mail<br />");
                    if (response.Content.IndexOf("person[taxDocument]") >= 0)
                        message.Append("- CPF<br />");
                    if (response.Content.IndexOf("company[taxDocument]") >= 0)
                        message.Append("- CNPJ<br />");
                    message.Append("Não é possível fazer a associação pois o(s) número(s) de documento(s) não são compatíveis com o informado. Para realizar a associação, informe uma conta MOIP cuja o documento cadastrado seja equivalente ao dos dados informados.");
                }
                // A generic message is used when no REG-4 code was found, so the exception text is
                // never empty.
                if (message.Length == 0)
                {
                    message.Append("Problemas ao criar conta MOIP. Tente novamente mais tarde.");
                }

                // The status, full request body and full response are logged before throwing, so
                // the API's exact reply is kept while the user sees only a summary.
                logger.WriteError(null, $"MOIP: /{apiRequest.Resource} [{apiRequest.Method}]", $"StatusCode: {response.StatusCode}<br />Request Content: {requestContent}<br />Response Content: {response.Content}", MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(message.ToString());
            }

            MoipAccount account = ParseAccountJson(response.Content);

            // Salva a conta...
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Moip, JsonHelper.Serialize(account), null, active: true);

            // ParseAccountJson either returns an object or throws, so the payment type is created
            // after every successful creation.
            if(account != null)
                new Business.Financial.BilletBusiness(installAttributes, logger).CreatePartnerPaymentType( PartnersEnum.Moip);

            return account;
        }

        /// <summary>
        /// Reads a create-account response. The accessToken here belongs to the new account, and
        /// CreateBillet later authenticates with it. Any missing field throws when ToString is
        /// called on null.
        /// </summary>
        private static MoipAccount ParseAccountJson(string accountJson)
        {
            MoipAccount account = new MoipAccount();

            JObject jContent = JObject.Parse(accountJson);
            account.MoipId = jContent["id"].ToString();
            account.Login = jContent["login"].ToString();
            account.AccessToken = jContent["accessToken"].ToString();
            account.ChannelId = jContent["channelId"].ToString();
            account.SelfLink = jContent["_links"]["self"]["href"].ToString();
            account.ChangePasswordLink = jContent["_links"]["setPassword"]["href"].ToString();

            return account;
        }

        #endregion

        /// <summary>
        /// Returns null when the Moip partner is disabled. Otherwise it deserializes the config
        /// saved by the create methods or by RequestAccessToken.
        /// </summary>
        public MoipAccount GetMoipAccount()
        {
            if (!partnersBusiness.CompanyPartnerEnabled(PartnersEnum.Moip))
                return null;

            return JsonHelper.Deserialize<MoipAccount>(partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Moip).ConfigJson);
        }

        /// <summary>
        /// Issues a boleto in two calls with the saved account's token. The first call creates an
        /// order from the billet, and the second creates a boleto payment on that order's id. It
        /// returns null when no account is configured, and each failed call is logged and then
        /// thrown.
        /// </summary>
        public MoipBillet CreateBillet(Billet billet)
        {
            MoipAccount account = GetMoipAccount();
            if (account == null)
                return null;

            MoipOrder request = new MoipOrder(billet);

            var client = GetMoipApiClient(account.AccessToken);

            var apiRequest = new RestRequest($"orders", Method.Post);
            string requestContent = JsonHelper.Serialize(request, true, false, true);
            apiRequest.AddJsonBody(requestContent, "application/json");
            var response = client.Execute(apiRequest);

            if (!response.IsSuccessful)
            {
                // A fresh GUID is written into both logged strings, so the message and the details
                // of one failure can be matched.
                var uniqueError = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, $"{response.ErrorMessage} -- JsonRquest:{requestContent} ErrorRef:{uniqueError}",
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", uniqueError, response.StatusCode, response.Content), MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(GetErrorContent(response.Content, "Problemas ao criar boleto Moip. {0}Tente novamente mais tarde."));
            }

            // The order id from the first response forms the orders/{id}/payments path of the
            // second call.
            var jContent = JObject.Parse(response.Content);
            string orderId = jContent["id"].ToString();

            client = GetMoipApiClient(account.AccessToken);

            string url = $"orders/{orderId}/payments";

            // Precisa ser maior ou igual que hoje!
            if ((billet.ExpireDate - DateTime.Now).TotalDays < 0d)
                billet.ExpireDate = DateTime.Now;

            // The expiry date was moved to now when it was already past, so the API never receives
            // a date before today. This also changes the caller's billet in place.
            MoipCreateBilletRequest createBilletRequest = new MoipCreateBilletRequest(billet.ExpireDate.ToString("yyyy-MM-dd"));

            // The official name from the configuration with id 1 becomes the statement descriptor,
            // cut to 12 characters. For example, a 20-character name keeps only its first 12
            // characters.
            var companyConfig = new Business.Configuration.CompanyConfigurationBusiness(installAttributes, logger).Get(1);
            createBilletRequest.StatementDescriptor = companyConfig.OfficialName.Length > 12 ? companyConfig.OfficialName.Substring(0, 12) : companyConfig.OfficialName;

            requestContent = JsonHelper.Serialize(createBilletRequest, true, false, true);
            apiRequest = new RestRequest(url, Method.Post);
            apiRequest.AddJsonBody(requestContent, "application/json");
            response = client.Execute(apiRequest);

            if (!response.IsSuccessful)
            {
                var uniqueError = Guid.NewGuid().ToString();

                logger.WriteError(response.ErrorException, $"{response.ErrorMessage} -- JsonRquest:{requestContent} ErrorRef:{uniqueError}",
                    string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", uniqueError, response.StatusCode, response.Content), MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(GetErrorContent(response.Content, "Problemas ao criar boleto Moip. {0}Tente novamente mais tarde."));
            }

            return ParseBilletJson(response.Content);
        }

        /// <summary>
        /// Keeps the raw response JSON next to the extracted id, status, typeable line code and
        /// printable boleto URL. Any missing path throws.
        /// </summary>
        private static MoipBillet ParseBilletJson(string billetJson)
        {
            MoipBillet bill = new MoipBillet();

            JObject jContent = JObject.Parse(billetJson);
            bill.Id = jContent["id"].ToString();
            bill.Status = jContent["status"].ToString();

            bill.Linecode = jContent["fundingInstrument"]["boleto"]["lineCode"].ToString();
            bill.Url = jContent["_links"]["payBoleto"]["printHref"].ToString();
            bill.Json = billetJson;

            return bill;
        }

        /// <summary>
        /// Exchanges the authorization code, obtained through the link returned for existing
        /// accounts, for that account's token. It then saves the result as the active Moip config,
        /// after which CreateBillet can use it.
        /// </summary>
        public MoipAccount RequestAccessToken(string code)
        {
            RestClient client = new RestClient(new Uri("https://connect.moip.com.br/oauth/"));

            client.AddDefaultHeader("Content-Type", "application/x-www-form-urlencoded");
            client.AddDefaultHeader("Authorization", $"OAuth {accessToken}");

            // Constroi o request para recuperar o access_token...
            var request = new RestRequest($"token?client_id={appId}&client_secret={secret}&grant_type=authorization_code&code={code}&redirect_uri={redirectUri}", Method.Post);
            // The client id, secret, code and redirect URI all travel in the query string of the
            // POST. Any unsuccessful status throws a generic message without logging.
            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException(
                    "Problemas ao solicitar autorização de conta Moip pré existente. Tente novamente mais tarde.");
            }

            var account = ParseAccesTokenJson(response.Content);

            // Salva a conta...
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Moip, JsonHelper.Serialize(account), null, active: true);

            return account;
        }

        /// <summary>
        /// Takes the account id and token from the token response, then fetches the account to fill
        /// Login and SelfLink. That lookup's client is built from the class-level accessToken
        /// field. If the lookup fails, those two fields stay null and the id and token are still
        /// returned. ChannelId and ChangePasswordLink are never set here.
        /// </summary>
        private MoipAccount ParseAccesTokenJson(string tokenJson)
        {
            MoipAccount account = new MoipAccount();
            JObject jContent = JObject.Parse(tokenJson);
            account.MoipId = jContent["moipAccount"]["id"].ToString();
            account.AccessToken = jContent["accessToken"].ToString();

            // Obtem a conta usando o access_token
            var client = GetMoipApiClient(accessToken);

            var accountRequest = new RestRequest($"accounts/{account.MoipId}", Method.Get);
            var accountResponse = client.Execute(accountRequest);
            if (accountResponse.IsSuccessful)
            {
                JObject jAccountContent = JObject.Parse(accountResponse.Content);
                account.Login = jAccountContent["login"].ToString();
                account.SelfLink = jAccountContent["_links"]["self"]["href"].ToString();
            }

            return account;
        }

        /// <summary>
        /// Only the locally saved config is removed; no API call is made, so GetMoipAccount no
        /// longer finds the account.
        /// </summary>
        public void CancelMoipAccount()
        {
            partnersBusiness.CompanyPartnerConfigDelete(PartnersEnum.Moip);
        }

        /// <summary>
        /// Fills {0} in the template with each error description on its own line, with a newline
        /// before them. An empty or unreadable body fills {0} with an empty string instead.
        /// </summary>
        private string GetErrorContent(string errorContent, string messageTemplate)
        {
            // {{"errors":[{"description":"Erro de comunicação com o Gateway","code":"GTW-001"}],"_links":{}}}

            try
            {
                var moipErrorContent = JsonHelper.Deserialize<MoipErrorContent>(errorContent);

                // A null errors list throws inside the try and lands in the catch, which gives the
                // same result as an empty list.
                if (moipErrorContent.errors.Any())
                {
                    var errorText = new StringBuilder();

                    foreach (var error in moipErrorContent.errors)
                        errorText.Append(error.description + Environment.NewLine);

                    var parameter = errorText.ToString();
                    if (!string.IsNullOrEmpty(parameter))
                        parameter = Environment.NewLine + parameter;

                    return string.Format(messageTemplate, parameter);
                }
                else
                {
                    return string.Format(messageTemplate, string.Empty);
                }
            }
            catch
            {
                // Any failure to read the body, such as non-JSON content, falls back to the
                // template with {0} removed, so the caller always gets a message.
                return string.Format(messageTemplate, string.Empty);
            }
        }
    }
}
