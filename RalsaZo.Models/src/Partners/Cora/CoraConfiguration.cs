/*
 * Holds an integration's activation flag, authorization values, base URLs, relative request paths
 * and two token slots, CoraAccessToken and CoraClientAccessToken. Four checks report expiry.
 * TokenExpired and RefreshTokenExpired read the first slot, and TokenClientExpired and
 * RefreshTokenClientExpired read the second. Each treats a missing slot or an empty token as
 * expired before deferring to the token's own flag.
 */
namespace RalsaZo.Models.Partners.Cora
{
    public class CoraConfiguration
    {
        public CoraConfiguration()
        {
            // Only CoraAccessToken is pre-created. CoraClientAccessToken stays null, so both
            // client checks report expired until something assigns it. The base URLs are not set
            // here either.
            this.CoraAccessToken = new CoraAccessToken();
            this.RequestBilletUrl = "invoices";
            this.RequestExtracttUrl = "bank-statement/statement";
            this.RequestAuthenticationttUrl = "oauth/token";
            this.RequestSaveConfig = "oauth/authorize";
        }

        public bool IsActive { get; set; }
        public string AuthorizationToken { get; set; }
        public string Code { get; set; }
        public string RedirectUri { get; set; }
        public string AuthorizationUrl { get; set; }

        public CoraAccessToken CoraAccessToken { get; set; }

        public CoraAccessToken CoraClientAccessToken { get; set; }
        public string CoraBaseUrl { get; set; }
        public string CoraBaseUrlHomolog { get; set; }
        public string RequestBilletUrl { get; set; }
        public string RequestExtracttUrl { get; set; }
        public string RequestAuthenticationttUrl { get; set; }
        public string RequestSaveConfig { get; set; }

        /// <summary>
        /// Checks the cheapest conditions first. A missing token object, or a null or empty
        /// access_token, gives true; only a present access_token reaches IsTokenExpired.
        /// </summary>
        public bool TokenExpired()
        {
            if (this.CoraAccessToken == null)
                return true;

            if (this.CoraAccessToken.access_token == null || this.CoraAccessToken.access_token == "")
                return true;

            return this.CoraAccessToken.IsTokenExpired;
        }

        public bool TokenClientExpired()
        {
            if (this.CoraClientAccessToken == null)
                return true;

            if (this.CoraClientAccessToken.access_token == null || this.CoraClientAccessToken.access_token == "")
                return true;

            return this.CoraClientAccessToken.IsTokenExpired;
        }

        /// <summary>
        /// Also returns true whenever access_token is missing, even if refresh_token is set. A slot
        /// holding only a refresh token therefore counts as refresh-expired.
        /// </summary>
        public bool RefreshTokenExpired()
        {
            if (this.CoraAccessToken == null)
                return true;

            if (this.CoraAccessToken.access_token == null || this.CoraAccessToken.access_token == "")
                return true;

            if (this.CoraAccessToken.refresh_token == null || this.CoraAccessToken.refresh_token == "")
                return true;

            return this.CoraAccessToken.IsRefreshTokenExpired;
        }

        public bool RefreshTokenClientExpired()
        {
            if (this.CoraClientAccessToken == null)
                return true;

            if (this.CoraClientAccessToken.access_token == null || this.CoraClientAccessToken.access_token == "")
                return true;

            if (this.CoraClientAccessToken.refresh_token == null || this.CoraClientAccessToken.refresh_token == "")
                return true;

            return this.CoraClientAccessToken.IsRefreshTokenExpired;
        }

    }
}
