/*
 * Lists POS operation types by calling the PosOperationTypeList procedure with no parameters. The
 * install attributes are stored but never sent, so the result does not depend on the install.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Pos
{
    public class PosOperationTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosOperationTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<PosOperationType> List()
        {
            // With null parameters, nothing is bound to the procedure call.
            return Database.Query<PosOperationType>("PosOperationTypeList", null, logger);
        }
    }
}
