/*
 * Loads CFOP records with their transaction natures attached, through several query variants that
 * differ in command name and filter parameters. Each list method sends the install's client id and
 * reads two result sets from one query. It then joins each CFOP to its nature in memory by
 * TransactionNatureID. For MEI callers, two of the methods narrow the result to a fixed set of ten
 * codes when the origin is OS or the operation type is Sale. GetByCode instead returns one record
 * looked up by its code.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using Dapper;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Tax
{
    public class TaxCfopDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public TaxCfopDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public List<TaxCfop> TaxCfopListByFinancialOrigin(FinancialOriginsEnum financialOrigin, bool isMEI)
        {
            var queryParameters = new DynamicParameters();
            queryParameters.Add("installID", this.installAttributes.ClientId);
            queryParameters.Add("FinancialOrigin", financialOrigin);
            // The first result set holds the CFOPs, and the second holds the transaction natures
            // that the loop below attaches to them.
            var results = Database.QueryMultiple<TaxCfop, TransactionNature>("TaxCfopListByFinancialOrigin", queryParameters, logger, 180);
            var taxCfopList = results.Result1;
            var transactionNatures = results.Result2;

            // Each CFOP gets the first nature whose ID matches, or null when none does. The
            // natures are scanned linearly once for every CFOP.
            for (var i = 0; i < taxCfopList.Count; i++)
            {
                taxCfopList[i].TransactionNature = transactionNatures.Where(x => x.TransactionNatureID == taxCfopList[i].TransactionNatureID).FirstOrDefault();
            }
            var meiCfopList = new string[] { "5101", "5102", "5103", "5104", "5115", "6101", "6102", "6103", "6104", "6115" };
            // For any other origin, or when isMEI is false, the full list is returned unfiltered.
            // Otherwise any code outside the ten listed is dropped, and a null Code never matches.
            if (isMEI && financialOrigin == FinancialOriginsEnum.OS)
            {
                taxCfopList = taxCfopList.Where(x => meiCfopList.Contains(x.Code)).ToList();
            }
            return taxCfopList;
        }
        public List<TaxCfop> TaxCfopListByCfopOperationType(CfopOperationTypeEnum cfopOperationType, bool isMEI)
        {
            var queryParameters = new DynamicParameters();
            queryParameters.Add("installID", this.installAttributes.ClientId);
            queryParameters.Add("CfopOperationTypeID", cfopOperationType);
            var results = Database.QueryMultiple<TaxCfop, TransactionNature>("TaxCfopListByCfopOperationType", queryParameters, logger, 180);
            var taxCfopList = results.Result1;
            var transactionNatures = results.Result2;

            for (var i = 0; i < taxCfopList.Count; i++)
            {
                taxCfopList[i].TransactionNature = transactionNatures.Where(x => x.TransactionNatureID == taxCfopList[i].TransactionNatureID).FirstOrDefault();
            }
            var meiCfopList = new string[] { "5101", "5102", "5103", "5104", "5115", "6101", "6102", "6103", "6104", "6115" };
            // This applies the same ten-code restriction as the origin-based method, here keyed on
            // the Sale operation type.
            if (isMEI && cfopOperationType == CfopOperationTypeEnum.Sale)
            {
                taxCfopList = taxCfopList.Where(x => meiCfopList.Contains(x.Code)).ToList();
            }
            return taxCfopList;
        }

        /// <summary>
        /// Unlike the two methods above, this one applies no MEI restriction.
        /// </summary>
        public List<TaxCfop> ListForInvoice()
        {
            var queryParameters = new DynamicParameters();
            queryParameters.Add("installID", this.installAttributes.ClientId);
            var results = Database.QueryMultiple<TaxCfop, TransactionNature>("TaxCfopListForInvoice", queryParameters, logger, 180);
            var taxCfopList = results.Result1;
            var transactionNatures = results.Result2;

            for (var i = 0; i < taxCfopList.Count; i++)
            {
                taxCfopList[i].TransactionNature = transactionNatures.Where(x => x.TransactionNatureID == taxCfopList[i].TransactionNatureID).FirstOrDefault();
            }
            return taxCfopList;
        }

        /// <summary>
        /// Each nullable filter is sent only when it has a value. isPurchase defaults to false
        /// rather than null, so List() sends installID plus isPurchase false. A caller must pass
        /// null explicitly to leave that filter out.
        /// </summary>
        public List<TaxCfop> List(bool? isNfce = null, bool? isCfe = null, int? cfopGroupID = null, bool? isPurchase = false)
        {
            var queryParameters = new DynamicParameters();
            queryParameters.Add("installID", this.installAttributes.ClientId);
            if (isNfce.HasValue)
            {
                queryParameters.Add("isNfce", isNfce);
            }
            if (isCfe.HasValue)
            {
                queryParameters.Add("isCfe", isCfe);
            }
            if (cfopGroupID.HasValue)
            {
                queryParameters.Add("cfopGroupID", cfopGroupID);
            }
            if (isPurchase.HasValue)
            {
                queryParameters.Add("isPurchase", isPurchase);
            }
            var results = Database.QueryMultiple<TaxCfop, TransactionNature>("TaxCfopList", queryParameters, logger, 180);
            var taxCfopList = results.Result1;
            var transactionNatures = results.Result2;

            for (var i = 0; i < taxCfopList.Count; i++)
            {
                taxCfopList[i].TransactionNature = transactionNatures.Where(x => x.TransactionNatureID == taxCfopList[i].TransactionNatureID).FirstOrDefault();
            }
            return taxCfopList;
        }

        /// <summary>
        /// Only the code is sent, with no install id, and no transaction nature is attached to the
        /// returned record.
        /// </summary>
        public TaxCfop GetByCode(string cfopCode)
        {
            var queryParameters = new DynamicParameters();
            queryParameters.Add("cfopCode", cfopCode);
            return Database.QuerySingleOrDefault<TaxCfop>("TaxCfopGetByCode", queryParameters, logger: this.logger);
        }
    }
}
