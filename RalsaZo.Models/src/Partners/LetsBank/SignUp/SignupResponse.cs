/*
 * Reports the invite copartner code and the cpf, plus a list of invalid field strings.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.LetsBank.SignUp
{
    public class SignupResponse
    {
        public string inviteCopartnerCode { get; set; }
        public string cpf { get; set; }
        public List<string> invalidFields { get; set; }
    }
}
