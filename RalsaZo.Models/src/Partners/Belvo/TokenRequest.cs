/*
 * Credential payload with id, password, optional link_id and a scopes string. The three-argument
 * constructor fills all four and always sets the same comma-separated scope list.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public  class TokenRequest
    {
        public string id { 
            get; 
            set; }
        public string password { get; set; }
        public string link_id { get; set; }
        public string scopes { get; set; }

        public TokenRequest() {}

        public TokenRequest(string id, string password, string openFinanceLink = null)
        {
            this.id = id;
            this.password = password;
            // A null or empty link leaves link_id null, so an empty string is never stored.
            if (!string.IsNullOrEmpty(openFinanceLink))
                link_id = openFinanceLink;
            else
                link_id = null;
            this.scopes = "read_institutions,write_links,read_links";
        }
    }
}
