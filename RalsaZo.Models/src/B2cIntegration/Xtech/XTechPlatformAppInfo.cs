/*
 * Holds an app's id, status, domain and subdomain, all as strings, under the lowercase names
 * given.
 */
namespace RalsaZo.Models.B2cIntegration.Xtech
{
    public class XtechPlatformAppInfo
    {
        public string id { get; set; }
        public string status { get; set; }
        public string domain { get; set; }
        public string subdomain { get; set; }
    }
}
