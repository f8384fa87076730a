/*
 * Maintains the supplier types of one install, with insert, rename, delete, fetch by ID, full list
 * and paging with an optional search. Each method builds Dapper parameters starting with the
 * install's ClientId, then hands a named procedure to the shared Database helper together with the
 * logger. Insert writes the generated key back onto the object it was given, so a caller can then
 * use that SupplierTypeID for Update or Delete.
 */
using Dapper;

using System.Collections.Generic;

using RalsaZo.Utils;
using RalsaZo.Models.Common;

using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Person;

namespace RalsaZo.DataAccess.Person
{
    public class SupplierTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        public SupplierTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void Insert(SupplierType supplierType)
        {

            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", supplierType.Name);

            // Nothing is returned, so the new key is only reachable through the passed-in object
            // after this call.
            supplierType.SupplierTypeID = Database.ExecuteScalar("SupplierTypeInsert", parameters, logger);
        }

        public void Update(SupplierType supplierType)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            // Update relies on SupplierTypeID already being set, as Insert leaves it, and sends
            // the new name alongside it.
            parameters.Add("supplierTypeID", supplierType.SupplierTypeID);
            parameters.Add("name", supplierType.Name);

            Database.Execute("SupplierTypeUpdate", parameters, logger);
        }

        public void Delete(int supplierTypeID)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("supplierTypeID", supplierTypeID);

            Database.Execute("SupplierTypeDelete", parameters, logger);
        }

        public SupplierType Get(int SupplierTypeID)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("supplierTypeID", SupplierTypeID);

            return Database.QuerySingleOrDefault<SupplierType>("SupplierTypeGet", parameters, logger);
        }


        public List<SupplierType> List()
        {

            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            // Only the install ID is sent, so the list covers all supplier types of this install
            // without filtering.
            return Database.Query<SupplierType>("SupplierTypeList", parameters, logger);
        }


        public PagedList<SupplierType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // Null and empty search terms are treated alike, and the searchTerm parameter is then
            // left out entirely rather than sent as an empty value.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("searchTerm", searchTerm);
            }

            // page and pageSize go both into the parameters and directly to ExecutePagedList, so
            // with the defaults the procedure and the helper both receive page 1 and a page size
            // of 20.
            return Database.ExecutePagedList<SupplierType>("SupplierTypePagedList", page, pageSize, parameters, logger);
        }
    }
}
