/*
 * Talks to a partner's REST API for account registration, account statements (ledger) and bank
 * slip (billet) issue and lookup. The constructor loads the company's stored partner configuration
 * into a cached LinkerAccount, and ConfigGet supplies its cnpj and cpf to most requests. Each API
 * call builds a RestRequest, executes it synchronously on a fresh RestClient from GetApiClient,
 * logs the request and response, deserializes the JSON body and passes it to RequestNonError,
 * which throws on an unsuccessful status. Each API method catches any exception, logs it and
 * rethrows a new Exception carrying a Portuguese user-facing message that embeds the original
 * text. Statement and billet permissions follow a request, token and approve sequence, where
 * request falls back to token when the API reports a permission already pending.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Linker;
using RalsaZo.Models.Partners.Linker.Enums;
using RestSharp;
using RestSharp.Authenticators;
using RalsaZo.Business.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.Billets
{
    /// <summary>
    /// Instances are not cheap to create: construction performs a configuration read through
    /// PartnersBusiness, and every public API method opens a new HTTP client per call.
    /// </summary>
    public class LinkerBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Owns the partner configuration storage, read by ConfigLoad and written by ConfigSave.
        /// </summary>
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// The constructor does I/O, so any failure in loading or deserializing the stored
        /// configuration surfaces here rather than on the first API call.
        /// </summary>
        public LinkerBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            // Must be assigned before ConfigLoad runs, because ConfigLoad reads the configuration
            // through this instance.
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.ConfigLoad();
        }

        #region "Properties"

        private static readonly string _apiUrl = RalsaZo.Library.Configuration.GetString("Linker:Url");

        /// <summary>
        /// Used as the user name and password for HTTP basic authentication on every client
        /// GetApiClient builds.
        /// </summary>
        private static readonly string _clientID = RalsaZo.Library.Configuration.GetString("Linker:ClientID");
        private static readonly string _clientSecret = RalsaZo.Library.Configuration.GetString("Linker:ClientSecret");

        /// <summary>
        /// Added as a default header by GetApiClient unless the caller asks to skip defaults.
        /// </summary>
        private static readonly string _contentType = "application/json";

        /// <summary>
        /// Passed to every WriteError call so error log entries from this class share one source
        /// label.
        /// </summary>
        private static readonly string _logPrefix = "Linker API";

        #endregion
        /// <summary>
        /// Each value maps to a separate subdomain in GetApiURL, so endpoints under the same path
        /// must go through the matching service or they reach a different host.
        /// </summary>
        private enum UrlEnum
        {
            ACCOUNT,
            LEDGER,
            BILLET
        }

        /// <summary>
        /// Cached per instance and never reloaded; ConfigGet rewrites its fields in place, so the
        /// normalized values persist for later calls.
        /// </summary>
        private LinkerAccount _linkerAccount;
        /// <summary>
        /// Deserializes the ConfigJson of the company's partner entry for this partner into the
        /// cached account.
        /// </summary>
        private void ConfigLoad()
        {
            var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Linker);
            _linkerAccount = JsonHelper.Deserialize<LinkerAccount>(companyPartnerConfig.ConfigJson);
        }

        /// <summary>
        /// Returns the cached account after passing cnpj, cpf, companyZipCode and phoneNumber
        /// through OnlyNumbers, skipping any that are null or empty; returns null when nothing was
        /// loaded. Callers that read .cnpj directly then throw NullReferenceException inside their
        /// try block and rethrow it wrapped in their own message, while IssueBillet uses ?. and
        /// sends null instead.
        /// </summary>
        public LinkerAccount ConfigGet()
        {
            if (_linkerAccount != null)
            {
                if (!string.IsNullOrEmpty(_linkerAccount.cnpj))
                    _linkerAccount.cnpj = RalsaZo.Utils.Application.OnlyNumbers(_linkerAccount.cnpj);

                if (!string.IsNullOrEmpty(_linkerAccount.cpf))
                    _linkerAccount.cpf = RalsaZo.Utils.Application.OnlyNumbers(_linkerAccount.cpf);

                if (!string.IsNullOrEmpty(_linkerAccount.companyZipCode))
                    _linkerAccount.companyZipCode = RalsaZo.Utils.Application.OnlyNumbers(_linkerAccount.companyZipCode);

                if (!string.IsNullOrEmpty(_linkerAccount.phoneNumber))
                    _linkerAccount.phoneNumber = RalsaZo.Utils.Application.OnlyNumbers(_linkerAccount.phoneNumber);
            }

            return _linkerAccount;
        }
        /// <summary>
        /// Returns true when the storage layer returns a non-null result; the cached _linkerAccount
        /// is not replaced, so this instance keeps using the configuration read at construction.
        /// </summary>
        public bool ConfigSave(LinkerAccount linkerAccount)
        {
            return partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Linker, JsonHelper.Serialize(linkerAccount)) != null;
        }
        /// <summary>
        /// Registers an account by posting a multipart form whose identity and contact fields come
        /// from the argument and whose address fields come from the company's stored address. The
        /// reply is read as a single LinkerAccount, checked by RequestNonError and wrapped by
        /// ParseAccount into a one-item page.
        /// </summary>
        public LinkerBaseResponse<LinkerAccount> AccountCreate(LinkerAccount linkerAccount)
        {
            try
            {
                var client = GetApiClient(UrlEnum.ACCOUNT, true);
                var companyConfigurationBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
                var companyConfiguration = companyConfigurationBusiness.Get(1);

                var companyAddressBusiness = new CompanyAddressBusiness(installAttributes, logger);
                // Address lookup returns the company address used for every companyXxx form field
                // below.
                var companyAddress = companyAddressBusiness.Get(null, true);

                // The request declares multipart/form-data because it carries a file part
                // alongside plain form fields.
                var request = new RestRequest("accounts/create", Method.Post);
                request.AddHeader("Content-Type", "multipart/form-data");
                request.AddParameter("cnpj", linkerAccount.cnpj, true);
                request.AddParameter("cpf", linkerAccount.cpf, true);
                request.AddParameter("email", linkerAccount.email, true);
                request.AddParameter("phoneNumber", linkerAccount.phoneNumber, true);
                // Revenue is always sent as zero regardless of the argument.
                request.AddParameter("companyRevenue", 0, true);
                request.AddParameter("companyStreet", companyAddress.StreetName, true);
                request.AddParameter("companyNeighborhood", companyAddress.Quarter, true);
                // The street number is passed through OnlyNumber before being sent.
                request.AddParameter("companyNumber", companyAddress.StreetNumber.OnlyNumber(), true);
                request.AddParameter("companyCity", companyAddress.City, true);
                request.AddParameter("companyComplement", companyAddress.AddressComplement, true);
                request.AddParameter("companyState", companyAddress.StateUF, true);
                request.AddParameter("companyZipCode", companyAddress.ZipCode, true);
                // The uploaded file name is a new GUID with a .pdf extension, so every submission
                // gets a distinct name; the bytes come from linkerAccount.document.
                request.AddFile("document", linkerAccount.document, $"{Guid.NewGuid()}.pdf");

                // Logs the serialized argument, not the form as sent, so the address fields taken
                // from company data do not appear in this entry.
                logger.WriteMessage("LINKER Post Account - Request", JsonHelper.Serialize(linkerAccount, false), MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.ACCOUNT).Execute(request);
                logger.WriteMessage("LINKER Post Billet - Response", response.Content, MethodBase.GetCurrentMethod());

                // Deserialization runs before the status check so that, on failure, the message
                // and error lists in the body can feed RequestNonError's exception text.
                var linkerAccountResponse = JsonHelper.Deserialize<LinkerAccount>(response.Content);

                RequestNonError(response, linkerAccountResponse);

                return ParseAccount(linkerAccountResponse);
            }
            catch (Exception ex)
            {
                // The <br> separators assume the message is rendered as HTML; callers receive only
                // this text, while the original exception goes to the error log.
                var message = $"O cadastro da sua conta não pode ser realizado.<br> Revise as informações inseridas e tente novamente.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Fetches one page of accounts: the page number goes into the path and the whole search
        /// object is also sent as a JSON body on the GET.
        /// </summary>
        public LinkerBaseResponse<LinkerAccount> AccountGetAccount(LinkerAccountSearch linkerAccountSearch)
        {
            try
            {
                var json = JsonHelper.Serialize(linkerAccountSearch);

                var request = new RestRequest($"accounts/{linkerAccountSearch.page}", Method.Get);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Get Account - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.ACCOUNT).Execute(request);
                logger.WriteMessage("LINKER Get Billet - Response", response.Content, MethodBase.GetCurrentMethod());

                var linkerAccountResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerAccount>>(response.Content);

                // A body that deserializes to null yields an empty response before the status is
                // checked, so an empty or non-JSON body returns no items even when the HTTP call
                // failed.
                if (linkerAccountResponse == null)
                    return new LinkerBaseResponse<LinkerAccount>();

                RequestNonError(response, linkerAccountResponse);

                return linkerAccountResponse;
            }
            catch (Exception ex)
            {
                var message = $"A consulta da sua conta não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }
        /// <summary>
        /// Same flow as AccountGetAccount against leads/{page}, but without the null guard: a null
        /// deserialization on a successful status is returned as null, and on failure
        /// RequestNonError still throws because it tolerates a null model.
        /// </summary>
        public LinkerBaseResponse<LinkerAccount> AccountGetLeads(LinkerAccountSearch linkerAccountSearch)
        {
            try
            {
                var json = JsonHelper.Serialize(linkerAccountSearch);

                var request = new RestRequest($"leads/{linkerAccountSearch.page}", Method.Get);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Get Account - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.ACCOUNT).Execute(request);
                logger.WriteMessage("LINKER Get Billet - Response", response.Content, MethodBase.GetCurrentMethod());

                var linkerAccountResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerAccount>>(response.Content);

                RequestNonError(response, linkerAccountResponse);

                return linkerAccountResponse;
            }
            catch (Exception ex)
            {
                var message = $"A consulta da sua conta não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        #region "Parse"

        /// <summary>
        /// Wraps a single account in a paged envelope with every paging counter set to 1, giving
        /// AccountCreate the same return shape as the list queries.
        /// </summary>
        private LinkerBaseResponse<LinkerAccount> ParseAccount(LinkerAccount linkerAccount)
        {
            var parsedResponse = new LinkerBaseResponse<LinkerAccount>();
            parsedResponse.items_per_page = 1;
            parsedResponse.total_items = 1;
            parsedResponse.total_pages = 1;
            parsedResponse.current_page = 1;
            parsedResponse.items = new List<LinkerAccount>();
            parsedResponse.items.Add(linkerAccount);

            return parsedResponse;
        }

        #endregion

        /// <summary>
        /// Queries the account statement on the ledger service. The caller's search object is
        /// modified: its cnpj and cpf are overwritten from the configuration before serialization,
        /// and the configured cnpj also forms the path.
        /// </summary>
        public LinkerBaseResponse<LinkerExtract> ExtractGet(LinkerExtractSearch search)
        {
            try
            {
                search.cnpj = ConfigGet().cnpj;
                search.cpf = ConfigGet().cpf;

                var json = JsonHelper.Serialize(search);

                var request = new RestRequest($"statement/{ConfigGet().cnpj}", Method.Get);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Get Extract - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.LEDGER).Execute(request);
                logger.WriteMessage("LINKER Get Extract - Response", response.Content, MethodBase.GetCurrentMethod());

                var billetResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerExtract>>(response.Content);

                RequestNonError(response, billetResponse);

                return billetResponse;
            }
            catch (Exception ex)
            {
                var message = $"A consulta do extrato da sua conta não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }
        /// <summary>
        /// Posts the same configuration-stamped search to the statement export endpoint and reads
        /// the reply in the same paged statement shape as ExtractGet.
        /// </summary>
        public LinkerBaseResponse<LinkerExtract> ExtractExport(LinkerExtractSearch search)
        {
            try
            {
                search.cnpj = ConfigGet().cnpj;
                search.cpf = ConfigGet().cpf;

                var json = JsonHelper.Serialize(search);

                var request = new RestRequest($"statement/export", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Get ExtractExport - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.LEDGER).Execute(request);
                logger.WriteMessage("LINKER Get ExtractExport - Response", response.Content, MethodBase.GetCurrentMethod());

                var billetResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerExtract>>(response.Content);

                RequestNonError(response, billetResponse);

                return billetResponse;
            }
            catch (Exception ex)
            {
                var message = $"A consulta do extrato da sua conta não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }
        /// <summary>
        /// Starts a READ permission on the ledger service; ExtractPermissionConfirm later approves
        /// it with the token that the partner issues.
        /// </summary>
        public LinkerBaseResponse<LinkerExtract> ExtractPermissionRequest()
        {
            try
            {
                var json = JsonHelper.Serialize(new LinkerPermission() { cnpj = ConfigGet().cnpj, cpf = ConfigGet().cpf, action = "READ" });

                var request = new RestRequest($"permission/request", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Extract Permission - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.LEDGER).Execute(request);
                logger.WriteMessage("LINKER Extract Permission - Response", response.Content, MethodBase.GetCurrentMethod());

                // A 400 whose body says a permission is already requested is not treated as an
                // error: the method asks for a token instead and returns that result, so calling
                // this twice still proceeds.
                if (!response.IsSuccessful && response.StatusCode == HttpStatusCode.BadRequest && response.Content.Contains("Permission already requested"))
                {
                    return ExtractPermissionToken();
                }

                var pixResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerExtract>>(response.Content);

                RequestNonError(response, pixResponse);

                return pixResponse;
            }
            catch (Exception ex)
            {
                // Messages already starting their wrapping with "A solicitação", such as those
                // rethrown by ExtractPermissionToken on the fallback path, are passed through
                // unchanged so the prefix is not doubled.
                var extraMessage = ex.Message;
                if (!ex.Message.Contains("A solicitação"))
                    extraMessage = $"A solicitação do token não pode ser realizado.<br>{ex.Message}";

                logger.WriteError(ex, _logPrefix, extraMessage, MethodBase.GetCurrentMethod());
                throw new Exception(extraMessage);
            }
        }
        /// <summary>
        /// Approves the pending READ permission with the given token.
        /// </summary>
        public LinkerBaseResponse<LinkerExtract> ExtractPermissionConfirm(string token)
        {
            try
            {
                var json = JsonHelper.Serialize(new LinkerPermission() { cnpj = ConfigGet().cnpj, cpf = ConfigGet().cpf, action = "READ", token = token });

                var request = new RestRequest($"permission/approve", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Extract Approve - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.LEDGER).Execute(request);
                logger.WriteMessage("LINKER Extract Approve - Response", response.Content, MethodBase.GetCurrentMethod());

                // The body is first checked for a title/text error object regardless of HTTP
                // status, so an error reported inside a successful response still throws; the
                // status-based check follows.
                RequestNonError(response.Content);

                var billetResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerExtract>>(response.Content);

                RequestNonError(response, billetResponse);

                return billetResponse;
            }
            catch (Exception ex)
            {
                var message = $"A confirmação para visualizar o extrato não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Requests a token for the pending READ permission; also reached from
        /// ExtractPermissionRequest when a permission already exists.
        /// </summary>
        public LinkerBaseResponse<LinkerExtract> ExtractPermissionToken()
        {
            try
            {
                var json = JsonHelper.Serialize(new LinkerPermission() { cnpj = ConfigGet().cnpj, cpf = ConfigGet().cpf, action = "READ" });
                var request = new RestRequest($"permission/token", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Extract Token - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.LEDGER).Execute(request);
                logger.WriteMessage("LINKER Extract Token - Response", response.Content, MethodBase.GetCurrentMethod());

                var pixResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerExtract>>(response.Content);

                RequestNonError(response, pixResponse);

                return pixResponse;
            }
            catch (Exception ex)
            {
                var message = $"A solicitação do token não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Issues a billet from the configured cnpj and cpf plus the payer data in the argument,
        /// with notifications disabled. Payer document type is chosen by digit count after removing
        /// dots, dashes and slashes: "123.456.789-09" leaves 11 digits and gets F, while
        /// "12.345.678/0001-90" leaves 14 and gets J. A null Document makes the length null, the
        /// comparison false, and so the type J.
        /// </summary>
        public LinkerBaseResponse<LinkerBillet> IssueBillet(Billet billet)
        {
            try
            {
                // Text fields are uppercased and email lowercased; a missing email, city,
                // neighborhood, complement or number is replaced by the defaults shown rather than
                // sent as null, while missing street, state or zip stay null.
                var json = JsonHelper.Serialize(new LinkerBillet()
                {
                    cnpj = ConfigGet()?.cnpj,
                    cpf = ConfigGet()?.cpf,
                    billetDescription = billet.Description,
                    notificationMethod = (int)NotificationMethodEnum.None,
                    paymentSlip = new InformationBillet(billet.ExpireDate, billet.Value),
                    payer = new Payer()
                    {
                        documentNumber = billet.Document?.Replace(".", "").Replace("-", "").Replace("/", ""),
                        DocumentTypeEnum = billet.Document?.Replace(".", "").Replace("-", "").Replace("/", "").Length <= 11 ? DocumentTypeEnum.F : DocumentTypeEnum.J,
                        name = billet.Name?.ToUpper(),
                        tradeName = billet.Name?.ToUpper(),
                        zipCode = billet.Zipcode?.Replace("-", ""),
                        street = billet.Street?.ToUpper(),
                        city = billet.City?.ToUpper() ?? "",
                        state = billet.State?.ToUpper(),
                        neighborhood = billet.District?.ToUpper() ?? "",
                        email = billet.Email?.ToLower() ?? "E-mail não cadastrado",
                        number = billet.Number ?? "SN",
                        complement = billet.Complement?.ToUpper() ?? ""
                    }
                });

                // The reply describes one billet, so it is read as LinkerBilletResponse and
                // wrapped by the single-item ParseBillet overload.
                var request = new RestRequest($"billets/invoice/cnpj", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Post Billet - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.BILLET).Execute(request);
                logger.WriteMessage("LINKER Post Billet - Response", response.Content, MethodBase.GetCurrentMethod());

                var billetResponse = JsonHelper.Deserialize<LinkerBilletResponse>(response.Content);

                RequestNonError(response, billetResponse);

                return ParseBillet(billetResponse);
            }
            catch (Exception ex)
            {
                var message = $"A criação do boleto não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Fetches one billet by id from the path, reads the reply as a paged search response and
        /// maps it through the paged ParseBillet overload.
        /// </summary>
        public LinkerBaseResponse<LinkerBillet> BilletGet(LinkerBilletSearch search)
        {
            try
            {
                var json = JsonHelper.Serialize(search);

                var request = new RestRequest($"billet/{search.billetId}", Method.Get);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Get Billet - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.BILLET).Execute(request);
                logger.WriteMessage("LINKER Get Billet - Response", response.Content, MethodBase.GetCurrentMethod());


                var billetResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerBilletSearchResponse>>(response.Content);

                RequestNonError(response, billetResponse);

                return ParseBillet(billetResponse);
            }
            catch (Exception ex)
            {
                var message = $"A busca do boleto não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }
        /// <summary>
        /// Lists billets for the cnpj carried in the search object itself, not the configured one,
        /// and maps the paged result like BilletGet.
        /// </summary>
        public LinkerBaseResponse<LinkerBillet> BilletList(LinkerBilletSearch search)
        {
            try
            {
                var json = JsonHelper.Serialize(search);

                var request = new RestRequest($"billets/cnpj/{search.cnpj}", Method.Get);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Get Billet - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.BILLET).Execute(request);
                logger.WriteMessage("LINKER Get Billet - Response", response.Content, MethodBase.GetCurrentMethod());

                var billetResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerBilletSearchResponse>>(response.Content);

                RequestNonError(response, billetResponse);

                return ParseBillet(billetResponse);
            }
            catch (Exception ex)
            {
                var message = $"A busca dos boletos não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        //Vai para um Endpoint diferente.
        public LinkerBaseResponse<LinkerBillet> BilletPermissionRequest()
        {
            // Same request, token and approve flow as the statement permission, but with the
            // CREATE action on the billet service's permission paths, including the fallback to
            // BilletPermissionToken when a permission is already requested.
            try
            {
                var json = JsonHelper.Serialize(new LinkerPermission()
                {
                    cnpj = ConfigGet().cnpj,
                    cpf = ConfigGet().cpf,
                    action = "CREATE"
                });

                var request = new RestRequest($"billets/permission/request", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Billet Permission - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.BILLET).Execute(request);
                logger.WriteMessage("LINKER Billet Permission - Response", response.Content, MethodBase.GetCurrentMethod());

                if (!response.IsSuccessful && response.StatusCode == HttpStatusCode.BadRequest && response.Content.Contains("Permission already requested"))
                {
                    return BilletPermissionToken();
                }

                var pixResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerBillet>>(response.Content);

                RequestNonError(response, pixResponse);

                return pixResponse;
            }
            catch (Exception ex)
            {
                var extraMessage = ex.Message;
                if (!ex.Message.Contains("A solicitação"))
                    extraMessage = $"A solicitação do token não pode ser realizado.<br>{ex.Message}";

                logger.WriteError(ex, _logPrefix, extraMessage, MethodBase.GetCurrentMethod());
                throw new Exception(extraMessage);
            }
        }

        //Vai para um Endpoint diferente.
        public LinkerBaseResponse<LinkerBillet> BilletPermissionConfirm(string token)
        {
            // Approves the pending CREATE permission with the token; as in
            // ExtractPermissionConfirm, a title/text error in the body throws before the status is
            // checked.
            try
            {
                var json = JsonHelper.Serialize(new LinkerPermission() { cnpj = ConfigGet().cnpj, cpf = ConfigGet().cpf, action = "CREATE", token = token });

                var request = new RestRequest($"billets/permission/approve", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Billet Approve - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.BILLET).Execute(request);
                logger.WriteMessage("LINKER Billet Approve - Response", response.Content, MethodBase.GetCurrentMethod());

                RequestNonError(response.Content);

                var billetResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerBillet>>(response.Content);

                RequestNonError(response, billetResponse);

                return billetResponse;
            }
            catch (Exception ex)
            {
                var message = $"A confirmação para emitir o boleto não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        //Vai para um Endpoint diferente.
        public LinkerBaseResponse<LinkerBillet> BilletPermissionToken()
        {
            // Requests a token for the pending CREATE permission; also reached from
            // BilletPermissionRequest when a permission already exists.
            try
            {
                var json = JsonHelper.Serialize(new LinkerPermission() { cnpj = ConfigGet().cnpj, cpf = ConfigGet().cpf, action = "CREATE" });

                var request = new RestRequest($"billets/permission/token", Method.Post);
                request.AddJsonBody(json, "application/json");

                logger.WriteMessage("LINKER Billet Token - Request", json, MethodBase.GetCurrentMethod());

                var response = GetApiClient(UrlEnum.BILLET).Execute(request);
                logger.WriteMessage("LINKER Billet Token - Response", response.Content, MethodBase.GetCurrentMethod());

                var pixResponse = JsonHelper.Deserialize<LinkerBaseResponse<LinkerBillet>>(response.Content);

                RequestNonError(response, pixResponse);

                return pixResponse;
            }
            catch (Exception ex)
            {
                var message = $"A solicitação do token não pode ser realizado.<br>{ex.Message}";
                logger.WriteError(ex, _logPrefix, message, MethodBase.GetCurrentMethod());
                throw new Exception(message);
            }
        }
        #region "Parse"
        /// <summary>
        /// Converts one issued-billet reply into a one-item page, taking cnpj and cpf from the
        /// current configuration. The expiration date is parsed with DateTime.Parse using the
        /// current culture, so an unparseable value throws FormatException, which IssueBillet
        /// reports as an issuing failure. The fine entry is dated one day after expiration and uses
        /// the reply's fine value.
        /// </summary>
        public LinkerBaseResponse<LinkerBillet> ParseBillet(LinkerBilletResponse linkerBilletResponse)
        {
            var parsedResponse = new LinkerBaseResponse<LinkerBillet>()
            {
                items_per_page = 1,
                total_items = 1,
                total_pages = 1,
                current_page = 1,
                items = new List<LinkerBillet>()
            };

            var linkerBillet = new LinkerBillet()
            {
                cnpj = ConfigGet().cnpj,
                cpf = ConfigGet().cpf,
                official_name = linkerBilletResponse.official_name,
                bank = linkerBilletResponse.bank,
                bar_code = linkerBilletResponse.bar_code,
                id_document = linkerBilletResponse.id_document,
                linker_number = linkerBilletResponse.linker_number,
                paymentSlip = new InformationBillet(DateTime.Parse(linkerBilletResponse.expiration_date), linkerBilletResponse.value),
                fine = new InformationBillet(DateTime.Parse(linkerBilletResponse.expiration_date).AddDays(1), linkerBilletResponse.fine_value),
                payer = new Payer()
                {
                    name = linkerBilletResponse.payer_name,
                    documentNumber = linkerBilletResponse.payer_doc,
                    street = linkerBilletResponse.payer_street,
                    neighborhood = linkerBilletResponse.payer_neighborhood,
                    city = linkerBilletResponse.payer_city,
                    state = linkerBilletResponse.payer_state,
                    zipCode = linkerBilletResponse.payer_zipcode
                },
                barcodeImage = linkerBilletResponse.barcode_img,
            };

            parsedResponse.items.Add(linkerBillet);

            return parsedResponse;
        }

        /// <summary>
        /// Maps a paged search reply item by item while copying its paging counters unchanged.
        /// official_name and bank are set empty because search items do not carry them. The payment
        /// slip and the fine are set only when their date strings are present, otherwise left
        /// unset, and the fine amount is always zero because only its date is available. A null
        /// items list makes the foreach throw.
        /// </summary>
        public LinkerBaseResponse<LinkerBillet> ParseBillet(LinkerBaseResponse<LinkerBilletSearchResponse> linkerBilletSearchResponse)
        {
            var parsedResponse = new LinkerBaseResponse<LinkerBillet>()
            {
                items_per_page = linkerBilletSearchResponse.items_per_page,
                total_items = linkerBilletSearchResponse.total_items,
                total_pages = linkerBilletSearchResponse.total_pages,
                current_page = linkerBilletSearchResponse.current_page,
                items = new List<LinkerBillet>()
            };
            foreach (LinkerBilletSearchResponse linkerBilletSearchResponseItem in linkerBilletSearchResponse.items)
            {
                var linkerBillet = new LinkerBillet();
                linkerBillet.cnpj = ConfigGet().cnpj;
                linkerBillet.cpf = ConfigGet().cpf;
                linkerBillet.official_name = string.Empty;
                linkerBillet.bank = string.Empty;
                linkerBillet.bar_code = linkerBilletSearchResponseItem.billet_barcode;
                linkerBillet.id_document = linkerBilletSearchResponseItem.id.ToString();
                linkerBillet.linker_number = linkerBilletSearchResponseItem.id_linker;

                if (!string.IsNullOrEmpty(linkerBilletSearchResponseItem.billet_due_date))
                {
                    linkerBillet.paymentSlip = new InformationBillet(
                        DateTime.Parse(linkerBilletSearchResponseItem.billet_due_date),
                        Convert.ToDecimal(linkerBilletSearchResponseItem.billet_original_value)
                    );
                }

                if (!string.IsNullOrEmpty(linkerBilletSearchResponseItem.fine_date))
                {
                    linkerBillet.fine = new InformationBillet(
                        DateTime.Parse(linkerBilletSearchResponseItem.fine_date),
                        new decimal()
                    );
                }

                linkerBillet.billetDescription = linkerBilletSearchResponseItem.billet_description;

                parsedResponse.items.Add(linkerBillet);
            }

            return parsedResponse;
        }
        #endregion
        #region "Http Requests"

        /// <summary>
        /// Builds a new client for each call with basic authentication on the service's base URL;
        /// with skipDefaults the JSON Content-Type default header is omitted.
        /// </summary>
        private RestClient GetApiClient(UrlEnum urlEnum, bool skipDefaults = false)
        {
            var client = new RestClient(new RestClientOptions(GetApiURL(urlEnum)) { Authenticator = new HttpBasicAuthenticator(_clientID, _clientSecret) });

            if (skipDefaults)
            {
                return client;
            }

            client.AddDefaultHeader("Content-Type", _contentType);
            return client;
        }

        private string GetApiURL(UrlEnum urlEnum)
        {
            string activeService = string.Empty;

            switch (urlEnum)
            {
                case UrlEnum.ACCOUNT:
                    activeService = "accounts";
                    break;
                case UrlEnum.LEDGER:
                    activeService = "ledger";
                    break;
                case UrlEnum.BILLET:
                    activeService = "billets";
                    break;
            }

            return "https://" + activeService + "." + _apiUrl + "/";
        }

        #endregion
        /// <summary>
        /// Detects an error object embedded in the body: it parses only when the raw text contains
        /// both "title" and "text", and throws "Title: … Text: …" only when both fields are
        /// non-empty; otherwise it returns silently.
        /// </summary>
        private void RequestNonError(string content)
        {
            if (content.Contains("title") && content.Contains("text"))
            {
                var LinkerResponseError = JsonHelper.Deserialize<LinkerBaseMessage>(content);
                var responseErrorMessage = new StringBuilder();
                if (LinkerResponseError != null && LinkerResponseError.message != null)
                {
                    if (!string.IsNullOrEmpty(LinkerResponseError.message.title)
                        && !string.IsNullOrEmpty(LinkerResponseError.message.text))
                    {
                        responseErrorMessage.Append(
                            $"Title: {LinkerResponseError.message.title} " +
                            $"Text: {LinkerResponseError.message.text}"
                            );
                    }
                }
                if (!string.IsNullOrEmpty(responseErrorMessage.ToString()))
                {
                    throw new Exception(responseErrorMessage.ToString());
                }
            }
        }

        /// <summary>
        /// Returns immediately on a successful response; on any other, it always throws, because
        /// the status text is appended unconditionally. Pieces are concatenated without separators,
        /// so status BadRequest, message "x" and one detail with loc ["body","email"] and msg
        /// "required" give "StatusCode: BadRequestContent: x&lt;br&gt;Field: email Description:
        /// required". A null model contributes only the status.
        /// </summary>
        private void RequestNonError(RestResponse restResponse, LinkerBaseModel linkerBaseModel, string customMessage = null)
        {
            StringBuilder responseErrorMessage = new StringBuilder();

            if (restResponse.IsSuccessful) return;
            if (!string.IsNullOrEmpty(customMessage))
                responseErrorMessage.Append(customMessage);

            responseErrorMessage.Append($"StatusCode: {restResponse.StatusCode}");

            if (!string.IsNullOrEmpty(linkerBaseModel?.message))
                responseErrorMessage.Append($"Content: {linkerBaseModel?.message}");

            if (linkerBaseModel?.HasError == true)
            {
                if (linkerBaseModel.errors.Count > 0)
                    responseErrorMessage.Append("<br>");

                for (int i = 0; i < linkerBaseModel.errors.Count; i++)
                {
                    responseErrorMessage.Append($"Description: {linkerBaseModel.errors[i].missingFields}");

                    if (i < linkerBaseModel.errors.Count - 1) responseErrorMessage.Append("<br>");
                }
            }

            if (linkerBaseModel?.HasDetail == true)
            {
                if (linkerBaseModel.detail.Count > 0)
                    responseErrorMessage.Append("<br>");

                for (int i = 0; i < linkerBaseModel.detail.Count; i++)
                {
                    // loc[1] is taken as the field name, and it is emitted only when loc holds at
                    // least two entries, so a single-entry loc yields just the description.
                    if (linkerBaseModel.detail[i].loc != null && linkerBaseModel.detail[i].loc.Count > 1)
                    {
                        responseErrorMessage.Append($"Field: {linkerBaseModel.detail[i].loc[1]} ");
                    }
                    responseErrorMessage.Append($"Description: {linkerBaseModel.detail[i].msg}");

                    if (i < linkerBaseModel.detail.Count - 1) responseErrorMessage.Append("<br>");
                }
            }

            // Once the method gets past the success return this always holds, since the status
            // text was appended.
            if (!string.IsNullOrEmpty(responseErrorMessage.ToString()))
            {
                throw new Exception(responseErrorMessage.ToString());
            }
        }
    }
}
