/*
 * Maps a token-info JSON reply onto properties through Newtonsoft JsonProperty names such as sub,
 * expires_in and email_verified. Every value stays a string, so callers must parse the expiry
 * seconds and the verified flag themselves.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Google
{
    public class GoogleAccessTokenInfo
    {
        [JsonProperty(PropertyName = "sub")]
        public string UserID { get; set; }
        [JsonProperty(PropertyName = "scope")]
        public string Scope { get; set; }
        [JsonProperty(PropertyName = "expires_in")]
        public string ExpireIn { get; set; }
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "email_verified")]
        public string IsEmailVerified { get; set; }
        [JsonProperty(PropertyName = "access_type")]
        public string AccessType { get; set; }
    }
}
