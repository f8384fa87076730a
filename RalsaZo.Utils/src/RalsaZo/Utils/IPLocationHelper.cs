using System;
using System.Net;
using System.Text;
using RalsaZo.Library;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Where an IP address is, from the IP location service named by the IP_LOCATION_URL setting
    /// (a URL with {0} for the address, answering Country, City and Region in JSON).
    /// </summary>
    public static class IPLocationHelper
    {
        /// <summary>
        /// Null when the setting is missing, the address is empty or the service does not answer.
        /// </summary>
        public static IpProperties GetCountryByIP(string ip)
        {
            string url = Configuration.GetString("IP_LOCATION_URL");
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(ip))
                return null;

            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return JsonHelper.Deserialize<IpProperties>(client.DownloadString(string.Format(url, Uri.EscapeDataString(ip))));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class IpProperties
    {
        public string Country { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
    }
}
