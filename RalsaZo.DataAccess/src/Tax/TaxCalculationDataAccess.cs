/*
 * Runs a filtered tax calculation export against the database for the current install. The
 * constructor stores the install attributes and the logger. Export then builds a parameter set
 * from whichever filters were given and runs a single query named TaxCalculationExport.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using Dapper;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Tax
{
    public class TaxCalculationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public TaxCalculationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        /// <summary>
        /// A filter is added only when it is supplied, so omitted filters are absent from the
        /// parameter set. Zero still counts as a value: Export(taxClassID: 3, aliquotFrom: 0) sends
        /// installID, TaxClassID 3 and AliquotFrom 0.
        /// </summary>
        public List<TaxCalculationExport> Export(string searchTerm = null, int? taxTributeID = null, int? taxClassID = null, int? invoiceModel = null, decimal? aliquotFrom = null, decimal? aliquotTo = null, int? activityCode = null)
        {
            var conditions = new DynamicParameters();
            conditions.Add("installID", this.installAttributes.ClientId);
            // A null search term and an empty one are both left out.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                conditions.Add("SearchTerm", searchTerm);
            }
            if (taxTributeID.HasValue)
            {
                conditions.Add("TaxTributeID", taxTributeID);
            }
            if (taxClassID.HasValue)
            {
                conditions.Add("TaxClassID", taxClassID);
            }
            if (invoiceModel.HasValue)
            {
                conditions.Add("InvoiceModel", invoiceModel);
            }
            if (aliquotFrom.HasValue)
            {
                conditions.Add("AliquotFrom", aliquotFrom);
            }
            if (aliquotTo.HasValue)
            {
                conditions.Add("AliquotTo", aliquotTo);
            }
            if (activityCode.HasValue)
            {
                conditions.Add("ActivityCode", activityCode);
            }
            return Database.Query<TaxCalculationExport>("TaxCalculationExport", conditions, logger: logger);
        }
    }
}
