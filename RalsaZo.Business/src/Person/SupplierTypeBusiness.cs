/*
 * Gives get, list, paged list, save and delete for supplier types by passing each call to a new
 * data access object. Save picks insert or update from the ID and hands the caller's own object
 * back.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;

namespace RalsaZo.Business.Person
{
    public class SupplierTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public SupplierTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public SupplierType Get(int supplierTypeID)
        {
            return new SupplierTypeDataAccess(installAttributes, logger).Get(supplierTypeID);
        }

        public List<SupplierType> List()
        {
            return new SupplierTypeDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// The defaults ask for the first page of 20 rows with no search term. A null term is
        /// passed on as it is.
        /// </summary>
        public PagedList<SupplierType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            return new SupplierTypeDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm);
        }

        public SupplierType Save(SupplierType supplierType)
        {
            // Only an ID of exactly zero inserts, so a negative ID goes to Update. The results of
            // Insert and Update are ignored.
            if (supplierType.SupplierTypeID == 0)
                new SupplierTypeDataAccess(installAttributes, logger).Insert(supplierType);
            else
                new SupplierTypeDataAccess(installAttributes, logger).Update(supplierType);
            // Returns the same instance that was passed in, so any change the data access made to
            // it is visible here.
            return supplierType;
        }

        public void Delete(int supplierTypeID)
        {
            new SupplierTypeDataAccess(installAttributes, logger).Delete(supplierTypeID);
        }
    }
}
