/*
 * Reads and writes POS operations through stored procedures, always sending the install's client
 * ID. Export and GetPagedList add only the filters that are given. Get and GetCloseDetail read a
 * header result set and a detail result set and join them into one object. Insert and Update pack
 * the detail rows into a table-valued parameter, so header and details go in one call, and Insert
 * writes the new ID back into the passed object. The remaining methods update related coupon or
 * operation strings, run a count check, or look operations up by offline ID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Pos
{
	public class PosOperationDataAccess
	{
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public PosOperationDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		/// <summary>
		/// Null or empty filters are left out of the parameter set entirely, so the procedure
		/// receives only the filters the caller supplied.
		/// </summary>
		public List<PosOperationExport> Export(string searchTerm = null, int? posID = null, int? posOperationTypeID = null, int? employeeID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);

			if (!string.IsNullOrEmpty(searchTerm))
				parameters.Add("SearchTerm", searchTerm);

			if (posID != null)
				parameters.Add("StatusID", posID);

			// The operation type is sent as ClientID and the employee as EmployeeID, so both
			// filters apply when both are given.
			if (posOperationTypeID != null)
				parameters.Add("ClientID", posOperationTypeID);

			if (employeeID != null)
				parameters.Add("EmployeeID", employeeID);

			if (issueDateFrom != null)
				parameters.Add("IssueDateFrom", issueDateFrom);

			if (issueDateTo != null)
				parameters.Add("IssueDateTo", issueDateTo);

			return Database.Query<PosOperationExport>("PosOperationExport", parameters, logger);
		}

		/// <summary>
		/// page and pageSize are sent to the procedure and also passed to ExecutePagedList; with
		/// the defaults the first call asks for page 1 with 20 rows.
		/// </summary>
		public PagedList<PosOperation> GetPagedList(int page = 1, int pageSize = 20, int? posID = null, int? operatorID = null, int? operationTypePosID = null, string searchString = null, DateTime? dueDateToFrom = null, DateTime? dueDateTo = null)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("page", page);
			parameters.Add("pageSize", pageSize);

			if (posID != null)
				parameters.Add("posID", posID);

			if (operatorID != null)
				parameters.Add("operatorID", operatorID);

			if (operationTypePosID != null)
				parameters.Add("operationTypePosID", operationTypePosID);

			if (!string.IsNullOrEmpty(searchString))
				parameters.Add("searchString", searchString);

			// Both date bounds are optional and independent, so a caller can give only a start,
			// only an end, both, or neither.
			if (dueDateToFrom != null)
				parameters.Add("dueDateToFrom", dueDateToFrom);

			if (dueDateTo != null)
				parameters.Add("dueDateTo", dueDateTo);

			return Database.ExecutePagedList<PosOperation>("PosOperationPagedList", page, pageSize, parameters, logger);
		}

		public PosOperation Get(int posOperationID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("posOperationID", Database.ForeignKeyValue(posOperationID));

			// The procedure returns two result sets: the operation header first, then its detail
			// rows.
			var multiple_result = Database.QueryMultiple<PosOperation, PosOperationDetail>("PosOperationGet", parameters, logger, 180);

			// If the header set is empty, the method returns null and the detail rows are dropped;
			// otherwise the details are attached to the first header.
			var posOperation = multiple_result.Result1.FirstOrDefault();
			if (posOperation != null)
				posOperation.PosOperationDetails = multiple_result.Result2;

			return posOperation;
		}

		public PosOperation GetCloseDetail(int posOperationID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("posOperationID", Database.ForeignKeyValue(posOperationID));

			// This follows the same two-result-set pattern as Get, but it calls the close-detail
			// procedure.
			var multiple_result = Database.QueryMultiple<PosOperation, PosOperationDetail>("PosOperationCloseDetailGet", parameters, logger, 180);

			var posOperation = multiple_result.Result1.FirstOrDefault();
			if (posOperation != null)
				posOperation.PosOperationDetails = multiple_result.Result2;

			return posOperation;
		}

		/// <summary>
		/// This lookup maps an offline ID to the stored operation's ID.
		/// </summary>
		public int? PosOperationGetIDByOfflineID(string offlineID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("OfflineID", offlineID);
			return Database.ExecuteScalar("PosOperationGetByOfflineID", parameters, logger);
		}

		/// <summary>
		/// The details are converted before the parameters are built; an operation with a null or
		/// empty detail list still sends an empty table.
		/// </summary>
		public void Insert(PosOperation posOperation)
		{
			var posOperationDetailList = CreatePosOperationDetailListParameter(posOperation.PosOperationDetails);

			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("PosID", posOperation.PosID);
			parameters.Add("PosOperationTypeID", posOperation.PosOperationTypeID);
			parameters.Add("OperatorID", posOperation.OperatorID);
			parameters.Add("PosOperationDate", posOperation.PosOperationDate);
			parameters.Add("OperationSource", posOperation.OperationSource);
			parameters.Add("AuthorizationUserID", posOperation.AuthorizationUserID);
			parameters.Add("RelateOperations", posOperation.RelateOperations);
			parameters.Add("ParentPosOperationID", posOperation.ParentPosOperationID);
			parameters.Add("OfflineID", posOperation.OfflineID);
			parameters.Add("OperationClosed", posOperation.OperationClosed);
			// The name is sent exactly as written and is bound by name to the procedure's
			// parameter, so spelling it differently would fail to match.
			parameters.Add("PosOperationDetaiList", Database.GetTableValueParameter(posOperationDetailList, "dbo.PosOperationDetailTableType"));
			// The scalar returned by the insert procedure is stored as the operation's ID, which
			// is how callers get the new key.
			var posOperationID = Database.ExecuteScalar("PosOperationInsert", parameters, logger);

			posOperation.PosOperationID = posOperationID;
		}

		/// <summary>
		/// Update sends the same fields as Insert plus PosOperationID. It writes nothing back into
		/// the object.
		/// </summary>
		public void Update(PosOperation posOperation)
		{
			var posOperationDetailList = CreatePosOperationDetailListParameter(posOperation.PosOperationDetails);

			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("PosOperationID", posOperation.PosOperationID);
			parameters.Add("PosID", posOperation.PosID);
			parameters.Add("PosOperationTypeID", posOperation.PosOperationTypeID);
			parameters.Add("OperatorID", posOperation.OperatorID);
			parameters.Add("PosOperationDate", posOperation.PosOperationDate);
			parameters.Add("OperationSource", posOperation.OperationSource);
			parameters.Add("AuthorizationUserID", posOperation.AuthorizationUserID);
			parameters.Add("RelateOperations", posOperation.RelateOperations);
			parameters.Add("ParentPosOperationID", posOperation.ParentPosOperationID);
			parameters.Add("OfflineID", posOperation.OfflineID);
			parameters.Add("OperationClosed", posOperation.OperationClosed);
			parameters.Add("PosOperationDetaiList", Database.GetTableValueParameter(posOperationDetailList, "dbo.PosOperationDetailTableType"));
			Database.Execute("PosOperationUpdate", parameters, logger, 180);
		}

		public void UpdateRelatedCoupons(int posOperationID, string relatedCoupons)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("posOperationID", posOperationID);
			parameters.Add("relatedCoupons", relatedCoupons);
			Database.Execute("PosOperationUpdateRelatedCoupons", parameters, logger, 180);
		}

		public void UpdateRelatedOperations(int posOperationID, string relatedOperations)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("posOperationID", posOperationID);
			parameters.Add("relatedOperations", relatedOperations);
			Database.Execute("PosOperationUpdateRelatedOperations", parameters, logger, 180);
		}

		/// <summary>
		/// The result is true only when the procedure returns exactly 1; for example, 0 or 2 both
		/// give false.
		/// </summary>
		public bool PdvCheckOperationQuantityInStoreOpenCloseControl(int operationTypeID, DateTime operationDate)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("operationTypeID", operationTypeID);
			parameters.Add("operationDate", operationDate);
			return Database.ExecuteScalar("PosCheckOperationQuantityInStoreOpenCloseControl", parameters, logger) == 1;
		}

		/// <summary>
		/// Returns one string per row produced by the procedure for the given close-operation list
		/// offline ID.
		/// </summary>
		public List<string> GetOperationsByCloseOperationListOfflineID(string pdvCloseOperationListOfflineID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("InstallID", installAttributes.ClientId);
			parameters.Add("PdvCloseOperationListOfflineID", pdvCloseOperationListOfflineID);
			return Database.Query<string>("PosOperationGetByCloseOperationListOfflineID", parameters, logger);
		}

		/// <summary>
		/// Rows are added by position, so the column order and types here must line up with
		/// dbo.PosOperationDetailTableType and with the argument order in Rows.Add.
		/// </summary>
		private static DataTable CreatePosOperationDetailListParameter(List<PosOperationDetail> details)
		{
			var dt = new DataTable();
			dt.Columns.Add("PosOperationDetailID", typeof(Int32));
			dt.Columns.Add("PosOperationID", typeof(Int32));
			dt.Columns.Add("PosPaymentTypeID", typeof(Int32));
			dt.Columns.Add("PosOperationValue", typeof(Double));
			dt.Columns.Add("PosOperationManualValue", typeof(Double));
			dt.Columns.Add("IsCredit", typeof(Boolean));
			dt.Columns.Add("ImediateValue", typeof(Decimal));
			dt.Columns.Add("FutureValue", typeof(Decimal));
			dt.Columns.Add("PosOperationConferredValue", typeof(Decimal));

			// A null or empty list leaves the table with all its columns and no rows, which is
			// still a valid table parameter.
			if (details != null && details.Count > 0)
			{
				foreach (var item in details)
					dt.Rows.Add(item.PosOperationDetailID, item.PosOperationID, item.PosPaymentTypeID, item.PosOperationValue, item.PosOperationManualValue, item.IsCredit, item.ImediateValue, item.FutureValue, item.PosOperationConferredValue);
			}

			return dt;
		}
	}
}
