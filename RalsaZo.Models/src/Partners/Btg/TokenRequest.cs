/*
 * Token request that holds code, grant_type and redirect_uri. The empty constructor leaves all
 * three null.
 */
namespace RalsaZo.Models.Partners.Btg
{
    public class TokenRequest
    {
        public string code { get; set; }
        public string grant_type { get; set; }
        public string redirect_uri { get; set; }

        public TokenRequest()
        {
        }

        public TokenRequest(string code, string grant_type, string redirect_uri)
        {
            // The parameters share the property names, so this. selects the property.
            this.code = code;
            this.grant_type = grant_type;
            this.redirect_uri = redirect_uri;
        }
    }
}
