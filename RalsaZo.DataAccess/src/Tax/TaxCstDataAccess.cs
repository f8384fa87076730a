/*
 * Reads tax CST records, either the whole list or the entries matching a tribute ID and a CST
 * code.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using Dapper;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Tax
{
    public class TaxCstDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public TaxCstDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        /// <summary>
        /// Runs TaxCstList with no parameters, so the install id is not sent.
        /// </summary>
        public List<TaxCst> List()
        {
            return Database.Query<TaxCst>("TaxCstList", null, logger: this.logger);
        }
        /// <summary>
        /// Both arguments are always sent, and the result is a list, so one tribute and code pair
        /// may match several rows or none.
        /// </summary>
        public List<TaxCst> Get(int taxTributeID, string taxCst)
        {
            var queryParameters = new DynamicParameters();
            queryParameters.Add("taxTributeID", taxTributeID);
            queryParameters.Add("taxCstCode", taxCst);

            return Database.Query<TaxCst>("TaxCstGet", queryParameters, logger: this.logger);
        }
    }
}
