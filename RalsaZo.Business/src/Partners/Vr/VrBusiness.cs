/*
 * Sends lead data for the installed company to a partner API using an OAuth access token. SendData
 * reads the client ID from configuration, gets a token through OAuth, loads the full company and
 * the user with ID 1, and passes them with the install domain to VrApiClient.Leads. OAuth always
 * asks the API for a code first. GetAccessToken then returns the cached token if there is one, and
 * only otherwise exchanges the code and caches the result.
 */
using System;
using RalsaZo.Business.Person;
using RalsaZo.Business.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.Vr
{
    public class VrBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Cache key under which the access token is stored and looked up.
        /// </summary>
        private readonly string CACHE_VR_ACCESS_TOKEN = "VrAcessToken";
        
        public VrBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void SendData()
        {
            string clientID = RalsaZo.Library.Configuration.GetString("Vr:ClientID");
            // The value returned here is the access token from GetAccessToken, not the raw code
            // from the API.
            string code = this.OAuth(clientID);
            Models.Person.Company company = new CompanyBusiness(installAttributes, logger).GetFull();
            Models.Person.User user = new UserBusiness(installAttributes, logger).Get(1);
            VrApiClient vrApiClient = new VrApiClient(logger);
            vrApiClient.Leads(clientID, code, company, user, installAttributes.Domain);
        }

        private string OAuth(string clientID)
        {
            VrApiClient vrApiClient = new VrApiClient(logger);
            string code = vrApiClient.OAuth(clientID);
            return this.GetAccessToken(clientID, code);
        }

        private string GetAccessToken(string clientID, string code)
        {
            string accessToken = RedisHelper.GetCache<string>(logger, this.CACHE_VR_ACCESS_TOKEN);
            if (!string.IsNullOrEmpty(accessToken))
            {
                return accessToken;
            }
            
            VrApiClient vrApiClient = new VrApiClient(logger);
            var result = vrApiClient.AccessToken(clientID, code);
            // The entry expires after expires_in read as milliseconds, so later calls reuse the
            // token until then.
            RedisHelper.SetCache<string>(logger, this.CACHE_VR_ACCESS_TOKEN, result.access_token,
                TimeSpan.FromMilliseconds(result.expires_in));
            return result.access_token;
        }
        
    }
}
