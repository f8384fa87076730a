/*
 * Builds the HTTP client for the authorization web API and converts session token objects to and
 * from a Base64 string. Connection settings come from the logger's AppSettings when it carries
 * any, otherwise from the global Configuration. GetAuthTokenFromTokenInfo serializes and then
 * Base64-encodes, and CreateTokenInfoFromAuthToken reverses those steps in the opposite order.
 */
using System.Net;
using RalsaZo.Authorization.WebApi.WebApiClient;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using System;
using RalsaZo.Common;

namespace RalsaZo.Utils
{
    public static class WebApiClient
    {
        #region Authorization

        public static Client GetAuthorizationWebApiClient(bool profilerEnabled = false, ILogger logger = null)
        {
            // Both lookups use the same test, so the URL and the token come from the same source.
            // A null logger, null AppSettings or an empty dictionary all select Configuration.
            var url = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Configuration.GetUri("ApiAuthorizationUrl", null, true, System.UriKind.Absolute)
                : Configuration.GetUriFromDictionary(logger.AppSettings, "ApiAuthorizationUrl", null, true, System.UriKind.Absolute);

            var serviceAuthToken = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Configuration.GetString("ServiceAuthToken", null, true)
                : Configuration.GetStringFromDictionary(logger.AppSettings, "ServiceAuthToken", null, true);

            var client = new Client(url);
            // The service token is sent as the whole Authorization header value, with no scheme
            // prefix added here.
            client.Headers.Add("Authorization", serviceAuthToken);
            if (profilerEnabled)
                client.Headers.Add("profiler-enabled", "true");

            // Both handlers are attached to every client this method builds, so its request
            // completions and failures are reported to them.
            client.RequestExecuted += WebApiClient_RequestExecuted;
            client.RequestFaulted += WebApiClient_RequestFaulted;

            return client;
        }

        private static void WebApiClient_RequestExecuted(Uri baseUri, string resource, object request, object response, HttpStatusCode statusCode, long elapsedMilliseconds)
        {
        }

        private static void WebApiClient_RequestFaulted(Uri baseUri, string resource, object request, Exception exception, long elapsedMilliseconds)
        {
        }

        /// <summary>
        /// A null or empty token raises ArgumentException. Any failure while decoding or
        /// deserializing is rethrown as InvalidOperationException with the original as its inner
        /// exception, so malformed tokens surface as one error type.
        /// </summary>
        private static TokenInfo CreateTokenInfoFromAuthToken(string authToken)
        {
            if (string.IsNullOrEmpty(authToken))
                throw new ArgumentException("authToken");

            try
            {
                return UtilsCommon.Deserialize<TokenInfo>(UtilsCommon.FromBase64(authToken, true));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Token não está no formato esperado", ex);
            }
        }

        public static TokenInfo CreateTokenInfo(string authSessionID)
        {
            if (string.IsNullOrEmpty(authSessionID))
                throw new ArgumentException("authSessionID");

            // Only the session ID is set, and the other TokenInfo members keep their defaults.
            return new TokenInfo()
            {
                AuthSessionID = authSessionID
            };
        }

        public static string GetAuthTokenFromTokenInfo(TokenInfo tokenInfo)
        {
            return UtilsCommon.ToBase64(UtilsCommon.Serialize(tokenInfo, false, false, false));
        }

        #endregion
    }
}
