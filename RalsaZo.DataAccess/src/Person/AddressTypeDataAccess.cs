/*
 * Wraps the address-type stored procedures for one install. Each method builds a Dapper
 * DynamicParameters set that starts with the install's ClientId, then passes it with a procedure
 * name and the logger to the static Database helper. Insert writes the new key back onto the
 * object it was given, so callers read AddressTypeID after it returns. Paged listing hands page
 * and pageSize to the procedure and also to the helper.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Person
{
    public class AddressTypeDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which every method sends as installID so each procedure call is
        /// scoped to this install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public AddressTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="addressType"></param>
        public void Insert(AddressType addressType)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("name", addressType.Name);

            // The scalar returned by AddressTypeInsert is assigned to the caller's object, so the
            // same instance is changed in place.
            addressType.AddressTypeID = Database.ExecuteScalar("AddressTypeInsert", param, logger);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="addressType"></param>
        public void Update(AddressType addressType)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            // The row is picked by the pair installID and addressTypeID, so an AddressType with an
            // unset ID still goes through with that value.
            param.Add("addressTypeID", addressType.AddressTypeID);
            param.Add("name", addressType.Name);
            Database.Execute("AddressTypeUpdate", param, logger);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="addressTypeID"></param>
        public void Delete(int addressTypeID)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("addressTypeID", addressTypeID);
            Database.Execute("AddressTypeDelete", param, logger);
        }

        /// <summary>
        /// Get
        /// </summary>
        /// <param name="addressTypeID"></param>
        /// <returns></returns>
        public AddressType Get(int addressTypeID)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("addressTypeID", addressTypeID);

            return Database.QuerySingleOrDefault<AddressType>("AddressTypeGet", param, logger);
        }

        /// <summary>
        /// List
        /// </summary>
        /// <returns></returns>
        public List<AddressType> List()
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);

            // Only installID is sent here, with no filter or paging, unlike GetPagedList.
            return Database.Query<AddressType>("AddressTypeList", param, logger);
        }

        /// <summary>
        /// PagedList
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="searchTerm"></param>
        /// <returns></returns>
        public PagedList<AddressType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("page", page);
            param.Add("pageSize", pageSize);
            // Null and empty strings are handled the same way: for searchTerm "" the name
            // parameter is left out of the call entirely.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                param.Add("name", searchTerm);
            }

            // Page and pageSize go to the helper as well as being sent in param, and they default
            // to page 1 of 20 rows.
            return Database.ExecutePagedList<AddressType>("AddressTypePagedList", page, pageSize, param, logger);
        }
    }
}
