/*
 * Turns an advertising URL plus visitor details into an AdvertiseLog stamped with local time and
 * hands it to AdvertiseLogDataAccess for storage.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Advertising;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Advertising
{
    public class AdvertiseLogBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public AdvertiseLogBusiness(InstallAttributes installAttributes,
                                            ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        
        public void Save(string url, string page, string zipcode, string browser, string ip)
        {
            // Campaign and creative are the third- and second-to-last slash-separated parts, so a
            // trailing slash matters: ".../summer/banner1/" gives summer and banner1, but without
            // the trailing slash creative becomes summer; fewer than three parts throws.
            string[] parameters = url.Split('/');

            string campaign = parameters[parameters.Length - 3];
            string creative = parameters[parameters.Length - 2];

            AdvertiseLog log = new AdvertiseLog
            {
                Date = System.DateTime.Now,
                Url = url,
                Campaign = campaign,
                Creative = creative,
                Page = page,
                Zipcode = zipcode,
                Browser = browser,
                Ip = ip
            };

            new AdvertiseLogDataAccess(installAttributes, logger).Save(log);
        }
    }
}
