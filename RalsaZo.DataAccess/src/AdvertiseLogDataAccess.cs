/*
 * Writes one advertising log entry to the database through the AdvertiseLogSave procedure, tagged
 * with the current install's ClientId.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Advertising;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess
{
    public class AdvertiseLogDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public AdvertiseLogDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Sends the seven log fields plus installID as named parameters to AdvertiseLogSave with a
        /// 180-second timeout. The installID comes from the install attributes, not from the log,
        /// and nothing is read back.
        /// </summary>
        public void Save(AdvertiseLog advertiseLog)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Url", advertiseLog.Url);
            parameters.Add("Campaign", advertiseLog.Campaign);
            parameters.Add("Creative", advertiseLog.Creative);
            parameters.Add("Page", advertiseLog.Page);
            parameters.Add("Ip", advertiseLog.Ip);
            parameters.Add("Browser", advertiseLog.Browser);
            parameters.Add("Zipcode", advertiseLog.Zipcode);

            Database.Execute("AdvertiseLogSave", parameters, logger, commandTimeout: 180);
        }
    }
}
