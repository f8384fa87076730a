/*
 * Handles deliverymen the same way: lookup, listing, paged search, save, delete and dependency
 * checks are each forwarded to a new DeliverymanDataAccess that shares the stored install settings
 * and logger. Only Save and GetRecordDependency decide anything themselves.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;

namespace RalsaZo.Business.Pos
{
    public class DeliverymanBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DeliverymanBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Deliveryman Get(int deliverymanID)
        {
            return new DeliverymanDataAccess(installAttributes, logger).Get(deliverymanID);
        }

        public List<Deliveryman> List()
        {
            return new DeliverymanDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// With no arguments, this returns the first page of 20 deliverymen with no search term.
        /// The data layer applies the paging and the filter.
        /// </summary>
        public PagedList<Deliveryman> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            var dal = new DeliverymanDataAccess(installAttributes, logger);

            return dal.GetPagedList(page, pageSize, searchTerm);
        }

        public Deliveryman Save(Deliveryman deliveryman)
        {
            // A zero DeliverymanID means the deliveryman is new and gets inserted; any non-zero ID
            // is treated as an existing row and updated. The caller receives the same instance it
            // passed in.
            if (deliveryman.DeliverymanID == 0)
            {
                new DeliverymanDataAccess(installAttributes, logger).Insert(deliveryman);
            }
            else
            {
                new DeliverymanDataAccess(installAttributes, logger).Update(deliveryman);
            }

            return deliveryman;
        }

        public void Delete(int deliverymanID)
        {
            new DeliverymanDataAccess(installAttributes, logger).Delete(deliverymanID);
        }

        public RecordDependency GetRecordDependency(int deliverymanID)
        {
            var result = new RecordDependency();
            var dependencies = new DeliverymanDataAccess(installAttributes, logger).ListDependencies(deliverymanID);

            result.ListDependencies = dependencies;

            // HasDependencies and the message are set only when at least one dependent record
            // exists. The message is built from that list, with 20 passed to the helper as its
            // second argument.
            if (dependencies.Count > 0)
            {
                result.HasDependencies = true;
                result.Message = Database.GetRecordDependencyMessage(dependencies, 20);
            }

            return result;
        }
    }
}
