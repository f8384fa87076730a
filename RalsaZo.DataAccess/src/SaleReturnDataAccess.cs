/*
 * Loads one page of sale returns for the current install through the SaleReturnPagedList query,
 * then attaches each return's items by SaleReturnID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System;
using System.Linq;
namespace RalsaZo.DataAccess
{
    public class SaleReturnDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public SaleReturnDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Queries
        public PagedList<SaleReturn> GetPagedList(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null, int? originId = 0)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("page", page);
            param.Add("pageSize", pageSize);
            // Each date bound is added only when given; an omitted bound sends no parameter.
            if (startDate.HasValue)
            {
                param.Add("startDate", startDate.Value);
            }
            if (endDate.HasValue)
            {
                param.Add("endDate", endDate.Value);
            }
            // originID is always sent, even when null.
            param.Add("originID", originId);

            // Two result sets come back: the page of returns and a flat list of their items.
            var result = Database.QueryPagedList<SaleReturn, SaleReturnItem>("SaleReturnPagedList", page, pageSize, param, logger, 180);
            var saleReturnPagedList = result.Result1;
            var items = result.Result2;
            // With no items, returns stay as loaded; otherwise a return with SaleReturnID 7 gets
            // every item with SaleReturnID 7, and an unmatched return gets an empty list.
            if (items.Count > 0)
            {
                saleReturnPagedList.Items.ForEach(x => x.SaleReturnItems = items.Where(i => i.SaleReturnID == x.SaleReturnID).ToList());
            }

            return saleReturnPagedList;
        }
        #endregion
    }
}
