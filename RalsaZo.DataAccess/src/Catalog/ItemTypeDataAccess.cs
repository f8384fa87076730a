/*
 * Lists the tax item types of the current install by calling the TaxItemTypeList procedure, with
 * the install's client id as its only parameter.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Catalog
{
    public class ItemTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public ItemTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Unlike the item unit list, this result is not kept in Redis, so each call reaches the
        /// database.
        /// </summary>
        public List<TaxItemType> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);         
            return Database.Query<TaxItemType>("TaxItemTypeList", parameters, logger);
        }
    }
}
