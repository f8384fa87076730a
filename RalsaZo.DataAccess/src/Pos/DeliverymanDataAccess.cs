/*
 * Gives deliverymen the same set of operations as delivery types: get by ID, full list, paged
 * search by name, insert, update, delete and dependency listing. Every method scopes its call with
 * installID from installAttributes.ClientId and passes a DynamicParameters set to a named Database
 * command. Insert fills the new ID into the passed object, and Update sends the active flag.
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
    public class DeliverymanDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DeliverymanDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Deliveryman Get(int deliverymanID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliverymanID", deliverymanID);
            return Database.QuerySingleOrDefault<Deliveryman>("DeliverymanGet", parameters, logger);
        }

        public List<Deliveryman> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            return Database.Query<Deliveryman>("DeliverymanList", parameters, logger);
        }
        /// <summary>
        /// Calling with no arguments requests page 1 with 20 rows per page and no name filter. page
        /// and pageSize appear both as parameters and as ExecutePagedList arguments.
        /// </summary>
        public PagedList<Deliveryman> GetPagedList(int page = 1, int pageSize = 20, string name = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // The name filter is added only when it holds text, so null and empty strings behave
            // the same.
            if (!string.IsNullOrEmpty(name))
            {
                parameters.Add("name", name);
            }

            return Database.ExecutePagedList<Deliveryman>("DeliverymanPagedList", page, pageSize, parameters, logger);
        }

        public void Insert(Deliveryman deliveryman)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", deliveryman.Name);

            // The scalar from the insert becomes deliveryman.DeliverymanID, so callers read the
            // new key from their own object instead of from a return value.
            deliveryman.DeliverymanID = Database.ExecuteScalar("DeliverymanInsert", parameters, logger);
        }
        public void Update(Deliveryman deliveryman)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliverymanID", deliveryman.DeliverymanID);
            parameters.Add("name", deliveryman.Name);
            // The parameter name here is IsActive with a capital I, unlike the camel-case names
            // around it.
            parameters.Add("IsActive", deliveryman.IsActive);

            Database.Execute("DeliverymanUpdate", parameters, logger, 180);
        }
        public void Delete(int deliverymanID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliverymanID", deliverymanID);

            Database.Execute("DeliverymanDelete", parameters, logger, 180);
        }

        /// <summary>
        /// This takes the same installID and deliverymanID pair as Delete and returns
        /// RecordDependencyItem rows for that deliveryman.
        /// </summary>
        public List<RecordDependencyItem> ListDependencies(int deliverymanID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("deliverymanID", deliverymanID);
            return Database.Query<RecordDependencyItem>("DeliverymanListDependencies", parameters, logger);
        }
    }
}
