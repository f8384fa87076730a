/*
 * Links a company to the Serasa partner API and keeps the resulting install token in the company's
 * stored Serasa partner config. Every outbound call first fetches a partner token with Basic
 * client credentials, then sends its own request with that token as a Bearer header; any
 * non-successful HTTP response throws InvalidOperationException carrying the response body.
 * Register and Login both persist the returned InstallToken through PartnersBusiness.
 * GetInstallToken and GetCredentialToken read the config back only while the partner is enabled.
 * GetShopParameter and GetSearchParameter need a stored token, refresh it through Login, and copy
 * the refreshed fields into request parameter objects.
 */
using RalsaZo.DataAccess.Partners;
using System;
using System.Configuration;
using System.Net;
using System.Text;
using RalsaZo.Models.Partners.Serasa;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RestSharp;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using RalsaZo.Library;

namespace RalsaZo.Business.Partners
{
    public class SerasaBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersDataAccess partnersDataAccess;
        /// <summary>
        /// All reads and writes of the stored Serasa config in this class go through this instance.
        /// </summary>
        private readonly PartnersBusiness partnersBusiness;

        [ConfigurationProperty("useUnsafeHeaderParsing", DefaultValue = false)]
        public bool UseUnsafeHeaderParsing { get; set; } = false;

        /// <summary>
        /// Base address for every RestClient built here; each request path below is relative to it.
        /// </summary>
        private string apiDomain = "https://api.serasaexperian.com.br/";
        private string apiClientId = "YOUR_CLIENT_ID";
        private string apiClientSecret = "YOUR_CLIENT_SECRET";

        public SerasaBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            SetAllowUnsafeHeaderParsing20();

            this.partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }

        /// <summary>
        /// Builds a new client on each call and posts the client id and secret as HTTP Basic
        /// credentials; the AccessToken of the returned PartnerToken becomes the Bearer header in
        /// Register and Login, so each of those methods makes two HTTP requests.
        /// </summary>
        private PartnerToken GetPartnerToken()
        {
            RestClient client = new RestClient(new Uri(this.apiDomain));
            client.AddDefaultHeader("Content-Type", "application/json");
            // Example: id "a" and secret "b" give "a:b", UTF-8 bytes 61 3A 62, Base64 "YTpi", so
            // the header is "Basic YTpi".
            client.AddDefaultHeader("Authorization", string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", apiClientId, apiClientSecret)))));

            RestRequest request = new RestRequest("security/iam/v1/client-identities/login", Method.Post);
            RestResponse response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException(response.Content);
            }
            return JsonHelper.Deserialize<PartnerToken>(response.Content);
        }

        /// <summary>
        /// Mutates the caller's Register object before sending it, then saves the returned token as
        /// the Serasa config JSON that GetInstallToken later deserializes.
        /// </summary>
        public InstallToken Register(Register register)
        {
            PartnerToken partnerToken = GetPartnerToken();

            // Both document fields are overwritten in place with the result of
            // Text.GetNumericCharacters; Business.CompanyDocument and User.Document must be
            // non-null or this throws NullReferenceException.
            register.Business.CompanyDocument.NationalRegistrationId = Text.GetNumericCharacters(register.Business.CompanyDocument.NationalRegistrationId);
            register.User.Document.DocumentId = Text.GetNumericCharacters(register.User.Document.DocumentId);

            RestClient client = new RestClient(new Uri(this.apiDomain));
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", string.Format("Bearer {0}", partnerToken.AccessToken));

            RestRequest request = new RestRequest("digital/partner/v1/business-accounts/authentic-user", Method.Post);
            string registerJson = JsonHelper.Serialize(register, true, false, true);
            request.AddJsonBody(registerJson);
            RestResponse response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException(response.Content);
            }
            InstallToken result = JsonHelper.Deserialize<InstallToken>(response.Content);
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Serasa, JsonHelper.Serialize(result), null, true);

            return result;
        }

        /// <summary>
        /// Sends only the stored business and user ids, wrapped in an InstallLogin, to the same
        /// path Register uses. It saves the returned token the same way, so every call through
        /// GetShopParameter or GetSearchParameter also rewrites the stored config.
        /// </summary>
        public InstallToken Login(InstallToken installToken)
        {
            PartnerToken partnerToken = GetPartnerToken();

            RestClient client = new RestClient(new Uri(this.apiDomain));
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Authorization", string.Format("Bearer {0}", partnerToken.AccessToken));

            RestRequest request = new RestRequest("digital/partner/v1/business-accounts/authentic-user", Method.Post);
            InstallLogin installLogin = new InstallLogin();
            installLogin.Business = new SerasaBusinessID();
            installLogin.Business.Id = installToken.BusinessId;
            installLogin.User = new SerasaUserID();
            installLogin.User.Id = installToken.UserId;
            string loginJson = JsonHelper.Serialize(installLogin, true, false, true);
            request.AddJsonBody(loginJson);
            RestResponse response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                throw new InvalidOperationException(response.Content);
            }
            
            InstallToken result = JsonHelper.Deserialize<InstallToken>(response.Content);
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Serasa, JsonHelper.Serialize(result), null, true);

            return result;
        }

        /// <summary>
        /// Returns null while the partner is disabled; GetShopParameter and GetSearchParameter
        /// treat null as no linked account and throw.
        /// </summary>
        public InstallToken GetInstallToken()
        {
            if (partnersBusiness.CompanyPartnerEnabled(PartnersEnum.Serasa) == false)
            {
                return null;
            }
            return JsonHelper.Deserialize<InstallToken>(partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Serasa).ConfigJson);
        }

        /// <summary>
        /// Reads the CredentialJson field of the same config rather than ConfigJson, and returns
        /// null while the partner is disabled.
        /// </summary>
        public SerasaProduct GetCredentialToken()
        {
            if (partnersBusiness.CompanyPartnerEnabled(PartnersEnum.Serasa) == false)
            {
                return null;
            }
            return JsonHelper.Deserialize<SerasaProduct>(partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Serasa).CredentialJson);
        }

        /// <summary>
        /// Looks up a stored config by the JSON parameter named "UserId" with the given value; it
        /// does not check whether the partner is enabled.
        /// </summary>
        public Models.Partners.CompanyPartnerConfig GetInstallTokenByUserID(string userId)
        {
            return partnersBusiness.CompanyPartnerConfigByJsonParameterGet(PartnersEnum.Serasa, "UserId", userId);
        }

        /// <summary>
        /// Order matters: it checks for the stored token, reads the credential before Login
        /// rewrites the config, and only then refreshes the token. The returned fields come from
        /// the refreshed token, not the stored one.
        /// </summary>
        public ShopParameter GetShopParameter()
        {
            InstallToken installToken = GetInstallToken();
            if (installToken == null)
            {
                throw new InvalidOperationException("Conta Serasa não localizada. Vincule seus dados e tente novamente.");
            }

            SerasaProduct product = GetCredentialToken();

            installToken = Login(installToken);

            // When no credential is stored, productDetail is left unset; otherwise it gets a new
            // SerasaProduct holding copies of the five stored fields.
            if (product != null)
            {
                return new ShopParameter
                {
                    userId = installToken.UserId,
                    businessId = installToken.BusinessId,
                    accessToken = installToken.AccessToken,
                    clientIdTarget = installToken.TargetId,
                    productDetail = new SerasaProduct { ProductId = product.ProductId, PurchaseId = product.PurchaseId, Status = product.Status, Date = product.Date, Amount = product.Amount }
                };
            }
            return new ShopParameter
            {
                userId = installToken.UserId,
                businessId = installToken.BusinessId,
                accessToken = installToken.AccessToken,
                clientIdTarget = installToken.TargetId
            };
        }

        public SearchParameter GetSearchParameter(string document)
        {
            InstallToken installToken = GetInstallToken();
            if (installToken == null)
            {
                throw new InvalidOperationException("Conta Serasa não localizada. Vincule seus dados e tente novamente.");
            }

            installToken = Login(installToken);

            return new SearchParameter
            {
                userId = installToken.UserId,
                businessId = installToken.BusinessId,
                accessToken = installToken.AccessToken,
                clientIdTarget = installToken.TargetId                
            };
        }

        public void CancelInstallToken()
        {
            partnersBusiness.CompanyPartnerConfigDelete(PartnersEnum.Serasa);
        }

        public bool SetAllowUnsafeHeaderParsing20()
        {
            return false;
        }
    }
}
