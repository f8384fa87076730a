/*
 * Loads Cielo sales for a date range and attaches each sale's items and payments; all three arrive
 * as separate result sets from one database call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Cielo;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Partners
{
	public class CieloDataAccess
	{
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public CieloDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		public List<CieloSale> GetTransactionData(DateTime startDate, DateTime endDate)
		{
			// Only the two dates are sent; unlike the Brarito queries, no install ID scopes this
			// call.
			var parameters = new DynamicParameters();
			parameters.Add("StartDate", startDate);
			parameters.Add("EndDate", endDate);
			var result = Database.QueryMultiple<CieloSale, CieloSaleItem, CieloSalePayment>("CieloTransactionDataGet", parameters, logger, 180);
			List<CieloSale> listaCieloSale = result.Result1;
			// A null or empty sale set yields an empty list, never null, and the item and payment
			// sets are not read.
			if(listaCieloSale == null || listaCieloSale.Count == 0)
			{
				return new List<CieloSale>();
			}
			List<CieloSaleItem> listaCieloSaleItem = result.Result2;
			List<CieloSalePayment> listaCieloSalePayment = result.Result3;
			// Children are matched on the CompanyID and SaleID pair, so a child with the same
			// SaleID but another CompanyID is not attached; each sale scans both full lists.
			foreach (var sale in listaCieloSale)
			{
				sale.Items = listaCieloSaleItem.Where(x => x.CompanyID == sale.CompanyID && x.SaleID == sale.SaleID).ToList();
				sale.Payments = listaCieloSalePayment.Where(x => x.CompanyID == sale.CompanyID && x.SaleID == sale.SaleID).ToList();
			}
			return listaCieloSale;
		}
	}
}
