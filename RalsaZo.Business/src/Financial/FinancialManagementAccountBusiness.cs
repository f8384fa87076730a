/*
 * Maintains management accounts through lookups, filtered paging, insert or update, and delete.
 * Each call is forwarded to a FinancialManagementAccountDataAccess created on each call from the
 * stored install attributes and logger. No validation happens here, so filters and entities reach
 * the data layer exactly as given.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class FinancialManagementAccountBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialManagementAccountBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public FinancialManagementAccount Get(int managementAccountID)
        {
            var dataAccess = new FinancialManagementAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.Get(managementAccountID);
        }

        /// <summary>
        /// A null isCredit or managementAccountID is forwarded as null, while GetAll takes no
        /// filter at all.
        /// </summary>
        public List<FinancialManagementAccount> List(bool? isCredit, int? managementAccountID = null)
        {
            var dataAccess = new FinancialManagementAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.List(isCredit, managementAccountID);
        }

        public List<FinancialManagementAccount> GetAll()
        {
            var dataAccess = new FinancialManagementAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.GetAll();
        }

        /// <summary>
        /// The defaults ask for the first page of 20 rows with no filters, and every argument is
        /// forwarded in the same order to the data layer.
        /// </summary>
        public PagedList<FinancialManagementAccount> GetPagedList(
            int page = 1,
            int pageSize = 20,
            string searchString = null,
            string referenceCode = null,
            int? dreAccountID = null,
            bool? isCredit = null,
            bool? active = null,
            bool? allowPurchase = null)
        {
            var dataAccess = new FinancialManagementAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.GetPagedList(page, pageSize, searchString, referenceCode, dreAccountID, isCredit, active, allowPurchase);
        }

        public FinancialManagementAccount Save(FinancialManagementAccount managementAccount)
        {
            var dataAccess = new FinancialManagementAccountDataAccess(this.installAttributes, this.logger);
            // An ID of 0 marks a new account; any other value, including a negative one, is
            // treated as an existing account to update.
            if (managementAccount.ManagementAccountID == 0)
            {
                dataAccess.Insert(managementAccount);
            }
            else
            {
                dataAccess.Update(managementAccount);
            }

            // Returns the same instance it received rather than a reloaded copy, so the caller
            // sees whatever Insert or Update left on that object.
            return managementAccount;
        }

        public void Delete(int managementAccountID)
        {
            var dataAccess = new FinancialManagementAccountDataAccess(this.installAttributes, this.logger);
            dataAccess.Delete(managementAccountID);
        }
    }
}
