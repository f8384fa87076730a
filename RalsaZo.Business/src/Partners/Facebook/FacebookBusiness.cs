/*
 * Holds an installation's Facebook account and partner configuration, and passes catalog and
 * batch-handle work through to FacebookDataAccess. The account and config are loaded lazily from
 * partner storage and cached in fields, and the constructor fills both caches straight away.
 * FacebookHelper separately checks a Facebook signed request. It decodes the payload, optionally
 * matches the user ID, and compares an HMAC-SHA256 of the payload with the supplied signature.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Partners.Facebook;
using RalsaZo.Models.Partners;
using System.Collections.Generic;
using RalsaZo.Models.Common;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.Facebook
{
    using Configuration = RalsaZo.Library.Configuration;
    public class FacebookBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Cached account; SaveAccount replaces it. Once set, it is never reloaded, because
        /// GetAccount reads storage only while this is null.
        /// </summary>
        private FacebookAccount facebookAccount;
        private FacebookConfig facebookConfig;

        private readonly PartnersBusiness partnersBusiness;
        private readonly PartnersDataAccess partnersDataAccess;
        private readonly FacebookDataAccess facebookDataAccess;

        public FacebookBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            // These are built before GetConfig and GetAccount run below, since both of those read
            // through partnersBusiness.
            partnersDataAccess = new PartnersDataAccess(this.installAttributes, this.logger);
            partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);
            facebookDataAccess = new FacebookDataAccess(this.installAttributes, this.logger);

            facebookConfig = GetConfig();
            facebookAccount = GetAccount();
        }

        /// <summary>
        /// Persists the account as JSON in the company partner config and then updates the cache,
        /// so later GetAccount calls return this object without reading storage.
        /// </summary>
        public FacebookAccount SaveAccount(FacebookAccount facebookAccount)
        {
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Facebook, JsonHelper.Serialize(facebookAccount), null, true);
            this.facebookAccount = facebookAccount;
            return this.facebookAccount;
        }

        public FacebookAccount GetAccount()
        {
            if (facebookAccount == null)
            {
                var facebook = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Facebook);

                // With no stored config or blank JSON, an empty FacebookAccount is cached, so
                // callers get an object even before any account has been saved.
                if (facebook != null && !string.IsNullOrWhiteSpace(facebook.ConfigJson))
                {
                    facebookAccount = JsonHelper.Deserialize<FacebookAccount>(facebook.ConfigJson);
                }
                else
                {
                    facebookAccount = new FacebookAccount();
                }
            }
            return facebookAccount;
        }

        public FacebookConfig GetConfig()
        {
            if (facebookConfig == null)
            {
                // Reads the partner-wide config rather than the company one. When none exists, the
                // cache stays null, so the lookup is retried on the next call and callers may
                // receive null.
                var partnerConfig = partnersBusiness.PartnerConfigGet(PartnersEnum.Facebook);
                if (partnerConfig != null)
                {
                    facebookConfig = JsonHelper.Deserialize<FacebookConfig>(partnerConfig.ConfigJson);
                }
            }
            return facebookConfig;
        }

        public List<FacebookCategory> GetCategories()
        {
            return facebookDataAccess.List();
        }

        public List<Item> GetAvailableItemList()
        {
            return facebookDataAccess.AvailableItemList();
        }

        public void UpdateItem(Item item)
        {
            facebookDataAccess.UpdateItemData(item);
        }

        public FacebookBatchRequest GetBatchRequest(int? itemID = null)
        {
            return facebookDataAccess.GetBatchRequest(itemID);
        }

        public void SetBatchHandles(List<string> facebookBatchHandles)
        {
            facebookDataAccess.FacebookBatchHandleInsert(facebookBatchHandles);
        }

        public void SetHandlesStatus(string facebookBatchHandle, List<FacebookHandleError> facebookBatchHandleErrors)
        {
            facebookDataAccess.FacebookBatchHandleUpdate(facebookBatchHandle, facebookBatchHandleErrors);
        }

    }

    // https://developers.facebook.com/docs/authentication/signed_request/
    public static class FacebookHelper
    {
        /// <summary>
        /// Maps the JSON keys of the decoded payload; of these, only UserID is checked during
        /// validation.
        /// </summary>
        private class SignedRequestData
        {
            [Newtonsoft.Json.JsonProperty(PropertyName = "algorithm")]
            public string Algorithm { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
            public string Code { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = "issued_at")]
            public long IssuedAt { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = "user_id")]
            public string UserID { get; set; }
        }

        public static bool ValidateSignedRequest(string signedRequest)
        {
            // An empty or missing secret throws instead of returning false. No user ID is passed,
            // so the user check in the overload is skipped.
            string appSecret = Configuration.GetString("FacebookAppSecret", string.Empty);
            if (string.IsNullOrEmpty(appSecret))
            {
                throw new System.Exception("Chave de aplicação do Facebook inválida.");
            }
            return ValidateSignedRequest(signedRequest, appSecret, null);
        }

        public static bool ValidateSignedRequest(string signedRequest, string appSecret, string facebookUserID)
        {
            try
            {
                // The request is split at dots into a signature part and a JSON payload part, both
                // base64url. A missing part, bad base64 or bad JSON throws inside this try and
                // ends as false.
                var split = signedRequest.Split('.');

                string encodedSignature = FixBase64String(split[0]);
                string encodedData = FixBase64String(split[1]);

                var hash = System.Convert.FromBase64String(encodedSignature);
                var buff = System.Convert.FromBase64String(encodedData);
                string strData = System.Text.Encoding.UTF8.GetString(buff);

                var data = JsonHelper.Deserialize<SignedRequestData>(strData);
                if (data == null)
                {
                    return false;
                }
                // When a user ID is given, the payload's user_id must equal it ignoring case; a
                // mismatch returns false before any signature is computed.
                if (!string.IsNullOrEmpty(facebookUserID) && !string.Equals(data.UserID, facebookUserID, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }

                // The HMAC is keyed with the UTF-8 app secret and computed over the payload
                // exactly as received, still base64url-encoded. The result is then compared with
                // the decoded signature bytes.
                var hmacSHA256 = new System.Security.Cryptography.HMACSHA256(System.Text.Encoding.UTF8.GetBytes(appSecret));
                var requestSignature = System.Text.Encoding.UTF8.GetBytes(split[1]);

                return hmacSHA256.ComputeHash(requestSignature).SequenceEqual(hash);
            }
            catch (System.Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Turns base64url into standard base64: it pads with '=' to a multiple of four and maps
        /// '-' to '+' and '_' to '/'. For example, "ab-_c" (five chars) becomes "ab+/c===".
        /// </summary>
        private static string FixBase64String(string str)
        {
            var base64 = str;

            while (base64.Length % 4 != 0)
                base64 = base64.PadRight(base64.Length + 1, '=');
            base64 = base64.Replace("-", "+").Replace("_", "/");

            return base64;
        }
    }
}
