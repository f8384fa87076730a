/*
 * Reads and writes Brarito partner data through named database procedures: each method builds a
 * Dapper parameter set and hands it, with the injected logger, to the shared Database helper.
 * Every method except the lookup by external code scopes its query by the ClientId held in the
 * InstallAttributes given at construction. The Informata sale and devolution searches assemble
 * four result sets into one SaleRequest. The report methods pass paging and optional date bounds,
 * the promotion lookup expands a comma list into item objects, and two methods record and list
 * integration status rows.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Brarito;
using RalsaZo.Models.Partners.Brarito.Informata;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static RalsaZo.Models.Partners.Brarito.Informata.SaleRequest;

namespace RalsaZo.DataAccess.Partners
{
	using Sale = RalsaZo.Models.Partners.Brarito.Informata.SaleRequest.Sale;

	public class BraritoDataAccess
	{
		/// <summary>
		/// Supplies the ClientId sent as installID, so all install-scoped calls made through one
		/// instance target the same install.
		/// </summary>
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public BraritoDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}


		/// <summary>
		/// Reads four result sets in order (Sale, SaleItem, Nfce and AnswerData rows) for one
		/// coupon and places them in a single SaleRequestContent inside the returned SaleRequest.
		/// </summary>
		public SaleRequest SearchSalesInformata(int couponID)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("couponID", couponID);
			var result = Database.QueryMultiple<Sale, SaleItem, Nfce, AnswerData>("BraritoInformataSearchSales", parameters, logger, 180);

			SaleRequest saleRequest = new SaleRequest();

			SaleRequestContent saleRequestContent = new SaleRequestContent();
			saleRequestContent.SALE = result.Result1.ToList();
			// With no sale rows the method returns null and never reads the other three result
			// sets, so callers must test for null rather than for an empty request.
			if (saleRequestContent.SALE.Count == 0)
			{
				return null;
			}
			saleRequestContent.SALE_ITEM = result.Result2.ToList();
			saleRequestContent.SALE_NFCE = result.Result3.ToList();
			saleRequestContent.ANSWER_DATA = result.Result4.ToList();
			// One content entry holding all four lists is added to the request's lista.
			saleRequest.lista.Add(saleRequestContent);
			return saleRequest;
		}

		/// <summary>
		/// Same assembly as SearchSalesInformata, but rows are selected by devolution ID through a
		/// different procedure; it also returns null when no sale rows come back.
		/// </summary>
		public SaleRequest SearchDevolutionsInformata(int devolutionID)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("devolutionID", devolutionID);
			var result = Database.QueryMultiple<Sale, SaleItem, Nfce, AnswerData>("BraritoInformataSearchDevolutions", parameters, logger, 180);

			SaleRequest saleRequest = new SaleRequest();

			SaleRequestContent saleRequestContent = new SaleRequestContent();
			saleRequestContent.SALE = result.Result1.ToList();
			if(saleRequestContent.SALE.Count == 0)
			{
				return null;
			}
			saleRequestContent.SALE_ITEM = result.Result2.ToList();
			saleRequestContent.SALE_NFCE = result.Result3.ToList();
			saleRequestContent.ANSWER_DATA = result.Result4.ToList();
			saleRequest.lista.Add(saleRequestContent);
			return saleRequest;
		}

		/// <summary>
		/// Looks up install data by the partner's external code alone; no install ID is sent,
		/// unlike the overload below.
		/// </summary>
		public BraritoInstallData GetBraritoInstallData(string externalCode)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("externalCode", externalCode);
			return Database.QueryFirstOrDefault<BraritoInstallData>("BraritoInstallDataGetByExternalCode", parameters, logger, CommandType.StoredProcedure);
		}

		/// <summary>
		/// Same lookup keyed by the current install's ClientId; the parameter is spelled InstallID
		/// here, unlike installID in the other methods.
		/// </summary>
		public BraritoInstallData GetBraritoInstallData()
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("InstallID", installAttributes.ClientId);
			return Database.QueryFirstOrDefault<BraritoInstallData>("BraritoInstallDataGetByInstallID", parameters, logger, CommandType.StoredProcedure);
		}

		/// <summary>
		/// Page and pageSize go both into the procedure parameters and to the paging helper; the
		/// defaults request page 1 with 20 rows.
		/// </summary>
		public PagedList<ReportSangriaDb> GetReportSangria(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			// Date bounds are added only when supplied, so a missing bound is left out of the call
			// rather than sent as null; passing only endDate sends installID, page, pageSize and
			// endDate.
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.ExecutePagedList<ReportSangriaDb>("BraritoReportSangria", page, pageSize, parameters, logger);
		}

		/// <summary>
		/// Same parameter shape as GetReportSangria, returning prevention report rows through
		/// ExecutePagedList.
		/// </summary>
		public PagedList<ReportPreventionDb> GetReportPrevention(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.ExecutePagedList<ReportPreventionDb>("BraritoReportPrevention", page, pageSize, parameters, logger);
		}
		/// <summary>
		/// QueryPagedList with two type arguments returns the paged daily department rows together
		/// with a second, summary result set.
		/// </summary>
		public PagedListAndResultMultiple<ReportSalesByDepartmenDailyDb, ReportSalesByDepartmenDailySummaryDb> GetReportSalesByDepartmenDaily(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.QueryPagedList<ReportSalesByDepartmenDailyDb, ReportSalesByDepartmenDailySummaryDb>("BraritoReportSalesByDepartmenDaily", page, pageSize, parameters, logger, 180);
		}

		/// <summary>
		/// Like the daily department report, this returns paged detail rows plus a summary set,
		/// here for accounting devolutions.
		/// </summary>
		public PagedListAndResultMultiple<ReportAccountingDevolutionDb, ReportAccountingDevolutionSummaryDb> GetReportAccountingDevolution(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.QueryPagedList<ReportAccountingDevolutionDb, ReportAccountingDevolutionSummaryDb>("BraritoReportAccountingDevolution", page, pageSize, parameters, logger, 180);
		}

		/// <summary>
		/// Uses the single-type QueryPagedList, so unlike the neighbouring reports no summary set
		/// is returned.
		/// </summary>
		public PagedList<ReportTotalPisCofinsDb> GetReportTotalPisCofins(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.QueryPagedList<ReportTotalPisCofinsDb>("BraritoReportTotalPisCofins", page, pageSize, parameters, logger, 180);
		}

		/// <summary>
		/// Paged aliquot rows plus a summary set, with the same optional date handling.
		/// </summary>
		public PagedListAndResultMultiple<ReportPosTransactionsAliquotDb, ReportPosTransactionsAliquotSummaryDb> GetReportPosTransactionsAliquot(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.QueryPagedList<ReportPosTransactionsAliquotDb, ReportPosTransactionsAliquotSummaryDb>("BraritoReportPosTransactionsAliquot", page, pageSize, parameters, logger, 180);
		}

		/// <summary>
		/// Paged ECF transaction rows plus a summary set typed as
		/// ReportReportEcfTransactionSummaryDb.
		/// </summary>
		public PagedListAndResultMultiple<ReportEcfTransactionDb, ReportReportEcfTransactionSummaryDb> GetReportEcfTransaction(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.QueryPagedList<ReportEcfTransactionDb, ReportReportEcfTransactionSummaryDb>("BraritoReportEcfTransaction", page, pageSize, parameters, logger, 180);
		}

		/// <summary>
		/// Goes through ExecutePagedList with no summary, like the sangria and prevention reports.
		/// </summary>
		public PagedList<ReportAccountingSaleDb> GetReportAccountingSale(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);
			if (startDate != null)
			{
				parameters.Add("startDate", startDate);
			}

			if (endDate != null)
			{
				parameters.Add("endDate", endDate);
			}
			return Database.ExecutePagedList<ReportAccountingSaleDb>("BraritoReportAccountingSale", page, pageSize, parameters, logger);
		}

		/// <summary>
		/// Loads promotions for one item code, then turns each row's comma-separated ItemList into
		/// an ITENS list holding one Itens object per code.
		/// </summary>
		public List<Promotion> BraritoInformataPromotionByItemInternalCodeList(string itemInternalCode)
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("itemInternalCode", itemInternalCode);
			List<Promotion> promotionList = Database.Query<Promotion>("BraritoInformataPromotionByItemInternalCodeList", parameters, logger);
			foreach (var item in promotionList)
			{
				// Split does not trim, so an ItemList of "101, 102" yields the plu values "101"
				// and " 102".
				var itensLista = item.ItemList.Split(',');
				foreach (var itemLista in itensLista)
				{
					Itens itens = new Itens();
					itens.plu = itemLista.ToString();
					// ITENS is created only when it is still null, so a list already present on
					// the row is appended to rather than replaced.
					if (item.ITENS == null)
					{
						item.ITENS = new List<Itens>();
					}
					item.ITENS.Add(itens);
				}
				// Clearing ItemList after expansion leaves ITENS as the only carrier of the codes
				// in the returned objects.
				item.ItemList = null;
			}
			return promotionList;
		}

		/// <summary>
		/// Records one integration attempt for the current install, identified by operation name
		/// and identification, with its success flag.
		/// </summary>
		public void BraritoStatusIntegrationInsert(string operationName, string operationIdentification, bool success, string detailMessage)
		{
			//Param
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("operationName", operationName);
			parameters.Add("operationIdentification", operationIdentification);
			parameters.Add("success", success);
			// A null or empty detailMessage leaves the parameter out entirely; any other message
			// passes through MaxLength(390) first.
			if(!string.IsNullOrEmpty(detailMessage))
			{
				parameters.Add("detailMessage", detailMessage.MaxLength(390));
			}
			//Query
			Database.Execute("BraritoStatusIntegrationInsert", parameters, logger, 180);

		}

		/// <summary>
		/// Returns the rows the BraritoStatusIntegrationListUnsuccessfull procedure yields for the
		/// current install.
		/// </summary>
		public List<BraritoStatusIntegration> BraritoStatusIntegrationListUnsuccessfull()
		{
			// Parametros
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			return Database.Query<BraritoStatusIntegration>("BraritoStatusIntegrationListUnsuccessfull", parameters, logger);
		}
	}
}
