/*
 * Holds API settings: URL, access key, secret key and an e-mail recipient. The only constructor
 * takes all four and sets them together. BrinksPartnerConfig carries just the e-mail recipient.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brinks
{
    [IgnoreAngularGenerator]
    public class BrinksAPIConfig
    {
        public string ApiUrl { get; set; }
        public string ApiAccessKey { get; set; }
        public string SecretKey { get; set; }
        public string EmailTo { get; set; }

        public BrinksAPIConfig(string apiUrl, string apiAccessKey, string secretKey, string emailTo)
        {
            ApiUrl = apiUrl;
            ApiAccessKey = apiAccessKey;
            SecretKey = secretKey;
            EmailTo = emailTo;
        }
    }

    [IgnoreAngularGenerator]
    public class BrinksPartnerConfig
    {
        public string EmailTo { get; set; }
    }
}
