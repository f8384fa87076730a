/*
 * Asks Beblue for an SMS token for a tax id; the reply keeps only the System.Net HTTP status code.
 */
using System.Net;

namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueSendSMSTokenRequest
    {
        public BeblueSendSMSToken SendSMSToken { get; set;}
    }

    public class BeblueSendSMSToken
    {
        public string TaxId { get; set; }
    }


    public class BeblueSendSMSTokenReceive
    {
        public HttpStatusCode StatusCode { get; set; }
    }
}
