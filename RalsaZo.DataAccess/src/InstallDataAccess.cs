/*
 * Looks up an install's numeric ID by domain, by token plus source ID, or by external code plus
 * source ID, and writes message-log rows. Each method packs its arguments into Dapper
 * DynamicParameters and hands them, with a named command and the injected logger, to the static
 * Database helper. The methods share no state beyond the constructor's objects, so they can be
 * called in any order. The lookups reject a null or empty key with ArgumentException before any
 * database call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;

namespace RalsaZo.DataAccess
{
    public class InstallDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public InstallDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Whatever int? the helper returns for "InstallIDGetByDomain" is passed straight back to
        /// the caller.
        /// </summary>
        public int? GetInstallIDByDomain(string domain, bool forceClearCache = false)
        {
            if (string.IsNullOrEmpty(domain)) throw new ArgumentException(nameof(domain));

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("domain", domain);

            return Database.ExecuteScalar("InstallIDGetByDomain", dynamicParameters, logger);
        }

        /// <summary>
        /// The token is not looked up on its own; sourceID is sent with it, so the same token under
        /// a different source ID is a separate lookup.
        /// </summary>
        public int? GetInstallIDByToken(string token, int sourceID, bool forceClearCache = false)
        {
            if (string.IsNullOrEmpty(token)) throw new ArgumentException(nameof(token));

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("token", token);
            dynamicParameters.Add("sourceID", sourceID);

            return Database.ExecuteScalar("InstallIDGetByToken", dynamicParameters, logger);
        }

        /// <summary>
        /// This follows the same pattern as the token lookup: the external code is empty-checked
        /// first and then paired with sourceID.
        /// </summary>
        public int? GetInstallIDByExternalCode(string externalCode, int sourceID, bool forceClearCache = false)
        {
            if (string.IsNullOrEmpty(externalCode)) throw new ArgumentException(nameof(externalCode));

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("externalCode", externalCode);
            dynamicParameters.Add("sourceID", sourceID);

            return Database.ExecuteScalar("InstallIDGetByExternalCode", dynamicParameters, logger);
        }


        /// <summary>
        /// None of these arguments is validated. Null strings and null created or elapsedTime
        /// values are added to the parameters as given.
        /// </summary>
        public void MessageLogInsert(int applicationID, DateTime? created, int installID, int messageLogTypeID, string url, string ip,
                                     string browser, string method, string message, string details, string id, long? elapsedTime)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("ApplicationID", applicationID);
            dynamicParameters.Add("Created", created);
            dynamicParameters.Add("InstallID", installID);
            dynamicParameters.Add("MessageLogTypeID", messageLogTypeID);
            dynamicParameters.Add("Url", url);
            dynamicParameters.Add("IP", ip);
            dynamicParameters.Add("Browser", browser);
            dynamicParameters.Add("Method", method);
            dynamicParameters.Add("Message", message);
            dynamicParameters.Add("Details", details);
            dynamicParameters.Add("ID", id);
            dynamicParameters.Add("ElapsedTime", elapsedTime);

            // The insert runs through Execute, passing 180 as a trailing argument, and returns
            // nothing. A caller only learns of trouble if an exception propagates.
            Database.Execute("MessageLogInsert", dynamicParameters, logger, 180);
        }
    }
}
