/*
 * Links an install's users to a help-desk account and hands them single sign-on URLs.
 * GetZendeskUrl first checks a per-client Redis marker. When the marker is missing, it resolves
 * the install's organization (stored id, then name match, then creation), writes premium-support
 * and product flags onto it, finds or creates the user by email, and sets the marker for 30
 * minutes. It then signs a JWT with the shared token and returns the JWT login URL. Each REST
 * helper builds its own client with basic auth from configuration, logs the outcome and throws on
 * a failed response.
 */
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General.Zendesk;
using RalsaZo.Models.Person;
using RalsaZo.Models.UpStore;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace RalsaZo.Business
{
    /// <summary>
    /// Holds no per-call state beyond the install attributes, the logger and the settings read at
    /// construction, so each public call is independent apart from the Redis marker.
    /// </summary>
    public class ZendeskBusiness
    {
        /// <summary>
        /// The four settings below are read once in the constructor and never reassigned; ApiDomain
        /// must be the full API base URL including the scheme, because GetZendeskUrl splits it on
        /// '/'.
        /// </summary>
        private string ApiToken;
        private string ApiDomain;
        private string ApiUser;
        private string ApiPass;
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Attribute type passed both to PersonAttributeDataAccess.Get and to InsertUpdate, so the
        /// organization id written in one step is read back by the stored-id step on later calls.
        /// </summary>
        private int ApiAttributeType = 67;
        /// <summary>
        /// Formatted with installAttributes.ClientId, so the marker is per client rather than per
        /// user.
        /// </summary>
        private string ZendeskCacheKey = "ZendeskLastUse-{0}";

        public ZendeskBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            ApiDomain = RalsaZo.Library.Configuration.GetString("ZENDESK_URL");
            ApiUser = RalsaZo.Library.Configuration.GetString("ZENDESK_USER");
            ApiPass = RalsaZo.Library.Configuration.GetString("ZENDESK_PASS");
            ApiToken = RalsaZo.Library.Configuration.GetString("ZENDESK_TOKEN");
        }

        /// <summary>
        /// Returns a JWT login URL. The user and organization sync runs only when the client's
        /// marker is absent, so at most once per 30-minute window per client, whichever user asks.
        /// </summary>
        public string GetZendeskUrl(string userName, string userEmail) 
        {
            var lastUse = RalsaZo.Utils.RedisHelper.GetCacheString(logger, string.Format(ZendeskCacheKey, installAttributes.ClientId));
            if (string.IsNullOrEmpty(lastUse)) 
            {
                // Any exception from the sync escapes here, before the marker is written, so a
                // failed sync is retried on the next call.
                CreateOrUpdateZendeskUser(userName, userEmail);
            }

            var sharedToken = ApiToken;
            var subdomain = ApiDomain.Split('/')[2].Split('.')[0]; //obtem o company slug
            // Seconds since the Unix epoch, two minutes ahead of now, truncated to int. The same
            // number is used for the "iat" claim and as the cached marker value.
            var timestamp = (int)(DateTime.UtcNow.AddMinutes(2) - new DateTime(1970, 1, 1)).TotalSeconds;

            var payload = new Dictionary<string, object>(){
                {"iat", timestamp}, // Seconds since epoch, determines member expiration, EX: Date.now() / 1000
                {"jti", Guid.NewGuid().ToString()}, // Unique token id, prevents replay attacks
                {"name", userName},
                {"email", userEmail}
            };

            if (string.IsNullOrEmpty(lastUse)) 
            {
                // Written only on the sync path, so a cache hit never extends the 30-minute
                // window; it expires 30 minutes after the last sync.
                RalsaZo.Utils.RedisHelper.SetCacheString(logger, string.Format(ZendeskCacheKey, installAttributes.ClientId), timestamp.ToString(), TimeSpan.FromMinutes(30));
            }

            // HMAC-SHA256 with ApiToken as the shared secret (see Encode below); the receiving
            // side must hold the same token to verify the signature.
            IJwtAlgorithm algorithm = new HMACSHA256Algorithm(); // symmetric
            IJsonSerializer serializer = new JsonNetSerializer();
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtEncoder encoder = new JwtEncoder(algorithm, serializer, urlEncoder);

            var tokenString = encoder.Encode(payload, sharedToken);
            // The subdomain from the configured API URL is rebuilt into the public host, and the
            // signed token is passed as the jwt query parameter.
            return String.Format("https://{0}.zendesk.com/access/jwt?jwt={1}", subdomain, tokenString);
        }

        /// <summary>
        /// Resolves the help-desk organization id for this install in three steps. First it tries
        /// the id stored in the person attribute. Next it takes the first organization whose name
        /// equals the company name. Last it creates a new organization. It returns 0 only when
        /// creation yields no id.
        /// </summary>
        private long CreateOrUpdateOrganization()
        {   
            var upStoreDA = new UpStoreDataAccess(installAttributes, logger);
            // May come back null or canceled. SetOrganizationFields treats both cases as no
            // premium support.
            var signature = upStoreDA.UpStoreOrderGetSignature((int)UpStoreModuleEnum.ZendeskSuportePremium);

            var installSummaryInfoBiz = new RalsaZo.Business.Configuration.InstallSummaryInfoBusiness(installAttributes, logger);
            var installSummaryInfo = installSummaryInfoBiz.Get();

            var personAttributeDA = new PersonAttributeDataAccess(installAttributes, logger);
            // The attribute's Value holds the organization id as text, written by InsertUpdate in
            // the later steps.
            var personAttribute = personAttributeDA.Get(InstallConfigurationFixedIdEnum.LoginEmail, ApiAttributeType);

            if (personAttribute != null)
            {   
                // long.Parse throws if the stored value is not numeric. GetOrganization returns
                // null when the API reports the per-minute request limit, and in that case the
                // field update is skipped.
                var organization = GetOrganization(long.Parse(personAttribute.Value));
                if (organization != null)
                {
                    SetOrganizationFields(organization, signature, installSummaryInfo);
                    CreateOrUpdateOrganization(organization);
                }

                // The stored id is returned even when the organization could not be fetched, so a
                // rate-limited call still links the user.
                return long.Parse(personAttribute.Value);
            }

            var companyBusiness = new RalsaZo.Business.Person.CompanyBusiness(installAttributes, logger);
            var company = companyBusiness.Get();

            // Autocomplete matches by name prefix, so only a result whose whole name equals this
            // company's name is picked and linked through the stored attribute.
            var organizatios = GetOrganizationsStartingWith(company.Name);
            var firstOrganization = organizatios.FirstOrDefault(o => string.Equals(o.name, company.Name, StringComparison.OrdinalIgnoreCase));
            if (firstOrganization != null)
            {
                // Replaces any domain list returned by autocomplete with an empty list before the
                // upsert, which is serialized as an empty array.
                firstOrganization.domain_names = new List<string>();
                SetOrganizationFields(firstOrganization, signature, installSummaryInfo);
                // The upsert's return value is ignored here; the id used below comes from the
                // autocomplete result.
                CreateOrUpdateOrganization(firstOrganization);

                if(firstOrganization.id.HasValue)
                {
                    var personAttributeDA2 = new PersonAttributeDataAccess(installAttributes, logger);
                    // Stores the matched id so later calls take the stored-id step and skip the
                    // name search.
                    personAttributeDA2.InsertUpdate((int)PersonExtensionEnum.Company, (int)InstallConfigurationFixedIdEnum.LoginEmail, ApiAttributeType, firstOrganization.id.Value.ToString());

                    return firstOrganization.id.Value;
                }
            }

            var newOrganization = new Organization();
            newOrganization.name = company.Name;
            // Joins up to three labelled parts with commas and always emits both commas. For CNPJ
            // "123", Email "" and Phone "555" the result is "CNPJ: 123,,, TELEFONE: 555"; a null
            // field is not equal to "" and yields just its label.
            newOrganization.details = (company.CNPJ != "" ? "CNPJ: " + company.CNPJ : "")
                                    + "," + (company.Email != "" ? "E-MAIL: " + company.Email : "")
                                    + "," + (company.Phone != "" ? ", TELEFONE: " + company.Phone : "");

            SetOrganizationFields(newOrganization, signature, installSummaryInfo);
            // Reuses firstOrganization to hold the created organization; the id is taken from the
            // API response this time.
            firstOrganization = CreateOrUpdateOrganization(newOrganization);
            if (firstOrganization != null)
            {
                if (firstOrganization.id.HasValue)
                {
                    var personAttributeDA2 = new PersonAttributeDataAccess(installAttributes, logger);
                    personAttributeDA2.InsertUpdate((int)PersonExtensionEnum.Company, (int)InstallConfigurationFixedIdEnum.LoginEmail, ApiAttributeType, firstOrganization.id.Value.ToString());

                    return firstOrganization.id.Value;
                }
            }

            // Reached only when the create response carries no id. The caller then assigns
            // organization_id 0 to the user.
            return 0;
        }

        /// <summary>
        /// Resolves the organization before touching the user, so the user is always sent with the
        /// current organization id. It returns the id from the API response, and .Value throws if
        /// the response has none.
        /// </summary>
        private long CreateOrUpdateZendeskUser(string userName, string userEmail)
        {
            var organizationId = CreateOrUpdateOrganization();

            User user = null;
            // The search query is the raw email, URL-encoded, and only the first hit is used.
            var users = GetUsersSearchByEmail(userEmail);
            if (users != null && users.Count > 0) 
            {
                user = users.FirstOrDefault();
            }

            if (user == null) 
            {
                user = new User();
                user.verified = true;
                user.role = "end-user";
                user.name = userName;
                user.email = userEmail;
                // Set explicitly to null because the serializer writes default values, so these
                // keys are sent as null.
                user.id = null;
                user.locale_id = null;
            }

            user.organization_id = organizationId;
            var result = CreateOrUpdateUser(user);

            return (result.id.Value);
        }

        /// <summary>
        /// Runs the full sync unconditionally, ignoring and not touching the Redis marker.
        /// </summary>
        public void UpdateZendeskSuportePremium(string userName, string userEmail)
        {
            CreateOrUpdateZendeskUser(userName, userEmail);
        }

        /// <summary>
        /// Removes every key this method manages and then adds them again, because Dictionary.Add
        /// throws on a duplicate key. Keys not in this list are kept as they were.
        /// </summary>
        private void SetOrganizationFields(Organization organization, UpStoreOrder signature, InstallSummaryInfo installSummaryInfo = null)
        {
            if (organization.organization_fields == null)
            {
                organization.organization_fields = new Dictionary<string, object>();
            }

            if (organization.organization_fields.ContainsKey("installid")) { organization.organization_fields.Remove("installid"); }
            if (organization.organization_fields.ContainsKey("support_premium")) { organization.organization_fields.Remove("support_premium"); }
            if (organization.organization_fields.ContainsKey("support_premium_subscription_id")) { organization.organization_fields.Remove("support_premium_subscription_id"); }
            if (organization.organization_fields.ContainsKey("support_premium_subscription_date")) { organization.organization_fields.Remove("support_premium_subscription_date"); }
            if (organization.organization_fields.ContainsKey("anuncio_zero")) { organization.organization_fields.Remove("anuncio_zero"); }
            if (organization.organization_fields.ContainsKey("arquivo_mais")) { organization.organization_fields.Remove("arquivo_mais"); }
            if (organization.organization_fields.ContainsKey("delivery_mais")) { organization.organization_fields.Remove("delivery_mais"); }
            if (organization.organization_fields.ContainsKey("marketplace_mais")) { organization.organization_fields.Remove("marketplace_mais"); }
            if (organization.organization_fields.ContainsKey("ralsazo_mais")) { organization.organization_fields.Remove("ralsazo_mais"); }
            // "ralsazo_turbo" is removed but never added back here, so it is dropped from the
            // fields map on every sync.
            if (organization.organization_fields.ContainsKey("ralsazo_turbo")) { organization.organization_fields.Remove("ralsazo_turbo"); }

            organization.organization_fields.Add("installid", installAttributes.ClientId);
            // Premium counts as active only for a non-null signature with a positive OrderID whose
            // status is not Canceled. The subscription date is the order's Expire value.
            if (signature != null && signature.OrderID > 0 && signature.Status != UpStoreOrderStatusEnum.Canceled)
            {
                organization.organization_fields.Add("support_premium", true);
                organization.organization_fields.Add("support_premium_subscription_id", signature.OrderID);
                organization.organization_fields.Add("support_premium_subscription_date", signature.Expire);
            }
            else
            {
                // Inactive premium still sends all three keys, with false, null and an empty
                // string, so stale values are overwritten.
                organization.organization_fields.Add("support_premium", false);
                organization.organization_fields.Add("support_premium_subscription_id", null);
                organization.organization_fields.Add("support_premium_subscription_date", String.Empty);
            }

            // With a null summary, the five product keys removed above are not added back, so they
            // are left out of the update.
            if (installSummaryInfo != null)
            {
                organization.organization_fields.Add("anuncio_zero", installSummaryInfo.AdsFree);
                organization.organization_fields.Add("arquivo_mais", installSummaryInfo.ArquivoMais);
                organization.organization_fields.Add("delivery_mais", installSummaryInfo.DeliveryMais);
                organization.organization_fields.Add("marketplace_mais", installSummaryInfo.MarketPlaceMais);
                organization.organization_fields.Add("ralsazo_mais", installSummaryInfo.RalsaZoMais);
            }
        }

        /// <summary>
        /// Fetches one organization. A rate-limit response returns null without logging; any other
        /// failure is logged with a fresh error reference and thrown as an Exception carrying the
        /// response body.
        /// </summary>
        public Organization GetOrganization(long organizationId) 
        {
            var restClient = new RestClient(new RestClientOptions(ApiDomain) { Authenticator = new HttpBasicAuthenticator(ApiUser, ApiPass) });

            var endpoint = String.Format("/organizations/{0}", organizationId.ToString());

            var restRequest = new RestRequest(endpoint, Method.Get);
            // The GET helpers send ApiToken in this header on top of basic auth; the POST helpers
            // set Content-Type instead.
            restRequest.AddHeader("Auth-Token", ApiToken);

            var logTitle = $"Zendesk -- {endpoint} -- {restRequest.Method.ToString()}";

            var response = restClient.Execute<OrganizationSingle>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();

                // Exact, case-sensitive comparison with the whole response body; any other wording
                // falls through to the throw below.
                if (response.Content.Equals("Number of allowed API requests per minute exceeded"))
                {
                    return null;
                }

                logger.WriteMessage($"{logTitle} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}; Exception: {response.ErrorException}", MethodInfo.GetCurrentMethod());
                throw new Exception(response.Content);
            }
            else
            {
                logger.WriteEvent($"{logTitle} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod());
            }

            // Unwraps the single-organization envelope returned by the API.
            return response.Data.organization;
        }

        /// <summary>
        /// Prefix search by name. The result can include names that only start with the given text,
        /// which is why the caller filters for an exact match.
        /// </summary>
        private List<Organization> GetOrganizationsStartingWith(string organizationName)
        {
            var restClient = new RestClient(new RestClientOptions(ApiDomain) { Authenticator = new HttpBasicAuthenticator(ApiUser, ApiPass) });

            // The name is URL-encoded, so spaces and symbols in company names reach the API
            // intact.
            var endpoint = String.Format("/organizations/autocomplete.json?name={0}", WebUtility.UrlEncode(organizationName));

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Auth-Token", ApiToken);

            var logTitle = $"Zendesk -- {endpoint} -- {restRequest.Method.ToString()}";

            var response = restClient.Execute<OrganizationMultiple>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteMessage($"{logTitle} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}; Exception: {response.ErrorException}", MethodInfo.GetCurrentMethod());
                throw new Exception(response.Content);
            }
            else
            {
                logger.WriteEvent($"{logTitle} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod());
            }

            return response.Data.organizations;
        }

        /// <summary>
        /// Upserts an organization and returns the API's copy, which carries the assigned id.
        /// </summary>
        private Organization CreateOrUpdateOrganization(Organization organization)
        {
            var restClient = new RestClient(new RestClientOptions(ApiDomain) { Authenticator = new HttpBasicAuthenticator(ApiUser, ApiPass) });

            var endpoint = String.Format("/organizations/create_or_update.json");

            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");

            var logTitle = $"Zendesk -- {endpoint} -- {restRequest.Method.ToString()}";
            // serializeDefaultValues writes null and zero members as well, so fields left unset on
            // the model are sent explicitly.
            var content = RalsaZo.Utils.JsonHelper.Serialize(new OrganizationSingle { organization = organization }, serializeDefaultValues: true, minifyOutput: true);
            restRequest.AddJsonBody(content, "application/json");
            // Logs the full request body before sending, so a failed call can be matched to its
            // payload.
            logger.WriteEvent($"{logTitle} -- Request", ("Content: " + content));

            var response = restClient.Execute<OrganizationSingle>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteMessage($"{logTitle} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}; Exception: {response.ErrorException}", MethodInfo.GetCurrentMethod());
                throw new Exception(response.Content);
            }
            else
            {
                logger.WriteEvent($"{logTitle} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod());
            }

            // The caller checks this object for null and for a missing id.
            return response.Data.organization;
        }

        /// <summary>
        /// Searches users by email. It returns the API's list, which the caller checks for null and
        /// emptiness.
        /// </summary>
        private List<User> GetUsersSearchByEmail(string userEmail)
        {
            var restClient = new RestClient(new RestClientOptions(ApiDomain) { Authenticator = new HttpBasicAuthenticator(ApiUser, ApiPass) });

            var endpoint = String.Format("/users/search.json?query={0}", WebUtility.UrlEncode(userEmail));

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Auth-Token", ApiToken);

            var logTitle = $"Zendesk -- {endpoint} -- {restRequest.Method.ToString()}";

            var response = restClient.Execute<UserMultiple>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteMessage($"{logTitle} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}; Exception: {response.ErrorException}", MethodInfo.GetCurrentMethod());
                throw new Exception(response.Content);
            }
            else
            {
                logger.WriteEvent($"{logTitle} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod());
            }

            // Unwraps the user list from the search envelope.
            return response.Data.users;
        }

        /// <summary>
        /// Upserts the user with the organization_id already set by the caller and returns the
        /// API's copy, whose id the caller reads.
        /// </summary>
        private User CreateOrUpdateUser(User user)
        {
            var restClient = new RestClient(new RestClientOptions(ApiDomain) { Authenticator = new HttpBasicAuthenticator(ApiUser, ApiPass) });

            var endpoint = String.Format("/users/create_or_update.json");

            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");

            var logTitle = $"Zendesk -- {endpoint} -- {restRequest.Method.ToString()}";
            // Like the organization upsert, nulls such as id and locale_id are written out rather
            // than omitted.
            var content = RalsaZo.Utils.JsonHelper.Serialize(new UserSingle { user = user }, serializeDefaultValues: true, minifyOutput: true);
            restRequest.AddJsonBody(content, "application/json");
            logger.WriteEvent($"{logTitle} -- Request", ("Content: " + content));

            var response = restClient.Execute<UserSingle>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteMessage($"{logTitle} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}; Exception: {response.ErrorException}", MethodInfo.GetCurrentMethod());
                throw new Exception(response.Content);
            }
            else
            {
                logger.WriteEvent($"{logTitle} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod());
            }

            // Unwraps the single-user envelope; the caller dereferences its id without a null
            // check.
            return response.Data.user;
        }
    }
}
