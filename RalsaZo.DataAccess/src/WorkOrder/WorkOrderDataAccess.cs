/*
 * Reads and writes work orders through named stored procedures called by Dapper, scoped to the
 * current install by the ClientId in installAttributes. Each public method builds a
 * DynamicParameters bag, hands it with the shared logger to the static Database helper, and
 * returns the mapped models or nothing. Get rebuilds a full work order graph from fourteen result
 * sets by matching IDs in memory, and GetPagedList turns flat paged rows plus a separate invoice
 * set into WorkOrder objects. Insert and Update send items and installments as table-valued
 * parameters built by the two private DataTable builders, and they add client fields by the same
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Person;
using RalsaZo.Models.WorkOrder;
using RalsaZo.Utils;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.WorkOrder
{
    /// <summary>
    /// Holds no state beyond the two injected dependencies, so one instance can serve any number of
    /// calls; each method opens its own procedure call through Database.
    /// </summary>
    public class WorkOrderDataAccess
    {
        /// <summary>
        /// Source of the install scope and of the current time: every public method sends
        /// installAttributes.ClientId (as installID, or InstallId in UpdateStatus), and Bill,
        /// Cancel and Finish take their default dates from GetNow.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed unchanged into every Database call made by this class.
        /// </summary>
        private readonly ILogger logger;

        public WorkOrderDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns a single WorkOrderSummary for the ID within the current install, or the type's
        /// default (null) when the procedure returns no row.
        /// </summary>
        public Models.WorkOrder.WorkOrderSummary GetSummary(int workOrderID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("workOrderID", workOrderID);

            return Database.QuerySingleOrDefault<WorkOrderSummary>("WorkOrderSummaryGet", param, logger);
        }
        /// <summary>
        /// The search term is sent as given, null and empty included, so any matching rule lives in
        /// WorkOrderListSummary.
        /// </summary>
        public List<Models.WorkOrder.WorkOrderSummary> ListWorkOrderSummary(string searchTerm)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("searchTerm", searchTerm);

            return Database.Query<WorkOrderSummary>("WorkOrderListSummary", param, logger);
        }

        /// <summary>
        /// Every argument is sent, even null strings, so the procedure gets all six filters on each
        /// call; the invoice number is a non-nullable int, so 0 is sent when the caller passes 0.
        /// </summary>
        public List<WorkOrderSummary> ListSummaryByClientInvoice(string clientName, DateTime issueDate, int invoiceNumber, string invoiceSerie, string clientCpfCnpj)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("installID", installAttributes.ClientId);
            parms.Add("ClientName", clientName);
            parms.Add("IssueDate", issueDate);
            parms.Add("InvoiceNumber", invoiceNumber);
            parms.Add("InvoiceSerie", invoiceSerie);
            parms.Add("ClientCpfCnpj", clientCpfCnpj);
            return Database.Query<WorkOrderSummary>("WorkOrderSummaryListByClientInvoice", parms, logger);
        }

        /// <summary>
        /// Loads the work order and its related data in one procedure call, then links the pieces
        /// in memory; returns null when the first result set is empty.
        /// </summary>
        public Models.WorkOrder.WorkOrder Get(int workOrderID)
        {

            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("workOrderID", workOrderID);

            // The type list fixes the order in which WorkOrderGet's result sets are read, so
            // Result1 to Result14 map to these fourteen types in this order; ClientAddress appears
            // twice, as the chosen address (Result3) and the client's address list (Result11).
            var result = Database.QueryMultiple<Models.WorkOrder.WorkOrder, Client, ClientAddress, PaymentType, PaymentCondition, Employee, WorkOrderItem, Models.Catalog.Item, ItemUnit, WorkOrderInstallment, ClientAddress, ItemImage, Billet, PartnerTransaction>("WorkOrderGet", param, logger, 180);
            var wo = result.Result1.FirstOrDefault();

            // Returning here skips all linking, so callers must check for null before touching
            // Client, Items or Installments.
            if (wo == null)
                return null;

            wo.Client = result.Result2.FirstOrDefault();
            wo.ClientAddress = result.Result3.FirstOrDefault();
            // Payment types, payment conditions, catalog items and units stay local; they are only
            // used as lookup tables for the loops below.
            var paymentTypeList = result.Result4;
            var paymentConditionList = result.Result5;
            wo.Seller = result.Result6.FirstOrDefault();
            wo.Items = result.Result7;
            var itemList = result.Result8;
            var itemUnitList = result.Result9;
            wo.Installments = result.Result10;
            // Without a client there is nowhere to store the address list, so Result11 is dropped;
            // an empty Result11 is swapped for a fresh empty list.
            if (wo.Client != null)
                wo.Client.ClientAddressList = (result.Result11.Count > 0 ? result.Result11 : new List<ClientAddress>());
            var itemImages = result.Result12;

            // Each work order item gets the first catalog item with the same ItemID, e.g. an item
            // line with ItemID 7 picks the first row of itemList whose ItemID is 7.
            foreach (var soit in wo.Items)
            {
                soit.Item = itemList.Where(x => x.ItemID == soit.ItemID).FirstOrDefault();
                // The chained assignment sets the same unit object on the work order item and on
                // its catalog item, found by the line's ItemUnitID.
                soit.ItemUnit = soit.Item.ItemUnit = itemUnitList.Where(x => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();
            }

            // Billets are matched to installments by WorkOrderInstallmentID; when the billet set
            // is empty, each installment keeps whatever Billet it was loaded with.
            var billet = result.Result13;
            foreach (var soi in wo.Installments)
            {
                soi.PaymentType = paymentTypeList.FirstOrDefault(x => x.PaymentTypeID == soi.PaymentTypeID);
                soi.PaymentCondition = paymentConditionList.FirstOrDefault(x => x.PaymentConditionID == soi.PaymentConditionID);
                if (billet != null && billet.Count > 0)
                {
                    soi.Billet = billet.FirstOrDefault(x => x.WorkOrderInstallmentID == soi.WorkOrderInstallmentID);
                }
                // A QR image is made only for a billet that has a Url, by passing the Url with 160
                // and 160 to BarcodeHelper.GetBase64QRcode and storing the result on the billet.
                if (soi.Billet != null && !string.IsNullOrEmpty(soi.Billet.Url))
                {
                    soi.Billet.QRcode = BarcodeHelper.GetBase64QRcode(soi.Billet.Url, 160, 160);
                }
            }
                

            var ptTypes = result.Result14;
            // Partner transactions are linked only when the set has rows; an installment with no
            // match gets null because FirstOrDefault finds nothing.
            if (ptTypes != null && ptTypes.Count > 0)
            {
                foreach (var currentInstallment in wo.Installments)
                {
                    currentInstallment.PartnerTransaction = ptTypes.Where(x => x.WorkOrderInstallmentID == currentInstallment.WorkOrderInstallmentID)
                        .FirstOrDefault();
                }
            }

            // Catalog items get their unit again by their own ItemUnitID, which may differ from
            // the unit chosen on the work order line, and receive every image whose ItemID
            // matches, giving an empty list when none do.
            foreach (var it in itemList)
            {
                it.ItemUnit = itemUnitList.Where(x => x.ItemUnitID == it.ItemUnitID).FirstOrDefault();
                

                it.ItemImageList = itemImages.Where(x => x.ItemID == it.ItemID).ToList();

            }

            return wo;
        }

        /// <summary>
        /// Returns every work order row that WorkOrderList yields for the install, with no paging
        /// or filters.
        /// </summary>
        public List<Models.WorkOrder.WorkOrder> List()
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);

            return Database.Query<Models.WorkOrder.WorkOrder>("WorkOrderList", param, logger);
        }

        /// <summary>
        /// Pages through work orders with many optional filters and returns a PagedList of light
        /// WorkOrder objects that carry a client stub and their invoices.
        /// </summary>
        public PagedList<Models.WorkOrder.WorkOrder> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, 
            int? status = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, 
            DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, 
            DateTime? doneDateFrom = null, DateTime? doneDateTo = null, int? sellerID = null, bool? hasInvoice = null, 
            int? invoiceNumber = null, double? minTotalValue = null, double? maxTotalValue = null, string serviceName = null, 
            int? financialStatus = null,
            DateTime? startDateFrom = null, DateTime? startDateTo = null, DateTime? endDateFrom = null, DateTime? endDateTo = null, DateTime? calendarDateFrom = null, DateTime? calendarDateTo = null, bool? isDelayed = null,
            int? sortType = null, bool? isCanceled = null)
        {
            // page and pageSize are sent to the procedure and also passed to QueryPagedList below,
            // so both sides use the same values.
            DynamicParameters parms = new DynamicParameters();
            parms.Add("installID", installAttributes.ClientId);
            parms.Add("page", page);
            parms.Add("pageSize", pageSize);

            // Each filter is added only when it holds a value, so an unset filter is left out of
            // the call rather than sent as null; strings count as unset when null or empty.
            if (!string.IsNullOrEmpty(searchTerm))
                parms.Add("SearchTerm", searchTerm);

            if (status.HasValue)
                parms.Add("status", status);

            if (!string.IsNullOrEmpty(officialName))
                parms.Add("officialName", officialName);

            if (issueDateFrom.HasValue)
                parms.Add("issueDateFrom", issueDateFrom);

            if (issueDateTo.HasValue)
                parms.Add("issueDateTo", issueDateTo);

            if (billingDateFrom.HasValue)
                parms.Add("billingDateFrom", billingDateFrom);

            if (billingDateTo.HasValue)
                parms.Add("billingDateTo", billingDateTo);

            if (cancelDateFrom.HasValue)
                parms.Add("cancelDateFrom", cancelDateFrom);

            if (cancelDateTo.HasValue)
                parms.Add("cancelDateTo", cancelDateTo);

            if (doneDateFrom.HasValue)
                parms.Add("doneDateFrom", doneDateFrom);

            if (doneDateTo.HasValue)
                parms.Add("doneDateTo", doneDateTo);

            if (startDateFrom.HasValue)
                parms.Add("startDateFrom", startDateFrom);

            if (startDateTo.HasValue)
                parms.Add("startDateTo", startDateTo);

            if (endDateFrom.HasValue)
                parms.Add("endDateFrom", endDateFrom);

            if (endDateTo.HasValue)
                parms.Add("endDateTo", endDateTo);

            // A sellerID of 0 is treated as unset, so sellerID 0 and null give the same query.
            if (sellerID.HasValue && sellerID.Value != 0)
                parms.Add("sellerID", sellerID);
            
            if (hasInvoice.HasValue)
                parms.Add("hasInvoice", hasInvoice);

            if (invoiceNumber.HasValue)
                parms.Add("invoiceNumber", invoiceNumber);

            if (minTotalValue.HasValue)
                parms.Add("minTotalValue", minTotalValue);

            if (maxTotalValue.HasValue)
                parms.Add("maxTotalValue", maxTotalValue);

            if (!string.IsNullOrEmpty(serviceName))
                parms.Add("serviceName", serviceName);

            // Like sellerID, financialStatus 0 is left out, so it cannot be used as a filter
            // value.
            if (financialStatus.HasValue && financialStatus.Value != 0)
                parms.Add("financialStatus", financialStatus);

            if (calendarDateFrom.HasValue)
                parms.Add("calendarDateFrom", calendarDateFrom);

            if (calendarDateTo.HasValue)
                parms.Add("calendarDateTo", calendarDateTo);

            if (isDelayed.HasValue)
                parms.Add("isDelayed", isDelayed);

            if (isCanceled.HasValue)
                parms.Add("isCanceled", isCanceled);

            if (sortType.HasValue)
                parms.Add("sortType", sortType);


            // WorkOrderPagedList yields two sets: the page of flat records plus a total count in
            // Result1, and the invoices for those records in Result2.
            var list = Database.QueryPagedList<WorkOrderPagedListRecord, Invoice>("WorkOrderPagedList", page, pageSize, parms, logger, 180);

            var records = list.Result1;
            var invoices = list.Result2;

            // Invoices are attached by comparing each invoice's OriginKey with the record's
            // WorkOrderID; a record with no match ends up with an empty list.
            foreach (var item in records.Items)
            {
                if (item.InvoiceList == null)
                    item.InvoiceList = new List<Invoice>();

                item.InvoiceList = invoices.Where(x => x.OriginKey == item.WorkOrderID).ToList();
            }

            var result = new List<Models.WorkOrder.WorkOrder>();

            // Each flat record becomes a WorkOrder whose Client is a new object built from the
            // record's own client columns, so no separate client lookup is done.
            foreach (var r in records.Items)
            {
                result.Add(new Models.WorkOrder.WorkOrder
                {
                    WorkOrderID = r.WorkOrderID,
                    Status = r.Status,
                    IssueDate = r.IssueDate,
                    DoneDate = r.DoneDate,
                    BillingDate = r.BillingDate,
                    CancelDate = r.CancelDate,
                    StartDate = r.StartDate,
                    EndDate = r.EndDate,
                    ClientID = r.ClientID,
                    Total = r.Total,
                    WorkOrderBalance = r.WorkOrderBalance,
                    Client = new Client
                    {
                        ClientID = r.ClientID,
                        OfficialName = r.OfficialName,
                        PersonEntityType = r.PersonEntityType,
                        Cpf = r.Cpf,
                        DocumentNumber = r.DocumentNumber,
                        Cnpj = r.Cnpj,
                        Ie = r.Ie
                    },
                    InNfe = r.InNfe,
                    InNfce = r.InNfce,
                    InCfe = r.InCfe,
                    InNFse = r.InNFse,
                    InvoiceList = r.InvoiceList,
                    FinancialStatus = r.FinancialStatus
                });
            }

            // TotalItems comes from the procedure, not from result.Count, so the caller can
            // compute the page count across all matches.
            return new PagedList<Models.WorkOrder.WorkOrder>(page, pageSize, records.TotalItems, result);
        }

        /// <summary>
        /// Creates a work order with its items and installments in one procedure call, then writes
        /// the returned ID back onto the passed object.
        /// </summary>
        public void Insert(Models.WorkOrder.WorkOrder workOrder)
        {
            // Both tables are built before any scalar parameter, so the item and installment lists
            // must be filled as the builders expect before calling.
            var WorkOrderItemListParameter = CreateWorkOrderItemListParameter(workOrder.Items);
            var WorkOrderInstallmentListParameter = CreateWorkOrderInstallmentListParameter(workOrder.Installments);
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("IssueDate", workOrder.IssueDate);
            param.Add("DoneDate", workOrder.DoneDate);
            param.Add("StartDate", workOrder.StartDate);
            param.Add("EndDate", workOrder.EndDate);
            param.Add("Subtotal", workOrder.Subtotal);
            param.Add("GeneralDiscount", workOrder.GeneralDiscount);
            param.Add("GeneralDiscountPercentage", workOrder.GeneralDiscountPercentage);
            param.Add("Discount", workOrder.Discount);
            param.Add("GeneralTaxes", workOrder.GeneralTaxes);
            param.Add("Total", workOrder.Total);
            param.Add("Exchange", workOrder.Exchange);
            param.Add("FinancialOrigin", workOrder.FinancialOrigin);
            param.Add("Observation", workOrder.Observation);
            param.Add("NfeObservation", workOrder.NfeObservation);
            param.Add("NfseObservation", workOrder.NfseObservation);
            param.Add("NfceObservation", workOrder.NfceObservation);
            param.Add("SellerID", workOrder.SellerID);
            // NoClient, ClientID and most client fields are added only when present, so a work
            // order without a client leaves them out of the call.
            if (workOrder.NoClient != null)
                param.Add("NoClient", workOrder.NoClient);
            if (workOrder.Client != null && workOrder.Client.ClientID != null)
                param.Add("ClientID", workOrder.Client.ClientID);
            param.Add("ClientCode", workOrder.ClientCode);
            // With a null Client the name is sent as an empty string rather than null.
            param.Add("OfficialName", workOrder?.Client?.OfficialName ?? string.Empty);
            if (workOrder.Client != null)
                param.Add("PersonEntityType", (int)workOrder.Client.PersonEntityType);
            // The individual branch sends Cpf and DocumentNumber; any other entity type, and a
            // null Client, falls to the else branch, where every check also tests Client, so a
            // null Client adds nothing there.
            if (workOrder.Client != null && workOrder.Client.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Cpf))
                    param.Add("Cpf", workOrder.Client.Cpf);

                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.DocumentNumber))
                    param.Add("DocumentNumber", workOrder.Client.DocumentNumber);

            }
            else
            {
                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Cnpj))
                    param.Add("Cnpj", workOrder.Client.Cnpj);
                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Ie))
                    param.Add("Ie", workOrder.Client.Ie);

                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Im))
                    param.Add("Im", workOrder.Client.Im);
            }

            // A client with no IcmsContributorTypeID is sent 3 in its place; with no client, the
            // parameter is left out.
            if (workOrder.Client != null)
                param.Add("IcmsContributorTypeID", workOrder.Client.IcmsContributorTypeID ?? 3);


            if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Phone))
                param.Add("Phone", workOrder.Client.Phone);


            if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Email))
                param.Add("Email", workOrder.Client.Email);

            // When an address is given, all its fields are sent, including null ones; when it is
            // null, none are sent.
            if (workOrder.ClientAddress != null)
            {
                param.Add("ClientAddressID", workOrder.ClientAddress.ClientAddressID);
                param.Add("Address", workOrder.ClientAddress.Address);
                param.Add("Number", workOrder.ClientAddress.Number);
                param.Add("Complement", workOrder.ClientAddress.Complement);
                param.Add("District", workOrder.ClientAddress.District);
                param.Add("City", workOrder.ClientAddress.City);
                param.Add("State", workOrder.ClientAddress.State);
                param.Add("Country", workOrder.ClientAddress.Country);
                param.Add("Zipcode", workOrder.ClientAddress.Zipcode);
                param.Add("CityIbgeCode", workOrder.ClientAddress.CityIbgeCode);
                param.Add("StateIbgeCode", workOrder.ClientAddress.StateIbgeCode);
            }

            // The guarantee period and its name are sent independently, each only when present.
            if (workOrder.GuaranteePeriod != null)
            {
                param.Add("GuaranteePeriod", workOrder.GuaranteePeriod.Value);
            }

            if (!string.IsNullOrEmpty(workOrder.GuaranteePeriodName))
            {
                param.Add("GuaranteePeriodName", workOrder.GuaranteePeriodName);
            }

            // The type names must match table types in the database; the DataTable columns from
            // the builders below must line up with them.
            param.Add("WorkOrderItemList", Database.GetTableValueParameter(WorkOrderItemListParameter, "dbo.WorkOrderItemTableType"));
            param.Add("WorkOrderInstallmentList", Database.GetTableValueParameter(WorkOrderInstallmentListParameter, "dbo.WorkOrderInstallmentTableType"));

            // The scalar returned by WorkOrderInsert is stored as the new WorkOrderID, so the
            // caller reads the ID from the same object after the call.
            var result = Database.ExecuteScalar("WorkOrderInsert", param, logger);
            workOrder.WorkOrderID = result;
        }

        /// <summary>
        /// Sends the same parameter set as Insert plus WorkOrderID, by the same presence rules, so
        /// a field added to one method needs the same change in the other.
        /// </summary>
        public void Update(Models.WorkOrder.WorkOrder workOrder)
        {
            var WorkOrderItemListParameter = CreateWorkOrderItemListParameter(workOrder.Items);
            var WorkOrderInstallmentListParameter = CreateWorkOrderInstallmentListParameter(workOrder.Installments);
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            // Identifies the row to change; the items and installments tables carry their own
            // WorkOrderID columns from the models.
            param.Add("WorkOrderID", workOrder.WorkOrderID);
            param.Add("IssueDate", workOrder.IssueDate);
            param.Add("DoneDate", workOrder.DoneDate);
            param.Add("StartDate", workOrder.StartDate);
            param.Add("EndDate", workOrder.EndDate);
            param.Add("Subtotal", workOrder.Subtotal);
            param.Add("GeneralDiscount", workOrder.GeneralDiscount);
            param.Add("GeneralDiscountPercentage", workOrder.GeneralDiscountPercentage);
            param.Add("Discount", workOrder.Discount);
            param.Add("GeneralTaxes", workOrder.GeneralTaxes);
            param.Add("Total", workOrder.Total);
            param.Add("Exchange", workOrder.Exchange);
            param.Add("FinancialOrigin", workOrder.FinancialOrigin);
            param.Add("Observation", workOrder.Observation);
            param.Add("NfeObservation", workOrder.NfeObservation);
            param.Add("NfseObservation", workOrder.NfseObservation);
            param.Add("NfceObservation", workOrder.NfceObservation);
            param.Add("SellerID", workOrder.SellerID);
            if (workOrder.NoClient != null)
                param.Add("NoClient", workOrder.NoClient);

            if (workOrder.Client != null && workOrder.Client.ClientID != null)
                param.Add("ClientID", workOrder.Client.ClientID);

            param.Add("ClientCode", workOrder.ClientCode);
            param.Add("OfficialName", workOrder?.Client?.OfficialName ?? string.Empty);
            if (workOrder.Client != null)
                param.Add("PersonEntityType", (int)workOrder.Client.PersonEntityType);

            if (workOrder.Client != null && workOrder.Client.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Cpf))
                    param.Add("Cpf", workOrder.Client.Cpf);

                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.DocumentNumber))
                    param.Add("DocumentNumber", workOrder.Client.DocumentNumber);

            }
            else
            {
                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Cnpj))
                    param.Add("Cnpj", workOrder.Client.Cnpj);
                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Ie))
                    param.Add("Ie", workOrder.Client.Ie);

                if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Im))
                    param.Add("Im", workOrder.Client.Im);
            }

            if (workOrder.Client != null)
                param.Add("IcmsContributorTypeID", workOrder.Client.IcmsContributorTypeID ?? 3);


            if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Phone))
                param.Add("Phone", workOrder.Client.Phone);

            if (workOrder.Client != null && !string.IsNullOrEmpty(workOrder.Client.Email))
                param.Add("Email", workOrder.Client.Email);

            if (workOrder.ClientAddress != null)
            {
                param.Add("ClientAddressID", workOrder.ClientAddress.ClientAddressID);
                param.Add("Address", workOrder.ClientAddress.Address);
                param.Add("Number", workOrder.ClientAddress.Number);
                param.Add("Complement", workOrder.ClientAddress.Complement);
                param.Add("District", workOrder.ClientAddress.District);
                param.Add("City", workOrder.ClientAddress.City);
                param.Add("State", workOrder.ClientAddress.State);
                param.Add("Country", workOrder.ClientAddress.Country);
                param.Add("Zipcode", workOrder.ClientAddress.Zipcode);
                param.Add("CityIbgeCode", workOrder.ClientAddress.CityIbgeCode);
                param.Add("StateIbgeCode", workOrder.ClientAddress.StateIbgeCode);
            }

            if (workOrder.GuaranteePeriod != null)
            {
                param.Add("GuaranteePeriod", workOrder.GuaranteePeriod.Value);
            }

            if (!string.IsNullOrEmpty(workOrder.GuaranteePeriodName))
            {
                param.Add("GuaranteePeriodName", workOrder.GuaranteePeriodName);
            }

            param.Add("WorkOrderItemList", Database.GetTableValueParameter(WorkOrderItemListParameter, "dbo.WorkOrderItemTableType"));
            param.Add("WorkOrderInstallmentList", Database.GetTableValueParameter(WorkOrderInstallmentListParameter, "dbo.WorkOrderInstallmentTableType"));

            // Returns nothing; the caller gets no count of changed rows.
            Database.Execute("WorkOrderUpdate", param, logger, 180);
        }

        /// <summary>
        /// Deletes by ID within the current install.
        /// </summary>
        public void Delete(int workOrderID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);
            Database.Execute("WorkOrderDelete", param, logger, 180);
        }

        /// <summary>
        /// Changes only the observation text; null is sent as given.
        /// </summary>
        public void UpdateObservation(int workOrderID, string observation)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);
            param.Add("Observation", observation);

            Database.Execute("WorkOrderUpdateObservation", param, logger, 180);
        }

        /// <summary>
        /// Bills a work order and returns the billets the procedure yields; NfOnly is passed
        /// straight through.
        /// </summary>
        public List<Models.Financial.Billet> Bill(int workOrderID, DateTime? billingDate = null, bool NfOnly = false)
        {
            // A missing billing date becomes installAttributes.GetNow(), so the date is set on
            // this side, not by the database.
            if (!billingDate.HasValue)
                billingDate = installAttributes.GetNow();

            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);
            param.Add("BillingDate", billingDate);
            param.Add("NfOnly", NfOnly);

            return Database.Query<Models.Financial.Billet>("WorkOrderBill", param, logger);
        }

        /// <summary>
        /// Reads the billets of one work order without billing it.
        /// </summary>
        public List<Models.Financial.Billet> GetBillets(int workOrderID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);

            return Database.Query<Models.Financial.Billet>("WorkOrderGetBillets", param, logger);
        }

        /// <summary>
        /// Cancels a work order, stamping the cancel date from installAttributes.GetNow(); the
        /// other arguments shape the call only when non-null.
        /// </summary>
        public void Cancel(int workOrderID, decimal? cancelValue, bool? payed, int? paymentTypeID, int? stockLocationID, DateTime? eventDate)
        {
            // CancelDate is always the current time, even when eventDate is given; eventDate is
            // sent as its own parameter.
            DateTime cn = installAttributes.GetNow();
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);
            param.Add("CancelDate", cn);

            // Each nullable argument is added only when set, so for example a null cancelValue
            // leaves CancelValue out of the call.
            if (cancelValue != null)
                param.Add("CancelValue", cancelValue);

            if(eventDate != null)
                param.Add("EventDate", eventDate);

            if (payed != null)
                param.Add("Payed", payed);

            if (paymentTypeID != null)
                param.Add("PaymentTypeID", paymentTypeID);

            Database.Execute("WorkOrderCancel", param, logger, 180);

        }

        /// <summary>
        /// Replaces the client data stored on a work order; personEntityType picks which document
        /// fields are sent.
        /// </summary>
        public void UpdateClientInfo(int workOrderID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);
            param.Add("ClientID", clientID);
            param.Add("OfficialName", officialName);
            param.Add("PersonEntityType", personEntityType);

            // Value 1 sends Cpf and DocumentNumber; any other value sends Cnpj and Ie; in both
            // branches an empty string is left out.
            if (personEntityType == 1)
            {
                if (!string.IsNullOrEmpty(cpf))
                    param.Add("Cpf", cpf);
                if (!string.IsNullOrEmpty(documentNumber))
                    param.Add("DocumentNumber", documentNumber);

            }
            else
            {
                if (!string.IsNullOrEmpty(cnpj))
                    param.Add("Cnpj", cnpj);
                if (!string.IsNullOrEmpty(ie))
                    param.Add("Ie", ie);
            }



            // Suframa is sent for any entity type when non-empty.
            if (!string.IsNullOrEmpty(suframa))
                param.Add("Suframa", suframa);


            Database.Execute("WorkOrderUpdateClientInfo", param, logger, 180);
        }

        /// <summary>
        /// clientAddress is dereferenced for every field, so it must not be null; all its fields
        /// are sent, null ones included, to WorkOrderUpdateBillingAddress.
        /// </summary>
        public void UpdateClientAddress(int workOrderID, ClientAddress clientAddress)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);
            param.Add("ClientAddressID", clientAddress.ClientAddressID);
            param.Add("Address", clientAddress.Address);
            param.Add("Number", clientAddress.Number);
            param.Add("Complement", clientAddress.Complement);
            param.Add("District", clientAddress.District);
            param.Add("City", clientAddress.City);
            param.Add("State", clientAddress.State);
            param.Add("Country", clientAddress.Country);
            param.Add("Zipcode", clientAddress.Zipcode);
            param.Add("CityIbgeCode", clientAddress.CityIbgeCode);
            param.Add("StateIbgeCode", clientAddress.StateIbgeCode);

            Database.Execute("WorkOrderUpdateBillingAddress", param, logger, 180);
        }

        /// <summary>
        /// Builds the rows for dbo.WorkOrderItemTableType, one row per item, ordered by each item's
        /// Order.
        /// </summary>
        private DataTable CreateWorkOrderItemListParameter(List<WorkOrderItem> Items)
        {
            // Sorting first makes row order follow Order, e.g. items with Order 3, 1, 2 become
            // rows in the order 1, 2, 3.
            Items = Items.OrderBy(x => x.Order).ToList();
            var dataTable = new DataTable();
            dataTable.Columns.Add("WorkOrderItemID", typeof(int));
            dataTable.Columns.Add("WorkOrderID", typeof(int));
            dataTable.Columns.Add("Amount", typeof(decimal));
            dataTable.Columns.Add("Value", typeof(decimal));
            dataTable.Columns.Add("Discount", typeof(decimal));
            dataTable.Columns.Add("Subtotal", typeof(decimal));
            dataTable.Columns.Add("Total", typeof(decimal));
            dataTable.Columns.Add("DiscountPercentage", typeof(decimal));
            dataTable.Columns.Add("ApplyDiscountPercentage", typeof(bool));
            dataTable.Columns.Add("Cost", typeof(decimal));
            dataTable.Columns.Add("GTIN", typeof(string));
            dataTable.Columns.Add("ItemID", typeof(int));
            dataTable.Columns.Add("ItemUnitID", typeof(int));
            dataTable.Columns.Add("ItemUnitName", typeof(string));
            dataTable.Columns.Add("ItemDescription", typeof(string));
            dataTable.Columns.Add("Code", typeof(string));
            dataTable.Columns.Add("Observation", typeof(string));
            dataTable.Columns.Add("Order", typeof(int));

            // An empty list gives a table with columns and no rows, which is still sent as the
            // table parameter.
            if (Items != null && Items.Count > 0)
                foreach (var item in Items)
                {
                    // Rows.Add fills columns by position, so the value order must match the
                    // Columns.Add order above; GTIN falls back to the catalog item's BarCode when
                    // null, Code takes BarCode, ItemDescription takes the item's Name and
                    // ItemUnitName takes the unit's Code.
                    dataTable.Rows.Add(item.WorkOrderItemID, item.WorkOrderID, item.Amount, item.Value, item.Discount, item.Subtotal, item.Total, item.DiscountPercentage,
                        item.ApplyDiscountPercentage, item.Item.Cost, item.GTIN ?? item.Item.BarCode, item.ItemID, item.ItemUnitID, item.ItemUnit.Code, item.Item.Name, 
                        item.Item.BarCode, item.Observation, item.Order);
                }

            return dataTable;
        }

        /// <summary>
        /// Builds the rows for dbo.WorkOrderInstallmentTableType, keeping the installments in list
        /// order.
        /// </summary>
        private DataTable CreateWorkOrderInstallmentListParameter(List<WorkOrderInstallment> Installments)
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("WorkOrderInstallmentID", typeof(int));
            dataTable.Columns.Add("WorkOrderID", typeof(int));
            dataTable.Columns.Add("Date", typeof(DateTime));
            dataTable.Columns.Add("WorkOrderValue", typeof(decimal));
            dataTable.Columns.Add("Value", typeof(decimal));
            dataTable.Columns.Add("InstallmentNumber", typeof(int));
            dataTable.Columns.Add("InstallmentCount", typeof(int));
            dataTable.Columns.Add("Description", typeof(string));
            dataTable.Columns.Add("PaymentTypeID", typeof(int));
            dataTable.Columns.Add("PaymentConditionID", typeof(int));
            dataTable.Columns.Add("PaymentGuid", typeof(long));
            dataTable.Columns.Add("IsAccepted", typeof(bool));
            dataTable.Columns.Add("ToProtest", typeof(bool));
            dataTable.Columns.Add("DaysToProtest", typeof(int));

            // A null or empty list gives a table with no rows.
            if (Installments != null && Installments.Count > 0)
                foreach (var item in Installments)
                {
                    // Values are positional, as in the item builder, so a new column needs its
                    // value inserted at the same position here.
                    dataTable.Rows.Add(item.WorkOrderInstallmentID, item.WorkOrderID, item.Date, item.WorkOrderValue, item.Value,
                        item.InstallmentNumber, item.InstallmentCount, item.Description, item.PaymentTypeID, item.PaymentConditionID, item.PaymentGuid,
                        item.IsAccepted, item.ToProtest, item.DaysToProtest);
                }

            return dataTable;
        }

        /// <summary>
        /// Returns export rows for the filters given; unlike GetPagedList it has no paging and
        /// sends sellerID 0 as a value.
        /// </summary>
        public List<Models.WorkOrder.WorkOrderExport> Export(string searchTerm = null,
            int? statusID = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null,
            DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null,
            DateTime? doneDateFrom = null, DateTime? doneDateTo = null, int? sellerID = null)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
                parms.Add("SearchTerm", searchTerm);

            // Filters are added only when non-null, or for strings when non-empty; the status
            // filter is sent as statusID here rather than status.
            if (statusID != null)
                parms.Add("statusID", statusID);

            if (!string.IsNullOrEmpty(officialName))
                parms.Add("officialName", officialName);

            if (issueDateFrom != null)
                parms.Add("issueDateFrom", issueDateFrom);

            if (issueDateTo != null)
                parms.Add("issueDateTo", issueDateTo);

            if (billingDateFrom != null)
                parms.Add("billingDateFrom", billingDateFrom);

            if (billingDateTo != null)
                parms.Add("billingDateTo", billingDateTo);

            if (cancelDateFrom != null)
                parms.Add("cancelDateFrom", cancelDateFrom);

            if (cancelDateTo != null)
                parms.Add("cancelDateTo", cancelDateTo);

            // The done-date bounds are sent under the names deliveryDateFrom and deliveryDateTo.
            if (doneDateFrom != null)
                parms.Add("deliveryDateFrom", doneDateFrom);

            if (doneDateTo != null)
                parms.Add("deliveryDateTo", doneDateTo);

            if (sellerID != null)
                parms.Add("sellerID", sellerID);

            return Database.Query<WorkOrderExport>("WorkOrderExport", parms, logger);
        }

        /// <summary>
        /// Finds one summary by client code, narrowed by document and order ID only when those are
        /// non-empty; returns null when no row matches.
        /// </summary>
        public Models.WorkOrder.WorkOrderSummary GetSummaryByClientCode(string clientCode, string clientDocument = null, string orderID = null)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("clientCode", clientCode);

            if (!string.IsNullOrEmpty(clientDocument))
                param.Add("clientDocument", clientDocument);

            if (!string.IsNullOrEmpty(orderID))
                param.Add("orderID", orderID);
            

            return Database.QuerySingleOrDefault<WorkOrderSummary>("WorkOrderSummaryGetByClientCode", param, logger);
        }

        /// <summary>
        /// Sets the status of the work order whose ID is passed as saleOrderId; the enum value is
        /// handed to Dapper as given.
        /// </summary>
        public void UpdateStatus(int saleOrderId, WorkOrderStatusEnum statusId)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("InstallId", installAttributes.ClientId);
            param.Add("WorkOrderId", saleOrderId);
            param.Add("WorkOrderStatusId", statusId);
            
            Database.Execute("WorkOrderUpdateStatus", param, logger, 180);
        }

        /// <summary>
        /// Marks a work order done; a missing doneDate becomes installAttributes.GetNow().
        /// </summary>
        public void Finish(int workOrderID, DateTime? doneDate = null)
        {
            if (!doneDate.HasValue)
                doneDate = installAttributes.GetNow();

            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("WorkOrderID", workOrderID);
            param.Add("DoneDate", doneDate);
            

            Database.Execute("WorkOrderFinish", param, logger, 180);
        }
    }
}
