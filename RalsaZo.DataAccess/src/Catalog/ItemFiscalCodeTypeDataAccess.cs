/*
 * Reads every item fiscal code type through one parameterless stored procedure call and maps the
 * rows to ItemFiscalCodeType models. The logger given to the constructor is passed on to
 * Database.Query.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Catalog
{
    public class ItemFiscalCodeTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ItemFiscalCodeTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The parameter set is empty, so unlike the ItemDataAccess calls, no InstallId is sent.
        /// </summary>
        public List<Models.Catalog.ItemFiscalCodeType> List()
        {
            DynamicParameters parameters = new DynamicParameters();
            return Database.Query<Models.Catalog.ItemFiscalCodeType>("ItemFiscalCodeTypeList", parameters, logger);
        }
    }
}
