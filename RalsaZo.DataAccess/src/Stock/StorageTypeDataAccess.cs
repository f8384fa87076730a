/*
 * Creates, reads, updates and deletes storage types for the installation in
 * InstallAttributes.ClientId, with one stored procedure for each operation. Insert writes the
 * value returned by the insert procedure back into StorageTypeID. The same object can then be
 * passed to Update, and that ID can be given to Get or Delete.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Stock
{
    public class StorageTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public StorageTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public StorageType Get(int storageTypeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("storageTypeID", storageTypeID);

            return Database.QuerySingleOrDefault<StorageType>("StorageTypeGet", parameters, this.logger);
        }

        /// <summary>
        /// Without a storageTypeID the call carries only installID. With one, StorageTypeID is
        /// added as a filter.
        /// </summary>
        public List<StorageType> List(int? storageTypeID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            if (storageTypeID.HasValue)
            {
                parameters.Add("StorageTypeID", storageTypeID);
            }

            return Database.Query<StorageType>("StorageTypeList", parameters, this.logger);
        }

        /// <summary>
        /// A null or empty searchString is left out rather than sent.
        /// </summary>
        public PagedList<StorageType> GetPagedList(int page = 1, int pageSize = 20, string searchString = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!String.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }

            return Database.ExecutePagedList<StorageType>("StorageTypePagedList", page, pageSize, parameters, this.logger);
        }

        public void Insert(StorageType storageType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("name", storageType.Name);

            // The caller's object is changed in place: its StorageTypeID takes the scalar result
            // of the insert procedure, and the method returns nothing.
            storageType.StorageTypeID = Database.ExecuteScalar("StorageTypeInsert", parameters, this.logger);
        }

        public void Update(StorageType storageType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            // Update sends the ID along with the name, so StorageTypeID must already be set, for
            // example by an earlier Insert.
            parameters.Add("storageTypeID", storageType.StorageTypeID);
            parameters.Add("name", storageType.Name);

            Database.Execute("StorageTypeUpdate", parameters, this.logger);
        }

        /// <summary>
        /// Only installID and storageTypeID are sent, so the record is picked out by its ID alone.
        /// </summary>
        public void Delete(int storageTypeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("storageTypeID", storageTypeID);

            Database.Execute("StorageTypeDelete", parameters, this.logger);

        }

    }
}
