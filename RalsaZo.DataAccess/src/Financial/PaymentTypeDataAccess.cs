/*
 * Reads and writes payment types and their payment conditions through stored procedures via
 * Dapper, with every call scoped to the install's ClientId. Unfiltered payment-type and
 * payment-condition lists are cached in Redis for 60 minutes under per-client keys. Insert, Update
 * and Delete remove those keys, and two sync keys, before they touch the database. Insert and
 * Update send the conditions as a table-valued parameter built from a DataTable, then re-read the
 * saved record through Get. Point-of-sale flags have their own list and update calls, and two
 * lookups report the records that depend on a payment type or payment condition.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Financial
{
    public class PaymentTypeDataAccess
    {
        /// <summary>
        /// ClientId from this object is sent as installID on every procedure call and is part of
        /// every cache key, so two clients never share a cached list.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed through to every Database and RedisHelper call rather than used directly here.
        /// </summary>
        private readonly ILogger logger;

        public PaymentTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.logger = logger;
            this.installAttributes = installAttributes;
        }

        /// <summary>
        /// Returns null when no row matches; a non-null result carries the conditions from the
        /// procedure's second result set.
        /// </summary>
        public PaymentType Get(int paymentTypeID)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("paymentTypeID", paymentTypeID);

            // The procedure returns two result sets in order: the payment type rows first, then
            // its conditions.
            var query = Database.QueryMultiple<PaymentType, PaymentCondition>("PaymentTypeGet", sqlParameters, logger);

            // Only the first row of the first set is used; if that set is empty, the conditions in
            // the second set are discarded and null is returned.
            var paymentType = query.Result1.FirstOrDefault();
            if (paymentType != null)
            {
                paymentType.PaymentConditions = query.Result2;
            }
            
            return paymentType;
        }

        /// <summary>
        /// Resolves the alias to an ID in one round trip and then loads the full record with Get in
        /// a second.
        /// </summary>
        public PaymentType GetByEcfAlias(string ecfAlias)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("ecfAlias", ecfAlias);

            var paymentTypeID = Database.ExecuteScalar("PaymentTypeGetIdByEcfAlias", sqlParameters, logger);

            // Any ID of zero or below is treated as "not found" and returns null without calling
            // Get.
            if(paymentTypeID <= 0)
            {
                return null;
            }

            return Get(paymentTypeID);
        }

        /// <summary>
        /// The cache holds the full unfiltered list per client, and paymentTypeID and active are
        /// applied in memory afterwards. For example, List(paymentTypeID: 5) can be served entirely
        /// from cache, returning a list of at most one item, or an empty list.
        /// </summary>
        public List<PaymentType> List(int? paymentTypeID = null, bool? active = null, bool forceClearCache = false, bool? defaultOnly = null)
        {
            // This key string must match the one deleted in Insert, Update and Delete character
            // for character, or writes will leave stale lists behind.
            var cacheKey = $"dbcache-paymentypelist-{installAttributes.ClientId.ToString()}";
            var results = RedisHelper.GetCache<List<PaymentType>>(logger, cacheKey);

            // forceClearCache skips the cached copy and, for an unfiltered query, overwrites it
            // with a fresh result. It does not delete the cached copy.
            if (results == null || forceClearCache)
            {
                var sqlParameters = new DynamicParameters();
                sqlParameters.Add("installID", installAttributes.ClientId);
                // Filters are sent to the procedure only when supplied, so a null value leaves
                // that parameter out of the call.
                if (active != null)
                {
                    sqlParameters.Add("active", active.Value);
                }
                if(defaultOnly != null)
                {
                    sqlParameters.Add("defaultOnly", defaultOnly.Value);
                }

                // Database results replace whatever came from the cache, so a forced refresh
                // ignores the cached list entirely.
                results = Database.Query<PaymentType>("PaymentTypeList", sqlParameters, logger);

                // Entries expire after 60 minutes. Insert, Update and Delete remove them earlier.
                // Only unfiltered results are cached.
                if (active == null && defaultOnly == null)
                {
                    RedisHelper.SetCache(logger, cacheKey, results, TimeSpan.FromMinutes(60));
                }
            }

            // Select one paymentType
            if (paymentTypeID.HasValue)
            {
                // Applied after the database or cache step, so this filter works the same whether
                // or not the list came from Redis.
                results = results.Where(x => x.PaymentTypeID == paymentTypeID).ToList();
            }

            // Filter  by active tag
            if (active.HasValue)
            {
                // Also applied when the database already filtered on active; that second pass
                // removes nothing, but it is needed when the list came from the unfiltered cache.
                results = results.Where(x => x.Active == active).ToList();
            }

            return results;
        }

        /// <summary>
        /// Equivalent to List with every filter null, so it reads from or fills the shared cache.
        /// </summary>
        public List<PaymentType> ListAll()
        {
            return List();
        }

        /// <summary>
        /// Unlike List, no filter is sent to the procedure, so every database result is cached,
        /// including when active is supplied.
        /// </summary>
        public List<PaymentCondition> PaymentConditionList(bool? active = null, bool forceClearCache = false)
        {
            var cacheKey = $"dbcache-paymenconditionlist-{installAttributes.ClientId.ToString()}";
            var results = RedisHelper.GetCache<List<PaymentCondition>>(logger, cacheKey);

            // A forced refresh overwrites the cached list instead of deleting it, the same way
            // List does.
            if (results == null || forceClearCache)
            {
                var sqlParameters = new DynamicParameters();
                sqlParameters.Add("installID", installAttributes.ClientId);

                results = Database.Query<PaymentCondition>("PaymentConditionList", sqlParameters, logger);

                RedisHelper.SetCache(logger, cacheKey, results, TimeSpan.FromMinutes(60));
            }

            // Filter  by active tag
            if (active.HasValue)
            {
                // A condition is kept if any one of its three flags equals active. For example,
                // with active = false, a condition active for sale but inactive for purchase is
                // still returned.
                results = results.Where(x => x.IsActiveSale == active || x.IsActivePurchase == active || x.IsMarketplaceActive == active).ToList();
            }

            return results;
        }

        /// <summary>
        /// Goes straight to the database with no caching; the procedure does the paging.
        /// </summary>
        public PagedList<PaymentType> GetPagedList(int page = 1, int pageSize = 20, string SearchTerm = null, bool? active = null, bool? isPdv = null)
        {
            DynamicParameters sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("page", page);
            sqlParameters.Add("pageSize", pageSize);
            // IsPdv and Active are added even when null, unlike SearchTerm below.
            sqlParameters.Add("IsPdv", isPdv);
            sqlParameters.Add("Active", active);

            // An empty or null search term is left out of the parameters.
            if (!string.IsNullOrEmpty(SearchTerm))
            {
                sqlParameters.Add("SearchTerm", SearchTerm);
            }

            return Database.ExecutePagedList<PaymentType>("PaymentTypePagedList", page, pageSize, sqlParameters, logger);
        }

        /// <summary>
        /// Cache keys are removed before the insert runs, so a reader that arrives after the delete
        /// but before the commit can repopulate the list cache from the old data.
        /// </summary>
        public PaymentType Insert(PaymentType paymentType)
        {
            var cacheKey = $"sync-paymenttypes-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"sync-paymentconditions-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"dbcache-paymenconditionlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"dbcache-paymentypelist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            // PaymentConditions must not be null; the foreach in the builder would throw before
            // any database call.
            var dtConditions = CreatePaymentConditionsParameter(paymentType.PaymentConditions);

            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("Name", paymentType.Name);
            sqlParameters.Add("EcfAlias", paymentType.EcfAlias);
            sqlParameters.Add("Active", paymentType.Active);
            sqlParameters.Add("IsPaymentReturn", paymentType.IsPaymentReturn);
            sqlParameters.Add("IsExchange", paymentType.IsExchange);
            sqlParameters.Add("IsDeposit", paymentType.IsDeposit);
            sqlParameters.Add("IcoImage", paymentType.IcoImage);
            sqlParameters.Add("IsPdv", paymentType.IsPdv);
            sqlParameters.Add("Order", paymentType.Order);
            sqlParameters.Add("OrderExchange", paymentType.OrderExchange);
            sqlParameters.Add("IsTef", paymentType.IsTef);
            sqlParameters.Add("IsOnline", paymentType.IsOnline);
            sqlParameters.Add("IsPreDefined", paymentType.IsPreDefined);
            sqlParameters.Add("Code", paymentType.Code);
            sqlParameters.Add("WaitingPeriod", paymentType.WaitingPeriod);
            sqlParameters.Add("PartnerID", paymentType.PartnerID);
            // A date whose year is 1757 or earlier is left out of the call entirely. For example,
            // an unset DateTime has year 1, so no StartContract parameter is sent.
            if (paymentType.StartContract.Year > 1757)
	            sqlParameters.Add("StartContract", paymentType.StartContract);
            if (paymentType.EndContract.Year > 1757)
	            sqlParameters.Add("EndContract", paymentType.EndContract);
            // The table type name must match the insert procedure's parameter type; Update uses a
            // different table type.
            sqlParameters.Add("PaymentConditions", Database.GetTableValueParameter(dtConditions, "dbo.PaymentConditionInsertERPTableType"));


            // The scalar result is taken as the new payment type's ID, and Get re-reads it so the
            // caller receives the stored record with its conditions.
            var paymentTypeId = Database.ExecuteScalar("PaymentTypeInsertERP", sqlParameters, logger);

            return Get(paymentTypeId);
        }

        /// <summary>
        /// Invalidates the same four cache keys as Insert and Delete before writing.
        /// </summary>
        public PaymentType Update(PaymentType paymentType)
        {
            var cacheKey = $"sync-paymenttypes-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"sync-paymentconditions-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"dbcache-paymenconditionlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"dbcache-paymentypelist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            var dtConditions = CreatePaymentConditionsParameter(paymentType.PaymentConditions);

            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            // Update identifies the row by paymentTypeID, which Insert does not send.
            sqlParameters.Add("paymentTypeID", paymentType.PaymentTypeID);
            sqlParameters.Add("name", paymentType.Name);
            sqlParameters.Add("EcfAlias", paymentType.EcfAlias);
            sqlParameters.Add("Active", paymentType.Active);
            sqlParameters.Add("IsPaymentReturn", paymentType.IsPaymentReturn);
            sqlParameters.Add("IsExchange", paymentType.IsExchange);
            sqlParameters.Add("IsDeposit", paymentType.IsDeposit);
            sqlParameters.Add("IcoImage", paymentType.IcoImage);
            sqlParameters.Add("IsPdv", paymentType.IsPdv);
            sqlParameters.Add("Order", paymentType.Order);
            sqlParameters.Add("OrderExchange", paymentType.OrderExchange);
            sqlParameters.Add("IsTef", paymentType.IsTef);
            sqlParameters.Add("Code", paymentType.Code);
            sqlParameters.Add("WaitingPeriod", paymentType.WaitingPeriod);
            sqlParameters.Add("PartnerID", paymentType.PartnerID);
            if (paymentType.StartContract.Year > 1757)
                sqlParameters.Add("StartContract", paymentType.StartContract);
            if (paymentType.EndContract.Year > 1757)
	            sqlParameters.Add("EndContract", paymentType.EndContract);
            sqlParameters.Add("PaymentConditions", Database.GetTableValueParameter(dtConditions, "dbo.PaymentConditionUpdateERPTableType"));

            // Only the procedure call and the reload are inside the try; errors while building
            // parameters propagate unchanged.
            try
            {
                var paymentTypeId = Database.ExecuteScalar("PaymentTypeUpdateERP", sqlParameters, logger);

                return Get(paymentTypeId);
            }
            catch(Exception ex)
            {
                string MensagemVenda = "Erro na execução do comando: PaymentTypeUpdateERP no Database: Erp -- The DELETE statement conflicted with the REFERENCE constraint \"FK-PAYMENT_CONDITION|id_payment_condition-PURCHASE_ORDER|id_payment_condition\". The conflict occurred in database \"RalsaZo_ERP\", table \"dbo.mm_pur_tb_Purchase_Order\". Line 70";
                // The match is an exact comparison of the full exception message, so any
                // difference in the text, even in one character, falls through to the rethrow
                // branch.
                if (ex.Message == MensagemVenda)
                {
                    // The original exception is not attached as the inner exception, so its
                    // details are not carried by the new one.
                    throw new Exception("Não é possível excluir metodo de pagamento pois está associado a vendas");
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Rows are added positionally, so the values in Rows.Add must stay in the same order as
        /// the columns declared above. A table-valued parameter is matched to the SQL table type by
        /// column position, so the column order must also match
        /// dbo.PaymentConditionInsertERPTableType and dbo.PaymentConditionUpdateERPTableType.
        /// </summary>
        private DataTable CreatePaymentConditionsParameter(List<PaymentCondition> PaymentConditions)
        {
            var conditionsDT = new DataTable();

            conditionsDT.Columns.Add("PaymentConditionID", typeof(int));
            conditionsDT.Columns.Add("Name", typeof(string));
            conditionsDT.Columns.Add("PaymentTypeID ", typeof(int));
            conditionsDT.Columns.Add("InstallmentsQuantity", typeof(int));
            conditionsDT.Columns.Add("IntervalDays", typeof(int));
            conditionsDT.Columns.Add("IntervalFirstDay", typeof(int));
            conditionsDT.Columns.Add("DiscountTax", typeof(float));
            conditionsDT.Columns.Add("ReceiveDays", typeof(int));
            conditionsDT.Columns.Add("IsCashCondition", typeof(bool));
            conditionsDT.Columns.Add("IsActivePurchase", typeof(bool));
            conditionsDT.Columns.Add("IsActiveSale", typeof(bool));
            conditionsDT.Columns.Add("PercentInterest", typeof(float));
            conditionsDT.Columns.Add("PercentAnticipation", typeof(float));
            conditionsDT.Columns.Add("AccountManagementID", typeof(int));
            conditionsDT.Columns.Add("FixedTax", typeof(float));
            conditionsDT.Columns.Add("PercentFines", typeof(float));
            conditionsDT.Columns.Add("DaysToFines", typeof(int));

            // An empty list produces a table with columns but no rows, which is still sent as the
            // parameter.
            foreach (var pc in PaymentConditions)
            {
                conditionsDT.Rows.Add(pc.PaymentConditionID, pc.Name, pc.PaymentTypeID, pc.InstallmentsQuantity, pc.IntervalDays, pc.IntervalFirstDay, pc.DiscountTax, pc.ReceiveDays, pc.IsCashCondition, pc.IsActivePurchase, pc.IsActiveSale, pc.PercentInterest, pc.PercentAnticipation, pc.AccountManagementID, pc.FixedTax, pc.PercentFines, pc.DaysToFines);
            }

            return conditionsDT;
        }

        /// <summary>
        /// Clears the same four cache keys as Insert and Update before running the delete.
        /// </summary>
        public void Delete(int paymentTypeID)
        {
            var cacheKey = $"sync-paymenttypes-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"sync-paymentconditions-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"dbcache-paymenconditionlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            cacheKey = $"dbcache-paymentypelist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("paymentTypeID", paymentTypeID);

            Database.Execute("paymentTypeDelete", sqlParameters, logger);
        }

        /// <summary>
        /// Reads directly from the database with no caching.
        /// </summary>
        public List<PaymentType> PosList()
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);

            return Database.Query<PaymentType>("POSPaymentTypeList", sqlParameters, logger);
        }

        /// <summary>
        /// Sends all the types' PdvFlags in one table-valued parameter; the rows the procedure
        /// returns are read but not used.
        /// </summary>
        public void PosUpdate(List<PaymentType> posPaymentTypes)
        {
            var dtPosPaymentTypes = CreatePaymentTypesParameter(posPaymentTypes);

            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("PosPaymentType", Database.GetTableValueParameter(dtPosPaymentTypes, "dbo.POSPaymentTypeTableType"));

            Database.Query<PaymentType>("POSPaymentTypeListUpdate", sqlParameters, logger);
        }

        /// <summary>
        /// Builds two positional columns, ID then IsPdv, matching the order of values in Rows.Add
        /// below and the column order of dbo.POSPaymentTypeTableType.
        /// </summary>
        private DataTable CreatePaymentTypesParameter(List<PaymentType> posPaymentTypes)
        {
            var posPaymentTypesDT = new DataTable();

            posPaymentTypesDT.Columns.Add("PaymentTypeID", typeof(int));
            posPaymentTypesDT.Columns.Add("IsPdv", typeof(bool));

            foreach (var type in posPaymentTypes)
            {
                posPaymentTypesDT.Rows.Add(type.PaymentTypeID, type.IsPdv);
            }

            return posPaymentTypesDT;
        }

        /// <summary>
        /// Returns whatever dependency rows the procedure reports for the payment type; no caching
        /// is involved.
        /// </summary>
        public List<RecordDependencyItem> ListPaymentTypeDependencies(int paymentTypeID)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("paymentTypeID", paymentTypeID);

            return Database.Query<RecordDependencyItem>("PaymentTypeListDependencies", sqlParameters, logger);
        }

        /// <summary>
        /// Same pattern as ListPaymentTypeDependencies, but keyed by payment condition ID.
        /// </summary>
        public List<RecordDependencyItem> ListPaymentConditionDependencies(int paymentConditionID)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("paymentConditionID", paymentConditionID);

            return Database.Query<RecordDependencyItem>("PaymentConditionListDependencies", sqlParameters, logger);
        }
    }
}
