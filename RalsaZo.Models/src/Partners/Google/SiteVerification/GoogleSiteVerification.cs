/*
 * Verification configuration holding a list of tokens, each pairing a URL, a verification method
 * and a token string; the constructor starts Tokens as an empty list instead of null.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Google.SiteVerification
{

    public class GoogleSiteVerificationConfiguration
    {
        public GoogleSiteVerificationConfiguration()
        {
            this.Tokens = new List<GoogleSiteVerificationToken>();
        }
        public List<GoogleSiteVerificationToken> Tokens { get; set; }
    }

    public class GoogleSiteVerificationToken
    {
        public string URL { get; set; }
        public RalsaZo.Models.Partners.Google.SiteVerification.VerificationMethods Method { get; set; }
        public string Token { get; set; } 
    }
}
