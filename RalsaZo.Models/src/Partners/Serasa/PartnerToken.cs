/*
 * Partner access token with its type, an expiry kept as a string and a list of scopes.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Serasa
{
    public class PartnerToken
    {
        public string AccessToken { get; set; }
        public string TokenType { get; set; }
        public string ExpiresIn { get; set; }
        public List<string> Scope { get; set; }
        
    }
}
