/*
 * Lists point-of-sale operation types by creating a PosOperationTypeDataAccess from the stored
 * install attributes and logger on each call and returning its list unchanged.
 */
using System.Collections.Generic;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Common;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Pos
{
   public class PosOperationTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosOperationTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<PosOperationType> List() => new PosOperationTypeDataAccess(installAttributes, logger).List();
    }
}
