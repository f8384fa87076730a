/*
 * Wraps the BarTabChangeReason stored procedures for reading, inserting, updating, deleting and
 * listing dependencies, with one procedure call per method. Every call first adds the install's
 * ClientId as InstallID, so all rows read or written are scoped to the install given to the
 * constructor. Insert writes the generated key back onto the object passed in, so the caller can
 * use that same instance for a later Update or Delete.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Configuration
{
    public class BarTabChangeReasonDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that every method sends as InstallID.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BarTabChangeReasonDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The caller passes only the reason's ID, and the install scope is added here; the single
        /// row comes back through the QuerySingleOrDefault helper.
        /// </summary>
        public BarTabChangeReason Get(int BarTabChangeReasonID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("BarTabChangeReasonID", BarTabChangeReasonID);

            return Database.QuerySingleOrDefault<BarTabChangeReason>("BarTabChangeReasonGet", parameters, logger);
        }

        public List<BarTabChangeReason> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            return Database.Query<BarTabChangeReason>("BarTabChangeReasonList", parameters, logger);
        }

        /// <summary>
        /// Sends every editable field except the ID. It then sets BarTabChangeReasonID on the given
        /// object to the scalar that the insert procedure returns. The model property
        /// BarTabChangeReasonName is sent under the parameter name Name.
        /// </summary>
        public void Insert(BarTabChangeReason BarTabChangeReason)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            parameters.Add("BarTabChangeReasonTypeID", BarTabChangeReason.BarTabChangeReasonTypeID);
            parameters.Add("Name", BarTabChangeReason.BarTabChangeReasonName);
            parameters.Add("IsActive", BarTabChangeReason.IsActive);
            parameters.Add("IsOpenText", BarTabChangeReason.IsOpenText);
            parameters.Add("IsPredefined", BarTabChangeReason.IsPredefined);
            BarTabChangeReason.BarTabChangeReasonID = Database.ExecuteScalar("BarTabChangeReasonInsert", parameters, logger);
        }

        /// <summary>
        /// Sends the same fields as Insert plus the ID. Like Delete, it passes 180 as an extra
        /// argument to Execute, which Get and List do not pass.
        /// </summary>
        public void Update(BarTabChangeReason BarTabChangeReason)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("BarTabChangeReasonID", BarTabChangeReason.BarTabChangeReasonID);
            parameters.Add("BarTabChangeReasonTypeID", BarTabChangeReason.BarTabChangeReasonTypeID);
            parameters.Add("Name", BarTabChangeReason.BarTabChangeReasonName);
            parameters.Add("IsActive", BarTabChangeReason.IsActive);
            parameters.Add("IsOpenText", BarTabChangeReason.IsOpenText);
            parameters.Add("IsPredefined", BarTabChangeReason.IsPredefined);

            Database.Execute("BarTabChangeReasonUpdate", parameters, logger, 180);
        }

        public void Delete(int BarTabChangeReasonID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("BarTabChangeReasonID", BarTabChangeReasonID);

            Database.Execute("BarTabChangeReasonDelete", parameters, logger, 180);
        }

        /// <summary>
        /// Returns the records that refer to the given reason as RecordDependencyItem rows, so a
        /// caller can inspect them before calling Delete.
        /// </summary>
        public List<RecordDependencyItem> ListDependencies(int BarTabChangeReasonID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("BarTabChangeReasonID", BarTabChangeReasonID);

            return Database.Query<RecordDependencyItem>("BarTabChangeReasonListDependencies", parameters, logger);
        }
    }
}
