/*
 * Covers lookup, listing, paged search, insert, update, delete and dependency listing for delivery
 * types. Each method builds a DynamicParameters set and hands it to a named command on the shared
 * Database helper. Every call starts with installID taken from installAttributes.ClientId, so
 * reads and writes stay within the configured install. Insert and Update work from the passed
 * DeliveryType object, while the other methods take plain IDs.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Pos
{
    public class DeliveryTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DeliveryTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public DeliveryType Get(int deliveryTypeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliveryTypeID", deliveryTypeID);
            return Database.QuerySingleOrDefault<DeliveryType>("DeliveryTypeGet", parameters, logger);
        }

        public List<DeliveryType> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            return Database.Query<DeliveryType>("DeliveryTypeList", parameters, logger);
        }
        /// <summary>
        /// With the defaults, GetPagedList() asks for page 1 of 20 rows and applies no name filter.
        /// page and pageSize go into the parameter set and are also passed as direct arguments to
        /// ExecutePagedList.
        /// </summary>
        public PagedList<DeliveryType> GetPagedList(int page = 1, int pageSize = 20, string name = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // Null and empty names both leave the name parameter out entirely, so an empty string
            // is never sent as a filter.
            if (!string.IsNullOrEmpty(name))
            {
                parameters.Add("name", name);
            }

            return Database.ExecutePagedList<DeliveryType>("DeliveryTypePagedList", page, pageSize, parameters, logger);
        }

        public void Insert(DeliveryType deliveryType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", deliveryType.Name);

            // The scalar returned by the insert is written into deliveryType.DeliveryTypeID, so
            // the caller's object carries the new ID afterwards. Only Name is sent; IsActive is
            // not.
            deliveryType.DeliveryTypeID = Database.ExecuteScalar("DeliveryTypeInsert", parameters, logger);
        }
        public void Update(DeliveryType deliveryType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliveryTypeID", deliveryType.DeliveryTypeID);
            parameters.Add("name", deliveryType.Name);
            // IsActive is sent only on update, so this is the one method here that passes the
            // active flag.
            parameters.Add("IsActive", deliveryType.IsActive);

            Database.Execute("DeliveryTypeUpdate", parameters, logger, 180);
        }
        public void Delete(int deliveryTypeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliveryTypeID", deliveryTypeID);

            Database.Execute("DeliveryTypeDelete", parameters, logger, 180);
        }

        public List<RecordDependencyItem> ListDependencies(int deliveryTypeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliveryTypeID", deliveryTypeID);
            return Database.Query<RecordDependencyItem>("DeliveryTypeListDependencies", parameters, logger);
        }
    }
}
