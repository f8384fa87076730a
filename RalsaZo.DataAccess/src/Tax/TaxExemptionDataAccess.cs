/*
 * Lists tax exemptions by running TaxExemptionList.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using Dapper;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Tax
{
    public class TaxExemptionDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public TaxExemptionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public List<TaxExemption> List()
        {
            // The parameter set stays empty, so the query gets neither the install id nor any
            // filter. An empty set is passed here, where TaxCstDataAccess.List passes null.
            var queryParameters = new DynamicParameters();

            return Database.Query<TaxExemption>("TaxExemptionList", queryParameters, logger: this.logger);
        }
    }
}
