/*
 * Outcome of a Google sign-in: the subject and email from Google, a list of DomainInfoAll items,
 * whether the account is linked and whether the email is trusted.
 */
using System.Collections.Generic;
using RalsaZo.Models.Security;

namespace RalsaZo.Models.Register
{
    public class SignInGoogleRequestResult
    {
        public string? GoogleSub { get; set; }
        public string? GoogleEmail { get; set; }
        
        public List<DomainInfoAll> Items { get; set; }
        public bool Linked { get; set; }
        public bool EmailTrusted { get; set; }
    }
}
