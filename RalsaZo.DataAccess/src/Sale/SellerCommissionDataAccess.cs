/*
 * Reads and writes seller commission records for the current install by handing named database
 * commands and Dapper parameters to the Database helper. Every method first adds installID from
 * InstallAttributes.ClientId, so each read and write is scoped to that install. Optional filters
 * and fields are added only when they carry a value, so when absent they are left out of the
 * parameter set entirely. Insert writes the generated id back onto the passed object, and
 * GetFromClosing returns the commissions tied to a given closing id.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using Dapper;

namespace RalsaZo.DataAccess.Sale
{
    public class SellerCommissionDataAccess
    {

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// class Instance
        /// </summary>
        /// <param name="installAttributes"></param>
        /// <param name="logger"></param>
        public SellerCommissionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        } 

        /// <summary>
        /// Returns the unpaged export rows for whatever filters are supplied. Each null filter is
        /// left out of the parameters, and an empty search term counts the same as null, so calling
        /// it with no arguments sends only installID. Each range bound is sent on its own, so a
        /// caller may pass only a lower or only an upper bound.
        /// </summary>
        public List<SellerCommissionExport> Export(string searchTerm = null, int? employeeID = null, decimal? commissionFrom = null, decimal? commissionTo = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? closingDateFrom = null, DateTime? closingDateTo = null, bool? isClosed = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            if(!string.IsNullOrEmpty(searchTerm))
                parameters.Add("SearchTerm", searchTerm);

            if (employeeID.HasValue)
                parameters.Add("EmployeeID", employeeID);

            if (commissionFrom.HasValue)
                parameters.Add("CommissionFrom", commissionFrom);
            if (commissionTo.HasValue)
                parameters.Add("CommissionTo", commissionTo);

            if (issueDateFrom.HasValue)
                parameters.Add("IssueDateFrom", issueDateFrom);
            if (issueDateTo.HasValue)
                parameters.Add("IssueDateTo", issueDateTo);
            if (closingDateFrom.HasValue)
                parameters.Add("ClosingDateFrom", closingDateFrom);
            if (closingDateTo.HasValue)
                parameters.Add("ClosingDateTo", closingDateTo);
            if (isClosed.HasValue)
                parameters.Add("IsClosed", isClosed);

            return Database.Query<SellerCommissionExport>("SellerCommissionExport", parameters, logger);
        }

        /// <summary>
        /// metodo para buscar a lista de DataAccess por paginação 
        /// </summary>
        public PagedList<SellerCommission> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, decimal? commissionValueFrom = null, decimal? commissionValueTo = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? closingDateFrom = null, DateTime? closingDateTo = null, int? Closing = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // page and pageSize go into the parameters and are also handed to ExecutePagedList;
            // with the defaults this asks for page 1 with 20 items per page.
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchTerm))
                parameters.Add("searchTerm", searchTerm);

            // A null nullable value prints as an empty string, so each of these checks behaves
            // like HasValue. For example, a commissionValueFrom of 10.5 prints as non-empty text
            // and is sent, while null prints as "" and is skipped.
            if (!string.IsNullOrEmpty(commissionValueFrom.ToString()))
                parameters.Add("commissionValueFrom", commissionValueFrom);

            if (!string.IsNullOrEmpty(commissionValueTo.ToString()))
                parameters.Add("commissionValueTo", commissionValueTo);

            if (!string.IsNullOrEmpty(issueDateFrom.ToString()))
                 parameters.Add("issueDateFrom", issueDateFrom);

            if (!string.IsNullOrEmpty(issueDateTo.ToString()))
                parameters.Add("issueDateTo", issueDateTo);

            if (!string.IsNullOrEmpty(closingDateFrom.ToString()))
                parameters.Add("closingDateFrom", closingDateFrom);

            if (!string.IsNullOrEmpty(closingDateTo.ToString()))
                parameters.Add("closingDateTo", closingDateTo);

            // Closing is checked with HasValue directly and sent as closing only when given.
            if (Closing.HasValue)
                parameters.Add("closing", Closing);

            return Database.ExecutePagedList<SellerCommission>("SellerCommissionPagedList", page, pageSize, parameters, logger);




        }

        /// <summary>
        /// method to Get DataAccess
        /// </summary>
        public SellerCommission Get(int sellerCommissionID)
        { 
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("sellerCommissionID", sellerCommissionID);

            // Looks up one commission by id within the install through QuerySingleOrDefault.
            return Database.QuerySingleOrDefault<SellerCommission>("SellerCommissionGet", parameters, logger);
        }

        /// <summary>
        /// method to List DataAccess
        /// </summary>
        public List<SellerCommission> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            // Sends no paging or filter parameters, only installID, so the whole set for the
            // install comes back in one list.
            return Database.Query<SellerCommission>("SellerCommissionList", parameters, logger);
        }

        /// <summary>
        ///  method to Insert DataAccess
        /// </summary>
        public void Insert(SellerCommission sellerCommission)
        {
            var parameters = new DynamicParameters();

            // These fields are sent on every insert. observation, saleOrderID and couponID follow
            // only when present; when absent they are not in the parameter set.
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("employeeID", sellerCommission.EmployeeID);
            parameters.Add("issueDate", sellerCommission.IssueDate);
            parameters.Add("sellerCommissionType", sellerCommission.CommissionType);
            parameters.Add("saleValue", sellerCommission.SaleValue);
            parameters.Add("commission", sellerCommission.Commission);
            parameters.Add("commissionValue", sellerCommission.CommissionValue);
            
            if(!string.IsNullOrEmpty(sellerCommission.Observation))
                parameters.Add("observation", sellerCommission.Observation);

            
            if (sellerCommission.SaleOrderSummary != null)
            {
                // The check is on the text of the summary object itself, while the value sent is
                // its SaleOrderID.
                if (!string.IsNullOrEmpty(sellerCommission.SaleOrderSummary.ToString()))
                {
                    parameters.Add("saleOrderID", sellerCommission.SaleOrderSummary.SaleOrderID);
                }
            }

            // couponID is sent when CouponID is set, or when a CouponSummary exists whose CouponID
            // prints as non-empty text. When both are present the directly set CouponID wins, so
            // CouponID 12 with a summary holding 30 sends 12.
            if (sellerCommission.CouponSummary != null || sellerCommission.CouponID != null)
            {
                if (sellerCommission.CouponID != null || !string.IsNullOrEmpty(sellerCommission.CouponSummary.CouponID.ToString()))
                {
                    parameters.Add("couponID", sellerCommission.CouponID != null? sellerCommission.CouponID : sellerCommission.CouponSummary.CouponID);
                }
            }

            // The scalar from the insert command becomes the new SellerCommissionID, so the caller
            // sees the id on the same object after the call.
            sellerCommission.SellerCommissionID = Database.ExecuteScalar("SellerCommissionInsert", parameters, logger);
        }

        /// <summary>
        ///  method to Update DataAccess
        /// </summary>
        public void Update(SellerCommission sellerCommission)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            // sellerCommissionID picks the row to change; apart from it, the core fields match
            // Insert except that no commission type is sent here.
            parameters.Add("sellerCommissionID", sellerCommission.SellerCommissionID);
            parameters.Add("employeeID", sellerCommission.EmployeeID);
            parameters.Add("issueDate", sellerCommission.IssueDate);
            parameters.Add("saleValue", sellerCommission.SaleValue);
            parameters.Add("commission", sellerCommission.Commission);
            parameters.Add("commissionValue", sellerCommission.CommissionValue);



            // The closing id and closing date are sent only when set, so an update without them
            // leaves both parameters out of the set.
            if (sellerCommission.SellerCommissionClosingID != null)
                parameters.Add("sellerCommissionClosingID", sellerCommission.SellerCommissionClosingID);

            if (!string.IsNullOrEmpty(sellerCommission.ClosingDate.ToString()))
                parameters.Add("closingDate", sellerCommission.ClosingDate);

            if (!string.IsNullOrEmpty(sellerCommission.Observation))
                parameters.Add("observation", sellerCommission.Observation);

            if (sellerCommission.SaleOrderSummary != null)
            {
                // This check tests the text of SaleOrderID itself rather than of the whole summary
                // as Insert does.
                if (!string.IsNullOrEmpty(sellerCommission.SaleOrderSummary.SaleOrderID.ToString()))
                {
                    parameters.Add("saleOrderID", sellerCommission.SaleOrderSummary.SaleOrderID);
                }
            }

            // Same coupon rule as Insert: a directly set CouponID takes precedence over the one in
            // CouponSummary.
            if (sellerCommission.CouponSummary != null || sellerCommission.CouponID != null)
            {
                if (sellerCommission.CouponID != null || !string.IsNullOrEmpty(sellerCommission.CouponSummary.CouponID.ToString()))
                {
                    parameters.Add("couponID", sellerCommission.CouponID != null ? sellerCommission.CouponID : sellerCommission.CouponSummary.CouponID);
                }
            }

            Database.Execute("SellerCommissionUpdate", parameters, logger);
        }

        /// <summary>
        /// method to Delete DataAccess
        /// </summary>
        public void Delete(int sellerCommissionID)
        {

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // Removes the commission with this id, scoped to the install through installID.
            parameters.Add("sellerCommissionID", sellerCommissionID);


            Database.Execute("SellerCommissionDelete", parameters, logger); 
        }

        /// <summary>
        /// Lists the commissions linked to the given closing id within the install.
        /// </summary>
        public List<SellerCommission> GetFromClosing(int sellerCommissionClosingID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SellerCommissionClosingID", sellerCommissionClosingID);

            return Database.Query<SellerCommission>("SellerCommissionGetFromClosing", parameters, logger);

        }

    }
}
