/*
 * Calls the remote registration service over RestSharp with JSON bodies to change a domain, update
 * required company data, look up a zipcode, check a domain name, find, fill and update leads, and
 * create a new installation. Base URLs and the service token come from Configuration, while calls
 * made for a user send that user's token as a bearer header. Failures throw
 * InvalidOperationException carrying the status or the service's error text, except in the
 * installation path, which logs and returns a failed ServiceResult. Creating an installation runs
 * in a fixed order: start registration, create the install with the returned lead ID and token,
 * then save the company configuration under the new install.
 */
using RalsaZo.Common.Models;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Location;
using RalsaZo.DataAccess.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General;
using RalsaZo.Models.Location;
using RalsaZo.Models.Person;
using RalsaZo.Models.Register;
using RalsaZo.Models.Security;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace RalsaZo.Business.Configuration
{
    using Configuration = RalsaZo.Library.Configuration;
    using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

	    /// <summary>
	    /// Holds only the install attributes and logger given at construction; every call opens its
	    /// own RestClient, so instances keep no connection or response state between calls.
	    /// </summary>
	    public class RegisterBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public RegisterBusiness( InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Posts the new domain with the caller's token, then reads the stored login and password
        /// for userID, clears the install summary cache and logs that user in against the new
        /// domain. The returned AuthenticateService is the result of that new login.
        /// </summary>
        public AuthenticateService ChangeDomain(string token, int userID, string newDomain)
        {
            ChangeDomainRequest request = new ChangeDomainRequest
            {
                newDomain = newDomain,
                authToken = token
            };

            RestClient client = new RestClient(Configuration.GetUri("ApiRegisterUrl"));

            RestRequest apiRequest = new RestRequest("/v1/domains/change", Method.Post);
            apiRequest.AddHeader("authorization", $"Bearer {token}");
            apiRequest.AddJsonBody(request);

            RestResponse<ChangeDomainResponse> response = client.Execute<ChangeDomainResponse>(apiRequest);

            // A non-success status is logged with its code and body and then thrown, so the cache
            // is not cleared and no new login is attempted.
            if (!response.IsSuccessful)
            {
                logger.WriteError(
                   null,
                   "Erro ao modificar domínio",
                   $"StatusCode={(int)response.StatusCode}, Response={response.Content}",
                   MethodInfo.GetCurrentMethod(),
                   null);

                throw new InvalidOperationException($"Erro ao processar solicitação -- StatusCode={(int)response.StatusCode}, Response={response.Content}");
            }

            var resp = JsonHelper.Deserialize<ChangeDomainResponse>(response.Content);
            var userAndPassword = new Security.UserBusiness(installAttributes, logger).GetUserAndPassword(userID);

            //clear cache install informations
            var installSumaryInfoBusiness = new InstallSummaryInfoBusiness(installAttributes, logger);
            installSumaryInfoBusiness.ClearCache();

            var userLoginBusiness = new Security.UserLoginBusiness(installAttributes, logger);
            var authenticated = userLoginBusiness.AuthenticateUserWithDomain(userAndPassword.Login, userAndPassword.Password, newDomain);
            // Any status other than OK throws, and this happens after the service has already
            // accepted the domain change.
            if (authenticated.StatusID != (int)RalsaZo.Authorization.WebApi.WebApiClient.CommonModels.AuthorizationResponseStatus.OK)
            {
                throw new Exception($"Falaha ao autenticar usuario domínio novo - {authenticated.StatusName}");
            }

            return authenticated;
        }

        /// <summary>
        /// Sends email, phone and cnpj with the token both in the body and as a bearer header.
        /// Success returns nothing and the response body is not read; a failure is logged and
        /// thrown with status and body.
        /// </summary>
        public void CompanyUpdateRequiredData(string token, string email, string phone, string cnpj)
        {
            CompanyUpdateRequiredDataRequest request = new CompanyUpdateRequiredDataRequest
            {
                email = email,
                phone = phone,
                cnpj = cnpj,
                authToken = token
            };

            RestClient client = new RestClient(Configuration.GetUri("ApiRegisterUrl"));

            RestRequest apiRequest = new RestRequest("/v1/installs/UpdateRequiredData", Method.Post);
            apiRequest.AddHeader("authorization", $"Bearer {token}");
            apiRequest.AddJsonBody(request);

            RestResponse<CompanyUpdateRequiredDataResponse> response = client.Execute<CompanyUpdateRequiredDataResponse>(apiRequest);

            if (!response.IsSuccessful)
            {
                logger.WriteError(
                   null,
                   "Erro ao atualizar e-mail",
                   $"StatusCode={(int)response.StatusCode}, Response={response.Content}",
                   MethodInfo.GetCurrentMethod(),
                   null);

                throw new InvalidOperationException($"Erro ao processar solicitação -- StatusCode={(int)response.StatusCode}, Response={response.Content}");
            }
        }

        /// <summary>
        /// Posts the zipcode as JSON to getZipcodeAddressInfo under the UrlRegister base and
        /// returns RestSharp's deserialized Data. Any non-success status throws a fixed user-facing
        /// message without logging.
        /// </summary>
        public ZipcodeAddressInfo GetZipcodeAddressInfo(string zipcode)
        {
            var client = new RestClient(new Uri($"{Configuration.GetUri("UrlRegister")}/"));
            client.AddDefaultHeader("Content-Type", "application/json");
            string bodyJson = JsonHelper.Serialize(new { zipcode = zipcode }, true, false, true);
            RestRequest request = new RestRequest("getZipcodeAddressInfo", Method.Post);
            request.AddParameter("text/json", bodyJson, ParameterType.RequestBody);
            RestResponse<ZipcodeAddressInfo> response = client.Execute<ZipcodeAddressInfo>(request);

            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException("Problemas ao consultar CEP. Tente novamente mais tarde.");
            }

            return response.Data;
        }

        /// <summary>
        /// Two calls on one client under the leads path: getInstallByDomain reads the install
        /// record for the domain, and that record's Item is serialized again as the body of
        /// createLeadFromInstall. Both calls use the configured service token, not a user token,
        /// and either failure throws with the errorMessage read from the reply.
        /// </summary>
        public RegisterLead CreateLeadFromInstall(string domain)
        {
			string urlApi = $"{Configuration.GetString("ApiRegisterUrl")}/v1/leads";
			
			string body = string.Empty;
            RestRequest request = null;
            RestResponse response = null;

            var client = new RestClient(new Uri($"{urlApi}/"));
            client.AddDefaultHeader("Content-Type", "application/json");

            body = JsonHelper.Serialize(new { domain = domain }, true, false, true);
            request = new RestRequest("getInstallByDomain", Method.Post);
            request.AddParameter("text/json", body, ParameterType.RequestBody);
            request.AddHeader("Authorization", $"Bearer {Configuration.GetString("ServiceAuthToken")}");

            response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException($"Problema ao criar o lead a partir da install: {JsonHelper.Deserialize<RegisterBaseResponse>(response.Content).errorMessage}");
            }

            var install = JsonHelper.Deserialize<RegisterBaseGetResponse<RalsaZo.Models.Register.Install>>(response.Content)?.Item;
			body = JsonHelper.Serialize(install, true, false, true);

            request = new RestRequest("createLeadFromInstall", Method.Post);
            request.AddParameter("text/json", body, ParameterType.RequestBody);
            request.AddHeader("Authorization", $"Bearer {Configuration.GetString("ServiceAuthToken")}");

            response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException($"Problema ao criar o lead a partir da install: {JsonHelper.Deserialize<RegisterBaseResponse>(response.Content).errorMessage}");
            }

            RegisterLead lead = JsonHelper.Deserialize<RegisterBaseGetResponse<RegisterLead>>(response.Content)?.Item;

            // A reply without an Item throws here, so callers get either a lead or an exception.
            if(lead == null)
            {
                throw new Exception($"Problema ao criar o lead a partir da install. Registerlead = null");
            }

            return lead;
        }

        /// <summary>
        /// Finds or builds a lead, sets its Cnpj, sends it to fill so the service completes the
        /// other fields, then sends the filled lead to update and returns the service's copy. Each
        /// of the three possible calls throws on a non-success status with the reply's
        /// errorMessage.
        /// </summary>
        public RegisterLead GetInformationFromCnpj(string cnpj, string domain, int installID)
        {
            RegisterLead lead = null;
            string body = string.Empty;
            RestRequest request = null;
            RestResponse response = null;

			var urlApi = $"{Configuration.GetString("ApiRegisterUrl")}/v1/leads";
			// The base URL, the resource name and the raw lookup reply are written as log messages
			// to trace the lookup.
			logger.WriteMessage("ERP: UrlRegister ", JsonHelper.Serialize(urlApi), MethodInfo.GetCurrentMethod(), null);

            var client = new RestClient(new Uri($"{urlApi}/"));
            client.AddDefaultHeader("Content-Type", "application/json");

            // The lookup by install ID only runs for a positive installID; otherwise lead stays
            // null here.
            if (installID > 0)
            {
                body = JsonHelper.Serialize(new { installID = installID }, true, false, true);
                request = new RestRequest("lead-by-installid", Method.Post);
                request.AddParameter("text/json", body, ParameterType.RequestBody);
                request.AddHeader("Authorization", $"Bearer {Configuration.GetString("ServiceAuthToken")}");
				logger.WriteMessage("ERP: apiRequest ", JsonHelper.Serialize(request.Resource), MethodInfo.GetCurrentMethod(), null);
                response = client.Execute(request);
                logger.WriteMessage("Register: getLeadByInstallID", JsonHelper.Serialize(response.Content), MethodInfo.GetCurrentMethod(), null);

                if (!response.IsSuccessful)
                {
                    throw new InvalidOperationException($"Problema ao resgatar o RegisterLead baseado no InstallID: {JsonHelper.Deserialize<RegisterBaseResponse>(response.Content).errorMessage}");
                }

                lead = JsonHelper.Deserialize<RegisterBaseGetResponse<RegisterLead>>(response.Content)?.Item;
            }

            // Example: installID 0 skips the lookup, so lead is null and
            // CreateLeadFromInstall(domain) is called. With installID 42 and a reply lacking a
            // lead or carrying RegisterLeadID 0, a new lead is built locally with InstallID 42 and
            // the domain as both Domain and AlternativeName.
            if (lead == null || lead.RegisterLeadID == 0)
            {

                if (installID <= 0)
                {
                    lead = CreateLeadFromInstall(domain);

                }
                else
                {
                    // Se não achar por installId e conseguiu criar a instalação, então preenche o lead manualmente
                    lead = new RegisterLead();
                    lead.InstallID = installID;
                    lead.Domain = domain;
                    lead.AlternativeName = domain;
                }
            }

            lead.Cnpj = cnpj;
            
            // IgnoreSource is sent as true with the lead; the Item in the fill reply replaces the
            // local lead, so the Cnpj set above reaches the service only through this request.
            body = JsonHelper.Serialize(new RegisterLeadFillRequest() { RegisterLead = lead, IgnoreSource = true }, true, false, true);
            request = new RestRequest("fill", Method.Post);
            request.Timeout = TimeSpan.FromMilliseconds(300000); // Necessário aguardar em até 5 minutos pois o register preenche os demais campos de acordo com os dados preenchidos no Gateway
            request.AddParameter("text/json", body, ParameterType.RequestBody);
            request.AddHeader("Authorization", $"Bearer {Configuration.GetString("ServiceAuthToken")}");

            response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException($"Problema ao preencher o RegisterLead com as novas informações: {JsonHelper.Deserialize<RegisterBaseResponse>(response.Content).errorMessage}");
            }

            lead = JsonHelper.Deserialize<RegisterBaseGetResponse<RegisterLead>>(response.Content)?.Item;
            // SegmentID is set to 0 before the update, so whatever segment the fill returned is
            // not sent back.
            lead.SegmentID = 0;

            // If the filled lead comes back without a positive InstallID, the caller's installID
            // is put back, and that can itself be 0 when the lead was created from the domain.
            if (lead.InstallID <= 0)
            {
                lead.InstallID = installID;
            }

            body = JsonHelper.Serialize(new RegisterLeadUpdateRequest() { RegisterLead = lead }, true, false, true);
            request = new RestRequest("update", Method.Post);
            request.AddParameter("text/json", body, ParameterType.RequestBody);
            request.AddHeader("Authorization", $"Bearer {Configuration.GetString("ServiceAuthToken")}");

            response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException($"Problema ao atualizar o RegisterLead com as novas informações: {JsonHelper.Deserialize<RegisterBaseResponse>(response.Content).errorMessage}");
            }

            lead = JsonHelper.Deserialize<RegisterBaseGetResponse<RegisterLead>>(response.Content)?.Item;

            return lead;
        }

        /// <summary>
        /// Returns an empty string for a valid domain, otherwise the service's reason, or "Domínio
        /// inválido" when the reason is empty. No authorization header is sent.
        /// </summary>
        public string CheckDomain(string domainName)
        {
            RestClient client = new RestClient(Configuration.GetUri("ApiRegisterUrl"));

            var request = new CheckDomainRequest()
            {
                domain = domainName
            };

            RestRequest apiRequest = new RestRequest("/v1/domains/check", Method.Post);
            apiRequest.AddJsonBody(request);

            RestResponse response = client.Execute(apiRequest);

            // A 400 reply is not treated as an error: its body is still parsed as a
            // CheckDomainResponse, so a rejected domain comes back as a reason string instead of
            // an exception. Other failures are logged and thrown.
            if (!response.IsSuccessful && response.StatusCode != HttpStatusCode.BadRequest)
            {
                logger.WriteError(
                   null,
                   "Erro ao verificar domínio",
                   $"StatusCode={(int)response.StatusCode}, Response={response.Content}",
                   MethodInfo.GetCurrentMethod(),
                   null);

                throw new InvalidOperationException($"Erro ao verificar domínio -- StatusCode={(int)response.StatusCode}, Response={response.Content}");
            }

            var responseDomainCheck = JsonHelper.Deserialize<CheckDomainResponse>(response.Content);

            if (!responseDomainCheck.valid)
            {
                if (string.IsNullOrEmpty(responseDomainCheck.reason))
                {
                    return "Domínio inválido";
                }

                return responseDomainCheck.reason;
            }

            return string.Empty;
        }

        /// <summary>
        /// The steps depend on each other: startRegister supplies the RegisterLeadID and token
        /// written into createRequest, the lead built from that request is posted to createInstall,
        /// and the returned InstallID is stored before company data is saved for that install.
        /// Failures in the first two steps return a failed ServiceResult instead of throwing.
        /// </summary>
        public ServiceResult<CreateRequest> CreateNewInstallation(CreateRequest createRequest)
        {
            // UrlRegister is read from the logger's AppSettings when it has at least one entry,
            // and from Configuration when the logger, its settings or their entries are missing.
            // The same URL serves both startRegister and createInstall.
            string urlRegister = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ?
                                    Configuration.GetString("UrlRegister") :
                                    Configuration.GetStringFromDictionary(logger.AppSettings, "UrlRegister");

            ServiceResult<StartRegisterResponse> execStartRegisterResult = this.StartRegistration(createRequest, urlRegister);

            if (!execStartRegisterResult.Success)
            {
                return ServiceResult<CreateRequest>.BuildFail(execStartRegisterResult);
            }

            createRequest.RegisterLeadID = execStartRegisterResult.Result.registerLeadID;
            createRequest.Token = execStartRegisterResult.Result.token;

            RegisterLead lead = new RegisterLead(createRequest);

            RestClient client = new RestClient(new Uri(urlRegister ?? ""));
            client.AddDefaultHeader("Content-Type", "application/json");

            RestRequest request = new RestRequest("/createInstall", Method.Post);
            request.AddJsonBody(lead);
            RestResponse<RegisterLead> response = client.Execute<RegisterLead>(request);

            if (!response.IsSuccessful)
            {
                logger.WriteError(
                   null,
                   $"CreateNewInstallation Failed! ",
                   $"CreateNewInstallation Failed!: Request: {JsonHelper.Serialize(new { createRequest.Domain, createRequest.Email, createRequest.Cnpj }, true, false, true)}  Response: {response.Content}",
                    MethodInfo.GetCurrentMethod(),
                   null);

                return ServiceResult<CreateRequest>.BuildFail($"Problemas ao criar uma nova instalação -- { this.getErrorMessageFromBaseResponseContent(response.Content) }");
            }

            JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.DateTimeOffset };
            // Parsed with Newtonsoft using DateTimeOffset date handling instead of JsonHelper;
            // only InstallID is read from it.
            var createdLead = JsonConvert.DeserializeObject<RalsaZo.Models.General.RegisterLead>(response.Content, settings);

            createRequest.InstallID = createdLead.InstallID;

            // These local install attributes, built from the new InstallID and domain, hide the
            // instance field, so the company configuration is saved for the new install and not
            // the caller's.
            InstallAttributes installAttributes = InstallAttributes.CreateFake(createRequest.InstallID, createRequest.Domain);
            CompanyConfiguration company = new CompanyConfiguration();

            company.OfficialName = createRequest.OfficialName;
            company.AlternativeName = createRequest.AlternativeName;
            company.Email = createRequest.Email;
            company.Phone = createRequest.Phone;
            company.Cnpj = createRequest.Cnpj;

            CompanyConfigurationBusiness companyConfigurationBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
            companyConfigurationBusiness.Save(company);

            return ServiceResult<CreateRequest>.BuildSuccess(createRequest);
        }

        /// <summary>
        /// Builds a CreateRequest from separate values and runs the main overload. The password is
        /// defaultPassword, or a generated one when it is null, stored as Base64 of its UTF-8
        /// bytes; the CNPJ is reduced to digits, the request is marked confirmed and not mobile,
        /// and SegmentID is set to 4.
        /// </summary>
        public ServiceResult<CreateRequest> CreateNewInstallation(string companyName, string CNPJ, string alternativeName, string companyEmail, string companyPhone, string installationExternalCode, string responsibleName, InstallSources sourceID, string domain, string defaultPassword = null)
        {

            CreateRequest createRequest = new CreateRequest();
            createRequest.Name = responsibleName;
            createRequest.Email = companyEmail;
            createRequest.Domain = domain;
            createRequest.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(defaultPassword ?? Application.GeneratePassword()));
            createRequest.SourceID = sourceID;
            createRequest.Confirmed = true;
            createRequest.IsMobile = false;
            createRequest.OfficialName = companyName;
            createRequest.AlternativeName = alternativeName;
            createRequest.Cnpj = Application.OnlyNumbers(CNPJ);
            createRequest.Phone = companyPhone;
            createRequest.SegmentID = 4;
            createRequest.ExternalCode = installationExternalCode;

            return CreateNewInstallation(createRequest);
        }

        /// <summary>
        /// Common reply fields of the registration service; the error paths read errorMessage from
        /// it.
        /// </summary>
        private class RegisterBaseResponse
        {
            public bool success { get; set; }
            public string message { get; set; }
            public string errorMessage { get; set; }
            public RegisterBaseResponse()
            {

            }

            public RegisterBaseResponse(bool success, string message)
            {
                this.success = success;
                this.message = message;
            }
        }

        /// <summary>
        /// Adds the payload Item, read from the install lookup, lead lookup, createLeadFromInstall,
        /// fill and update replies.
        /// </summary>
        private class RegisterBaseGetResponse<T> : RegisterBaseResponse
        {
            public T Item { get; set; }

            public RegisterBaseGetResponse()
            {

            }
        }

        /// <summary>
        /// Body of the fill call: the lead plus the IgnoreSource flag.
        /// </summary>
        private class RegisterLeadFillRequest
        {
            public RegisterLead RegisterLead { get; set; }
            public bool IgnoreSource { get; set; }

            public RegisterLeadFillRequest()
            {

            }
        }

        /// <summary>
        /// Body of the update call, wrapping the lead to store.
        /// </summary>
        private class RegisterLeadUpdateRequest
        {
            public RegisterLead RegisterLead { get; set; }

            public RegisterLeadUpdateRequest()
            {

            }
        }

        /// <summary>
        /// Posts the whole CreateRequest to startRegister. A non-success status is logged with only
        /// domain, email and cnpj from the request, so the password is not written to the log, and
        /// returned as a failure. A body that cannot be parsed, which Deserialize turns into null,
        /// or one reporting success false also fails, with the message taken from the body.
        /// </summary>
        private ServiceResult<StartRegisterResponse> StartRegistration(CreateRequest createRequest, string urlRegister)
        {
            RestRequest request = null;
            RestResponse response = null;

            RestClient client = new RestClient(new Uri(urlRegister ?? ""));
            client.AddDefaultHeader("Content-Type", "application/json");

            request = new RestRequest("/startRegister", Method.Post);
            request.AddJsonBody(createRequest);
            response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                this.logger.WriteError(
                   null,
                   $"StartRegister Failed! ",
                   $"StartRegister Failed!: Request: { JsonHelper.Serialize(new { createRequest.Domain, createRequest.Email, createRequest.Cnpj }, true, false, true) }  Response: {response.Content}",
                    MethodInfo.GetCurrentMethod(),
                   null);

                return ServiceResult<StartRegisterResponse>.BuildFail($"Problemas ao criar uma nova instalação -- { this.getErrorMessageFromBaseResponseContent(response.Content) }");
            }

            StartRegisterResponse startResponse = this.Deserialize<StartRegisterResponse>(response.Content);

            if (startResponse == null || !startResponse.success)
            {
                return ServiceResult<StartRegisterResponse>.BuildFail($"Problemas ao criar uma nova instalação -- { this.getErrorMessageFromBaseResponseContent(response.Content) }");
            }

            return ServiceResult<StartRegisterResponse>.BuildSuccess(startResponse);
        }

        /// <summary>
        /// Turns a reply body into a message: a null or empty body gives defaultMessage or a
        /// generic text, a body that parses gives errorMessage when set and message otherwise, and
        /// a body whose parsing throws is returned raw. Example: a body with only a message field
        /// "x" yields "x".
        /// </summary>
        private string getErrorMessageFromBaseResponseContent(string content, string defaultMessage = null)
        {
            if (string.IsNullOrEmpty(content))
            {
                return defaultMessage ?? "Erro não especificado.";
            }

            try
            {
                BaseResponse baseResponse = JsonHelper.Deserialize<BaseResponse>(content);
                return !string.IsNullOrEmpty(baseResponse.errorMessage) ? baseResponse.errorMessage : baseResponse.message;
            }
            catch (Exception)
            {
                return content;
            }
        }

        /// <summary>
        /// Wraps JsonHelper.Deserialize so a parse error is logged with the exception and the
        /// content and returned as null; StartRegistration treats that null as a failed start.
        /// </summary>
        private T Deserialize<T>(string content) where T : class
        {
            try
            {
                return JsonHelper.Deserialize<T>(content);
            }
            catch (Exception e)
            {
                this.logger.WriteError(
                   e,
                   $"Deserialize Failed! ",
                   $"Deserialize RegisterBusiness Failed!: {e.Message} \n Content: {content}",
                    MethodInfo.GetCurrentMethod(),
                   null);

                return null;
            }
        }
    }
}
