/*
 * Writes one desktop log row through the DesktopLogInsert procedure. Insert shortens three
 * free-text fields before it builds the parameters. The install ID comes from the injected
 * InstallAttributes and not from the log. The logger is handed to the Database helper on every
 * call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.CyraRel;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.General
{
    public class DesktopLogDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DesktopLogDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        /// <summary>
        /// Each of Ip, OperationSystem and MachineName is cut to its first 100 characters. Null or
        /// empty values pass through unchanged. For example, a 130-character IP keeps characters 0
        /// to 99.
        /// </summary>
        public void Insert(DesktopLog log)
        {
            var ip = log.Ip;
            if (!string.IsNullOrEmpty(ip))
                if (ip.Length > 100)
                    ip = ip.Substring(0, 100);
            var os = log.OperationSystem;
            if (!string.IsNullOrEmpty(os))
                if (os.Length > 100)
                    os = os.Substring(0, 100);
            var machineName = log.MachineName;
            if (!string.IsNullOrEmpty(machineName))
                if (machineName.Length > 100)
                    machineName = machineName.Substring(0, 100);

            DynamicParameters parameters = new DynamicParameters();
            // The install comes from this instance's ClientId, so a caller cannot log against
            // another install.
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("desktopLogTypeID", log.DesktopLogTypeID);
            parameters.Add("version", log.Version);
            parameters.Add("lastExecutionVersion", log.LastExecutionVersion);
            parameters.Add("lastExecutionDate", log.LastExecutionDate);
            parameters.Add("ip", ip);
            parameters.Add("clientID", log.ClientID);
            parameters.Add("operationSystem", os);
            parameters.Add("machineName", machineName);
            parameters.Add("hasDotNet46", log.HasDotNet47);

            Database.Execute("DesktopLogInsert", parameters, this.logger, 180);
        }
    }
}
