/*
 * Exposes CFOP lookups to the business layer by forwarding each query to TaxCfopDataAccess. Every
 * method builds a new data-access object from the install attributes and logger captured by the
 * constructor, passes its arguments through unchanged and returns the result as is, so nothing is
 * kept between calls.
 */
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Tax;
using System.Collections.Generic;

namespace RalsaZo.Business.Tax
{
    public class TaxCfopBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TaxCfopBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Callers that omit isMEI send false to the data layer.
        /// </summary>
        public List<TaxCfop> TaxCfopListByFinancialOrigin(FinancialOriginsEnum financialOrigin, bool isMEI = false)
        {
            return new TaxCfopDataAccess(installAttributes, logger).TaxCfopListByFinancialOrigin(financialOrigin, isMEI);
        }

        public List<TaxCfop> TaxCfopListByCfopOperationType(CfopOperationTypeEnum cfopOperationType, bool isMEI = false)
        {
            return new TaxCfopDataAccess(installAttributes, logger).TaxCfopListByCfopOperationType(cfopOperationType, isMEI);
        }

        public List<TaxCfop> ListForInvoice()
        {
            return new TaxCfopDataAccess(installAttributes, logger).ListForInvoice();
        }

        /// <summary>
        /// The three filters are nullable and forwarded as given. isPurchase is nullable yet
        /// defaults to false, so omitting it passes false, not null.
        /// </summary>
        public List<TaxCfop> List(bool? isNfce, bool? isSat, int? cfopGroupID, bool? isPurchase = false) 
        {
            return new TaxCfopDataAccess(installAttributes, logger).List(isNfce, isSat, cfopGroupID, isPurchase);
        }

        public TaxCfop GetByCode(string cfopCode)
        {
            return new TaxCfopDataAccess(installAttributes, logger).GetByCode(cfopCode);
        }
    }
}
