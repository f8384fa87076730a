/*
 * Stock movement reason records: lookup, listing, paging, save and delete, each forwarded to a new
 * StockMovementReasonDataAccess. It also builds a summary of the records that depend on a given
 * reason.
 */
using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.Business.Stock
{
    public class StockMovementReasonBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StockMovementReasonBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public StockMovementReason Get(int reasonID)
        {
            return new StockMovementReasonDataAccess(installAttributes, logger).Get(reasonID);
        }

        public List<StockMovementReason> List()
        {
            return new StockMovementReasonDataAccess(installAttributes, logger).List();
        }

        public PagedList<StockMovementReason> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            return new StockMovementReasonDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm);
        }

        public StockMovementReason Save(StockMovementReason reason)
        {
            // ReasonID 0 means insert and anything else means update. The same instance is
            // returned either way, so a new ID appears on it only if Insert writes it back.
            if (reason.ReasonID == 0) //insert
            {
                new StockMovementReasonDataAccess(installAttributes, logger).Insert(reason);
            }
            else
            {
                new StockMovementReasonDataAccess(installAttributes, logger).Update(reason);
            }

            return reason;
        }

        public void Delete(int reasonID)
        {
            new StockMovementReasonDataAccess(installAttributes, logger).Delete(reasonID);
        }

        public RecordDependency GetRecordDependency(int reasonID)
        {
            var result = new RecordDependency();
            // The result always carries the dependency list. HasDependencies and Message are set
            // only when the list has at least one entry, so with none they keep their defaults.
            var dependencies = new StockMovementReasonDataAccess(installAttributes, logger).ListDependencies(reasonID);
            result.ListDependencies = dependencies;

            if (dependencies.Count > 0)
            {
                result.HasDependencies = true;
                // The message is built from the dependency list, with 20 passed along to
                // Database.GetRecordDependencyMessage.
                result.Message = Database.GetRecordDependencyMessage(dependencies, 20);
            }

            return result;
        }
    }
}
