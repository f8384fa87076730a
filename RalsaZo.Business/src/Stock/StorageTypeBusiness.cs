/*
 * Storage type records for the current install: read one, list, page, save and delete. Each
 * operation goes through a new StorageTypeDataAccess built from the constructor's install
 * attributes and logger.
 */
using RalsaZo.DataAccess.Stock;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using System.Collections.Generic;

namespace RalsaZo.Business.Stock
{
    public class StorageTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StorageTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public StorageType Get(int storageTypeID)
        {
            return new StorageTypeDataAccess(installAttributes, logger).Get(storageTypeID);
        }

        /// <summary>
        /// The optional storageTypeID is passed to the data layer as is, including null.
        /// </summary>
        public List<StorageType> List(int? storageTypeID)
        {
            return new StorageTypeDataAccess(installAttributes, logger).List(storageTypeID);            
        }

        public PagedList<StorageType> GetPagedList(int page = 1, int pageSize = 20, string searchString = null)
        {
            return new StorageTypeDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchString);
        }

        public StorageType Save(StorageType storageType)
        {
            // StorageTypeID 0 means insert and anything else means update. The same instance comes
            // back, so a new ID shows on it only if Insert sets it.
            if (storageType.StorageTypeID == 0) //insert
            {
                new StorageTypeDataAccess(installAttributes, logger).Insert(storageType);
            }
            else //update
            {
                new StorageTypeDataAccess(installAttributes, logger).Update(storageType);
            }

            return storageType;
        }

        public void Delete(int storageTypeID)
        {
            new StorageTypeDataAccess(installAttributes, logger).Delete(storageTypeID);
        }
    }
}
