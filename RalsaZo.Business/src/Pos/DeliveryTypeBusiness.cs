/*
 * Reads, searches by page, saves and deletes delivery types, and checks their dependencies. Each
 * call goes to a new DeliveryTypeDataAccess built from the stored install settings and logger. The
 * class adds its own logic in only two places: Save, which chooses between insert and update, and
 * GetRecordDependency, which turns the list of dependent records into a summary.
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
    public class DeliveryTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DeliveryTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public DeliveryType Get(int deliveryTypeID)
        {
            return new DeliveryTypeDataAccess(installAttributes, logger).Get(deliveryTypeID);
        }

        public List<DeliveryType> List()
        {
            return new DeliveryTypeDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// The defaults give the first page of 20 rows with no search filter. All arguments are
        /// passed through unchanged.
        /// </summary>
        public PagedList<DeliveryType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            var dal = new DeliveryTypeDataAccess(installAttributes, logger);

            return dal.GetPagedList(page, pageSize, searchTerm);
        }

        public DeliveryType Save(DeliveryType deliveryType)
        {
            // An ID of zero marks a record that has not been stored yet, so it is inserted; any
            // other ID updates the existing row. The same object is returned, so any change the
            // data layer makes to it is visible to the caller.
            if (deliveryType.DeliveryTypeID == 0)
            {
                new DeliveryTypeDataAccess(installAttributes, logger).Insert(deliveryType);
            }
            else
            {
                new DeliveryTypeDataAccess(installAttributes, logger).Update(deliveryType);
            }

            return deliveryType;
        }

        public void Delete(int deliveryTypeID)
        {
            new DeliveryTypeDataAccess(installAttributes, logger).Delete(deliveryTypeID);
        }

        public RecordDependency GetRecordDependency(int deliveryTypeID)
        {
            var result = new RecordDependency();
            var dependencies = new DeliveryTypeDataAccess(installAttributes, logger).ListDependencies(deliveryTypeID);

            result.ListDependencies = dependencies;

            // With no dependencies, HasDependencies and Message stay as the new RecordDependency
            // set them. The dependency list is still attached in either case.
            if (dependencies.Count > 0)
            {
                result.HasDependencies = true;
                result.Message = Database.GetRecordDependencyMessage(dependencies, 20);
            }

            return result;
        }
    }
}
