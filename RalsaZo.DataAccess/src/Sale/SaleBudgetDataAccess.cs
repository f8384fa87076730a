/*
 * Reads and writes sale budgets through named database commands, with Dapper parameters scoped to
 * the current installation. Get loads one budget with its client, addresses, seller, items,
 * catalog data and installments as sixteen result sets, then links them in memory by ID.
 * GetPagedList, List and Export add only the filters the caller supplies. Insert and Update
 * flatten a whole budget, turning its item and installment lists into DataTables sent as
 * table-valued parameters. The narrower Update* methods and Cancel change single parts of an
 * existing budget.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Sale
{
	using Catalog = RalsaZo.Models.Catalog;
	using Financial = RalsaZo.Models.Financial;
	using Person = RalsaZo.Models.Person;

	/// <summary>
	/// Each public method adds installAttributes.ClientId as "installID", so every read and write
	/// is scoped to one installation.
	/// </summary>
	public class SaleBudgetDataAccess
	{
		/// <summary>
		/// Supplies the installation ID for every command and the current time used by Cancel.
		/// </summary>
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public SaleBudgetDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		public SaleBudget Get(int saleBudgetID)
		{
			var paramters = new DynamicParameters();

			paramters.Add("installID", installAttributes.ClientId);
			paramters.Add("saleBudgetID", saleBudgetID);

			// The generic arguments list the result sets in the order the command returns them.
			// The same ClientAddress type appears three times, so billing (Result3), delivery
			// (Result4) and the client's full address list (Result15) are told apart only by
			// position.
			var result = Database.QueryMultiple<SaleBudget,
				Person.Client,
				Person.ClientAddress,
				Person.ClientAddress,
				Financial.PaymentType,
				Financial.PaymentCondition,
				Person.Employee,
				SaleBudgetItem,
				Catalog.Item,
				Catalog.ItemGrid,
				Catalog.Color,
				Catalog.Size,
				RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit,
				SaleBudgetInstallment,
				Person.ClientAddress,
				Catalog.ItemImage>
				("SaleBudgetGet", paramters, logger, 180);

			// If the first result set is empty the budget is not found and null is returned before
			// any linking.
			var saleBudget = result.Result1.FirstOrDefault();

			if (saleBudget == null)
				return null;

			saleBudget.Client = result.Result2.FirstOrDefault();

			saleBudget.BillingAddress = result.Result3.FirstOrDefault();
			saleBudget.DeliveryAddress = result.Result4.FirstOrDefault();

			// The payment type and condition lists are only used to fill each installment's
			// objects below.
			var paymentTypeList = result.Result5;
			var paymentConditionList = result.Result6;
			saleBudget.Seller = result.Result7.FirstOrDefault();
			saleBudget.Items = result.Result8;

			// The catalog lists are linked to each other first, grids to colors and sizes and
			// items to units and images, so that the budget items assigned later carry fully built
			// Item and ItemGrid objects.
			var itemsList = result.Result9;
			var itemGridList = result.Result10;
			var colorList = result.Result11;
			var sizeList = result.Result12;
			var itemUnitList = result.Result13;

			saleBudget.Installments = result.Result14;

            // Each installment is matched by ID; if no row in the list matches, PaymentType or
            // PaymentCondition stays null.
            foreach(var installment in saleBudget.Installments)
            {
                installment.PaymentType = paymentTypeList.FirstOrDefault(x => x.PaymentTypeID == installment.PaymentTypeID);
                installment.PaymentCondition = paymentConditionList.FirstOrDefault(x => x.PaymentConditionID == installment.PaymentConditionID);

            }
            
            // Client addresses are attached only when a client row came back; budgets without a
            // client leave Result15 unused.
            if (saleBudget.Client != null)
				saleBudget.Client.ClientAddressList = result.Result15;

			var itemImageList = result.Result16;

			foreach (var ig in itemGridList)
			{
				ig.Color = colorList.Where(x => x.ColorID == ig.ColorID).FirstOrDefault();
				ig.Size = sizeList.Where(x => x.SizeID == ig.SizeID).FirstOrDefault();
			}

			foreach (var it in itemsList)
			{
				it.ItemUnit = itemUnitList.Where(x => x.ItemUnitID == it.ItemUnitID).FirstOrDefault();
				// Images are grouped per item, so an item with no matching image gets an empty
				// list, not null.
				it.ItemImageList = itemImageList.Where(x => x.ItemID == it.ItemID).ToList();
			}

			// Warnings apply only while the budget has no sale order (SaleOrderID 0) and is not
			// Finalizado. Once either holds, every item's HasWarnings is false.
			var canWarning = saleBudget.SaleOrderID == 0
				&& saleBudget.Status != SaleBudgetStatusEnum.Finalizado;

			foreach (var soit in saleBudget.Items)
			{
				soit.Item = itemsList.Where(x => x.ItemID == soit.ItemID).FirstOrDefault();
				// This also sets the unit on the shared catalog Item, replacing the one set from
				// the item's own ItemUnitID above. Budget items with the same ItemID share one
				// Item object, so the last budget item processed sets its unit.
				soit.ItemUnit = soit.Item.ItemUnit = itemUnitList.Where(x => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();
				soit.ItemGrid = itemGridList.Where(x => x.ItemGridID == soit.ItemGridID).FirstOrDefault();

				// The warning flags a mismatch between the stored grid choice and the item's
				// InGrid setting. For example, ItemGridID 0 with InGrid true warns, ItemGridID 5
				// with InGrid false warns, and ItemGridID 5 with InGrid true does not.
				soit.HasWarnings = canWarning &&
					(
					(soit.ItemGridID == 0 && soit.Item.InGrid) // Item em grade, item simples
					|| (soit.ItemGridID > 0 && !soit.Item.InGrid)); // Item simples, item em grade
			}

			return saleBudget;
		}

		/// <summary>
		/// Returns the rows for the installation with no filters or paging; related objects are not
		/// linked as in Get.
		/// </summary>
		public List<SaleBudget> List()
		{
			var paramters = new DynamicParameters();

			paramters.Add("installID", installAttributes.ClientId);

			return Database.Query<SaleBudget>("SaleBudgetList", paramters, logger);
		}

        /// <summary>
        /// Each optional filter is sent only when it has a value, so the command receives just the
        /// filters in use. Page and pageSize are always sent and are also passed to
        /// ExecutePagedList.
        /// </summary>
        public PagedList<SaleBudget> GetPagedList(
            int page = 1,
            int pageSize = 20,
            string searchTerm = null,
            int? status = null,
            string officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? orderingDateFrom = null,
            DateTime? orderingDateTo = null,
            DateTime? cancelDateFrom = null,
            DateTime? cancelDateTo = null,
            DateTime? deliveryDateFrom = null,
            DateTime? deliveryDateTo = null,
			DateTime? expirationDateFrom = null,
			DateTime? expirationDateTo = null,
			int? sellerID = null,
            double? minTotalValue = null,
            double? maxTotalValue = null,
            string productName = null
            )
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // An empty string counts as no search, the same as null.
            if (!string.IsNullOrEmpty(searchTerm))
                parameters.Add("SearchTerm", searchTerm);

            if (status.HasValue)
                parameters.Add("status", status);

            if (!string.IsNullOrEmpty(officialName))
                parameters.Add("officialName", officialName);

            if (issueDateFrom.HasValue)
                parameters.Add("issueDateFrom", issueDateFrom);
            if (issueDateTo.HasValue)
                parameters.Add("issueDateTo", issueDateTo);

            if (orderingDateFrom.HasValue)
                parameters.Add("orderingDateFrom", orderingDateFrom);
            if (orderingDateTo.HasValue)
                parameters.Add("orderingDateTo", orderingDateTo);

            if (cancelDateFrom.HasValue)
                parameters.Add("cancelDateFrom", cancelDateFrom);
            if (cancelDateTo.HasValue)
                parameters.Add("cancelDateTo", cancelDateTo);

            if (deliveryDateFrom.HasValue)
                parameters.Add("deliveryDateFrom", deliveryDateFrom);
            if (deliveryDateTo.HasValue)
                parameters.Add("deliveryDateTo", deliveryDateTo);

			if (expirationDateFrom.HasValue)
				parameters.Add("expirationDateFrom", expirationDateFrom);

			if (expirationDateTo.HasValue)
				parameters.Add("expirationDateTo", expirationDateTo);

			// Unlike Export, a sellerID of 0 is treated like null here and no seller filter is
			// sent.
			if (sellerID != null && sellerID != 0)
                parameters.Add("sellerID", sellerID);

            if (minTotalValue.HasValue)
                parameters.Add("minTotalValue", minTotalValue);

            if (maxTotalValue.HasValue)
                parameters.Add("maxTotalValue", maxTotalValue);

            if (!string.IsNullOrEmpty(productName))
                parameters.Add("productName", productName);

            // Each flat record holds budget and client columns side by side; the loop below splits
            // them into a SaleBudget with a nested Client.
            var result = Database.ExecutePagedList<SaleBudgetPagedListRecord>("SaleBudgetPagedList", page, pageSize, parameters, logger);

            List<SaleBudget> salebudgets = new List<SaleBudget>();

            foreach (var item in result.Items)
            {
                // Only the listed fields are filled. Items, installments, addresses and seller
                // stay unset, and the Client object holds only identity and document fields.
                salebudgets.Add(new SaleBudget()
                {
                    SaleBudgetID = item.SaleBudgetID,
                    Status = item.Status,
                    IssueDate = item.IssueDate,
                    DeliveryDate = item.DeliveryDate,
                    OrderingDate = item.OrderingDate,
                    CancelDate = item.CancelDate,
                    ExpirationDate = item.ExpirationDate,
                    ClientID = item.ClientID,
                    Total = item.Total,
                    Client = new Person.Client()
                    {
                        ClientID = item.ClientID,
                        OfficialName = item.OfficialName,
                        PersonEntityType = item.PersonEntityType,
                        Cpf = item.Cpf,
                        DocumentNumber = item.DocumentNumber,
                        Cnpj = item.Cnpj,
                        Ie = item.Ie,
                    }
                });
            }

            // TotalItems comes from the paged result, so callers can compute the page count even
            // though only one page of records is returned.
            return new PagedList<SaleBudget>(page, pageSize, result.TotalItems, salebudgets);
        }

        /// <summary>
        /// The item and installment DataTables are built first, because
        /// CreateSaleBudgetItemListParameter reads each item's ItemUnit and Item. Those objects
        /// must be set on every item before Insert is called.
        /// </summary>
        public void Insert(SaleBudget sale)
		{
			var saleBudgetItemListData = CreateSaleBudgetItemListParameter(sale.Items);
			var saleBudgetInstallmentListData = CreateSaleBudgetInstallmentListParameter(sale.Installments);

			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);


			parameters.Add("IssueDate", sale.IssueDate);
			parameters.Add("DeliveryDate", sale.DeliveryDate);
			parameters.Add("ExpirationDate", sale.ExpirationDate);

			parameters.Add("Subtotal", sale.Subtotal);
			parameters.Add("Shipping", sale.Shipping);
			parameters.Add("GeneralDiscount", sale.GeneralDiscount);
			parameters.Add("GeneralDiscountPercentage", sale.GeneralDiscountPercentage);
			parameters.Add("Discount", sale.Discount);
			parameters.Add("GeneralTaxes", sale.GeneralTaxes);
			parameters.Add("Total", sale.Total);
			parameters.Add("Observation", sale.Observation);
			parameters.Add("SellerID", sale.SellerID);

			// NoClient, ClientID and the client fields are added only when present, so a budget
			// with no client sends just an empty OfficialName.
			if (sale.NoClient != null)
				parameters.Add("NoClient", sale.NoClient);

			if (sale.Client != null && sale.Client.ClientID != null)
				parameters.Add("ClientID", sale.Client.ClientID);

			parameters.Add("OfficialName", sale?.Client?.OfficialName ?? string.Empty);

			if (sale.Client != null)
				parameters.Add("PersonEntityType", (int)sale.Client.PersonEntityType);

			// When Client is null the else branch still runs, but its own null checks add nothing.
			// Individuals send Cpf and DocumentNumber; any other entity type sends Cnpj and Ie.
			if (sale.Client != null && sale.Client.PersonEntityType == Person.PersonEntityTypesEnum.Individual)
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cpf))
					parameters.Add("Cpf", sale.Client.Cpf);

				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.DocumentNumber))
					parameters.Add("DocumentNumber", sale.Client.DocumentNumber);
			}
			else
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cnpj))
					parameters.Add("Cnpj", sale.Client.Cnpj);

				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Ie))
					parameters.Add("Ie", sale.Client.Ie);
			}

			// An unset IcmsContributorTypeID is sent as 3.
			if (sale.Client != null)
				parameters.Add("IcmsContributorTypeID", sale.Client.IcmsContributorTypeID ?? 3);

			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Phone))
				parameters.Add("Phone", sale.Client.Phone);

			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Email))
				parameters.Add("Email", sale.Client.Email);

			// Each address is sent as separate columns plus its ClientAddressID. If an address is
			// null, none of its fields are sent.
			if (sale.BillingAddress != null)
			{
				parameters.Add("BillingAddressID", sale.BillingAddress.ClientAddressID);
				parameters.Add("BillingAddress", sale.BillingAddress.Address);
				parameters.Add("BillingNumber", sale.BillingAddress.Number);
				parameters.Add("BillingComplement", sale.BillingAddress.Complement);
				parameters.Add("BillingDistrict", sale.BillingAddress.District);
				parameters.Add("BillingCity", sale.BillingAddress.City);
				parameters.Add("BillingState", sale.BillingAddress.State);
				parameters.Add("BillingCountry", sale.BillingAddress.Country);
				parameters.Add("BillingZipcode", sale.BillingAddress.Zipcode);
				parameters.Add("BillingCityIbgeCode", sale.BillingAddress.CityIbgeCode);
				parameters.Add("BillingStateIbgeCode", sale.BillingAddress.StateIbgeCode);
			}

			if (sale.DeliveryAddress != null)
			{
				parameters.Add("DeliveryAddressID", sale.DeliveryAddress.ClientAddressID);
				parameters.Add("DeliveryAddress", sale.DeliveryAddress.Address);
				parameters.Add("DeliveryNumber", sale.DeliveryAddress.Number);
				parameters.Add("DeliveryComplement", sale.DeliveryAddress.Complement);
				parameters.Add("DeliveryDistrict", sale.DeliveryAddress.District);
				parameters.Add("DeliveryCity", sale.DeliveryAddress.City);
				parameters.Add("DeliveryState", sale.DeliveryAddress.State);
				parameters.Add("DeliveryCountry", sale.DeliveryAddress.Country);
				parameters.Add("DeliveryZipcode", sale.DeliveryAddress.Zipcode);
				parameters.Add("DeliveryCityIbgeCode", sale.DeliveryAddress.CityIbgeCode);
				parameters.Add("DeliveryStateIbgeCode", sale.DeliveryAddress.StateIbgeCode);
			}


			// The two lists are sent as table-valued parameters named after the database table
			// types. An empty or null list still sends a table with the columns and no rows.
			parameters.Add("SaleBudgetItemList", Database.GetTableValueParameter(saleBudgetItemListData, "dbo.SaleBudgetItemTableType"));
			parameters.Add("SaleBudgetInstallmentList", Database.GetTableValueParameter(saleBudgetInstallmentListData, "dbo.SaleBudgetInstallmentTableType"));

			// The scalar result is taken as the new budget's ID and written back to the passed
			// object, so the caller can use it after Insert returns.
			var saleId = Database.ExecuteScalar("SaleBudgetInsert", parameters, logger);

			sale.SaleBudgetID = saleId;
		}

		/// <summary>
		/// Same parameter building as Insert, plus SaleBudgetID to pick the row. The full current
		/// item and installment lists are sent each time.
		/// </summary>
		public void Update(SaleBudget sale)
		{
			var saleBudgetItemListData = CreateSaleBudgetItemListParameter(sale.Items);
			var saleBudgetInstallmentListData = CreateSaleBudgetInstallmentListParameter(sale.Installments);

			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);

			parameters.Add("SaleBudgetID", sale.SaleBudgetID);

			parameters.Add("IssueDate", sale.IssueDate);
			parameters.Add("DeliveryDate", sale.DeliveryDate);
			parameters.Add("ExpirationDate", sale.ExpirationDate);

			parameters.Add("Subtotal", sale.Subtotal);
			parameters.Add("Shipping", sale.Shipping);
			parameters.Add("GeneralDiscount", sale.GeneralDiscount);
			parameters.Add("GeneralDiscountPercentage", sale.GeneralDiscountPercentage);
			parameters.Add("Discount", sale.Discount);
			parameters.Add("GeneralTaxes", sale.GeneralTaxes);
			parameters.Add("Total", sale.Total);
			parameters.Add("Observation", sale.Observation);
			parameters.Add("SellerID", sale.SellerID);

			if (sale.NoClient != null)
				parameters.Add("NoClient", sale.NoClient);

			if (sale.Client != null && sale.Client.ClientID != null)
				parameters.Add("ClientID", sale.Client.ClientID);

			parameters.Add("OfficialName", sale?.Client?.OfficialName ?? string.Empty);

			if (sale.Client != null)
				parameters.Add("PersonEntityType", (int)sale.Client.PersonEntityType);

			if (sale.Client != null && sale.Client.PersonEntityType == Person.PersonEntityTypesEnum.Individual)
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cpf))
					parameters.Add("Cpf", sale.Client.Cpf);

				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.DocumentNumber))
					parameters.Add("DocumentNumber", sale.Client.DocumentNumber);
			}
			else
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cnpj))
					parameters.Add("Cnpj", sale.Client.Cnpj);

				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Ie))
					parameters.Add("Ie", sale.Client.Ie);
			}

			if (sale.Client != null)
				parameters.Add("IcmsContributorTypeID", sale.Client.IcmsContributorTypeID ?? 3);

			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Phone))
				parameters.Add("Phone", sale.Client.Phone);

			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Email))
				parameters.Add("Email", sale.Client.Email);

			if (sale.BillingAddress != null)
			{
				parameters.Add("BillingAddressID", sale.BillingAddress.ClientAddressID);
				parameters.Add("BillingAddress", sale.BillingAddress.Address);
				parameters.Add("BillingNumber", sale.BillingAddress.Number);
				parameters.Add("BillingComplement", sale.BillingAddress.Complement);
				parameters.Add("BillingDistrict", sale.BillingAddress.District);
				parameters.Add("BillingCity", sale.BillingAddress.City);
				parameters.Add("BillingState", sale.BillingAddress.State);
				parameters.Add("BillingCountry", sale.BillingAddress.Country);
				parameters.Add("BillingZipcode", sale.BillingAddress.Zipcode);
				parameters.Add("BillingCityIbgeCode", sale.BillingAddress.CityIbgeCode);
				parameters.Add("BillingStateIbgeCode", sale.BillingAddress.StateIbgeCode);
			}

			if (sale.DeliveryAddress != null)
			{
				parameters.Add("DeliveryAddressID", sale.DeliveryAddress.ClientAddressID);
				parameters.Add("DeliveryAddress", sale.DeliveryAddress.Address);
				parameters.Add("DeliveryNumber", sale.DeliveryAddress.Number);
				parameters.Add("DeliveryComplement", sale.DeliveryAddress.Complement);
				parameters.Add("DeliveryDistrict", sale.DeliveryAddress.District);
				parameters.Add("DeliveryCity", sale.DeliveryAddress.City);
				parameters.Add("DeliveryState", sale.DeliveryAddress.State);
				parameters.Add("DeliveryCountry", sale.DeliveryAddress.Country);
				parameters.Add("DeliveryZipcode", sale.DeliveryAddress.Zipcode);
				parameters.Add("DeliveryCityIbgeCode", sale.DeliveryAddress.CityIbgeCode);
				parameters.Add("DeliveryStateIbgeCode", sale.DeliveryAddress.StateIbgeCode);
			}

			parameters.Add("SaleBudgetItemList", Database.GetTableValueParameter(saleBudgetItemListData, "dbo.SaleBudgetItemTableType"));
			parameters.Add("SaleBudgetInstallmentList", Database.GetTableValueParameter(saleBudgetInstallmentListData, "dbo.SaleBudgetInstallmentTableType"));

			Database.Execute("SaleBudgetUpdate", parameters, logger, 180);
		}

		/// <summary>
		/// Filters are sent only when supplied, like GetPagedList, but without paging, productName
		/// or value range. The status filter is sent as "statusID". A sellerID of 0 is still sent
		/// here, because only HasValue is checked.
		/// </summary>
		public List<SaleBudgetExport> Export(
			string searchTerm = null,
			int? statusID = null,
			string officialName = null,
			DateTime? issueDateFrom = null,
			DateTime? issueDateTo = null,
			DateTime? orderingDateFrom = null,
			DateTime? orderingDateTo = null,
			DateTime? cancelDateFrom = null,
			DateTime? cancelDateTo = null,
			DateTime? deliveryDateFrom = null,
			DateTime? deliveryDateTo = null,
			DateTime? expirationDateFrom = null,
			DateTime? expirationDateTo = null,
			int? sellerID = null
			)
		{
			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);

			if (!string.IsNullOrEmpty(searchTerm))
				parameters.Add("SearchTerm", searchTerm);

			if (statusID.HasValue)
				parameters.Add("statusID", statusID);

			if (!string.IsNullOrEmpty(officialName))
				parameters.Add("officialName", officialName);

			if (issueDateFrom.HasValue)
				parameters.Add("issueDateFrom", issueDateFrom);
			if (issueDateTo.HasValue)
				parameters.Add("issueDateTo", issueDateTo);

			if (orderingDateFrom.HasValue)
				parameters.Add("orderingDateFrom", orderingDateFrom);
			if (orderingDateTo.HasValue)
				parameters.Add("orderingDateTo", orderingDateTo);

			if (cancelDateFrom.HasValue)
				parameters.Add("cancelDateFrom", cancelDateFrom);
			if (cancelDateTo.HasValue)
				parameters.Add("cancelDateTo", cancelDateTo);

			if (deliveryDateFrom.HasValue)
				parameters.Add("deliveryDateFrom", deliveryDateFrom);
			if (deliveryDateTo.HasValue)
				parameters.Add("deliveryDateTo", deliveryDateTo);

			if (expirationDateFrom.HasValue)
				parameters.Add("expirationDateFrom", expirationDateFrom);
			if (expirationDateTo.HasValue)
				parameters.Add("expirationDateTo", expirationDateTo);

			if (sellerID.HasValue)
				parameters.Add("sellerID", sellerID);

			return Database.Query<SaleBudgetExport>("SaleBudgetExport", parameters, logger);
		}

		/// <summary>
		/// The cancel date comes from installAttributes.GetNow(), not from the caller, so it
		/// follows the installation's clock.
		/// </summary>
		public void Cancel(int saleBudgetID)
		{
			var now = installAttributes.GetNow();

			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("SaleBudgetID", saleBudgetID);
			parameters.Add("CancelDate", now);

			Database.Execute("SaleBudgetCancel", parameters, logger, 180);
		}

		/// <summary>
		/// personEntityType 1 sends Cpf and DocumentNumber; any other value sends Cnpj and Ie.
		/// Empty strings are left out, and Suframa is sent only when non-empty.
		/// </summary>
		public void UpdateClientInfo(int saleBudgetID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
		{
			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("SaleBudgetID", saleBudgetID);
			parameters.Add("ClientID", clientID);
			parameters.Add("OfficialName", officialName);
			parameters.Add("PersonEntityType", personEntityType);

			if (personEntityType == 1)
			{
				if (!string.IsNullOrEmpty(cpf))
					parameters.Add("Cpf", cpf);

				if (!string.IsNullOrEmpty(documentNumber))
					parameters.Add("DocumentNumber", documentNumber);
			}
			else
			{
				if (!string.IsNullOrEmpty(cnpj))
					parameters.Add("Cnpj", cnpj);

				if (!string.IsNullOrEmpty(ie))
					parameters.Add("Ie", ie);
			}

			if (!string.IsNullOrEmpty(suframa))
				parameters.Add("Suframa", suframa);

			Database.Execute("SaleBudgetUpdateClientInfo", parameters, logger, 180);
		}

		/// <summary>
		/// Observation is sent as given, including null or empty.
		/// </summary>
		public void UpdateObservation(int saleBudgetID, string observation)
		{
			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("SaleBudgetID", saleBudgetID);
			parameters.Add("Observation", observation);

			Database.Execute("SaleBudgetUpdateObservation", parameters, logger, 180);
		}

		/// <summary>
		/// billingAddress must not be null, since each of its fields is read. All eleven fields are
		/// sent whatever their values.
		/// </summary>
		public void UpdateBillingAddress(int saleBudgetID, Person.ClientAddress billingAddress)
		{
			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("SaleBudgetID", saleBudgetID);

			parameters.Add("BillingAddressID", billingAddress.ClientAddressID);
			parameters.Add("BillingAddress", billingAddress.Address);
			parameters.Add("BillingNumber", billingAddress.Number);
			parameters.Add("BillingComplement", billingAddress.Complement);
			parameters.Add("BillingDistrict", billingAddress.District);
			parameters.Add("BillingCity", billingAddress.City);
			parameters.Add("BillingState", billingAddress.State);
			parameters.Add("BillingCountry", billingAddress.Country);
			parameters.Add("BillingZipcode", billingAddress.Zipcode);
			parameters.Add("BillingCityIbgeCode", billingAddress.CityIbgeCode);
			parameters.Add("BillingStateIbgeCode", billingAddress.StateIbgeCode);

			Database.Execute("SaleBudgetUpdateBillingAddress", parameters, logger, 180);
		}

		/// <summary>
		/// deliveryAddress must not be null, since each of its fields is read. It mirrors
		/// UpdateBillingAddress with Delivery-prefixed names.
		/// </summary>
		public void UpdateDeliveryAddress(int saleBudgetID, Person.ClientAddress deliveryAddress)
		{
			var parameters = new DynamicParameters();

			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("SaleBudgetID", saleBudgetID);

			parameters.Add("DeliveryAddressID", deliveryAddress.ClientAddressID);
			parameters.Add("DeliveryAddress", deliveryAddress.Address);
			parameters.Add("DeliveryNumber", deliveryAddress.Number);
			parameters.Add("DeliveryComplement", deliveryAddress.Complement);
			parameters.Add("DeliveryDistrict", deliveryAddress.District);
			parameters.Add("DeliveryCity", deliveryAddress.City);
			parameters.Add("DeliveryState", deliveryAddress.State);
			parameters.Add("DeliveryCountry", deliveryAddress.Country);
			parameters.Add("DeliveryZipcode", deliveryAddress.Zipcode);
			parameters.Add("DeliveryCityIbgeCode", deliveryAddress.CityIbgeCode);
			parameters.Add("DeliveryStateIbgeCode", deliveryAddress.StateIbgeCode);

			Database.Execute("SaleBudgetUpdateDeliveryAddress", parameters, logger, 180);
		}

		/// <summary>
		/// Builds the rows for dbo.SaleBudgetItemTableType, sorted by Order first, so rows are
		/// added in display order. A null list stays null and yields a table with columns but no
		/// rows.
		/// </summary>
		private DataTable CreateSaleBudgetItemListParameter(List<SaleBudgetItem> Items)
		{
			Items = Items?.OrderBy(x => x.Order).ToList();

			DataTable data = new DataTable();

			// Rows.Add matches values to columns by position. Any column added, removed or moved
			// here must be mirrored in the Rows.Add call below.
			data.Columns.Add("SaleBudgetItemID", typeof(int));
			data.Columns.Add("SaleBudgetID", typeof(int));

			data.Columns.Add("Amount", typeof(decimal));
			data.Columns.Add("Value", typeof(decimal));
			data.Columns.Add("Discount", typeof(decimal));
			data.Columns.Add("Subtotal", typeof(decimal));
			data.Columns.Add("Total", typeof(decimal));
			data.Columns.Add("DiscountPercentage", typeof(decimal));
			data.Columns.Add("ApplyDiscountPercentage", typeof(bool));

			data.Columns.Add("ItemID", typeof(int));
			data.Columns.Add("DescItemUnit", typeof(string));
			data.Columns.Add("ItemGridID", typeof(int));
			data.Columns.Add("ItemUnitID", typeof(int));
			data.Columns.Add("ItemDescription", typeof(string));
			data.Columns.Add("Barcode", typeof(string));
			data.Columns.Add("InFragmentation", typeof(bool));

			data.Columns.Add("Observation", typeof(string));
			data.Columns.Add("Order", typeof(int));

			data.Columns.Add("InMoveStockComposite", typeof(bool));

			if (Items != null && Items.Count > 0)
			{
				foreach (var item in Items)
				{
					// ItemDescription joins barcode and name; for example, BarCode "789" and Name
					// "Shirt" give "789 - Shirt". DescItemUnit takes the unit's Code, so ItemUnit
					// and Item must be set on each item.
					data.Rows.Add(
							item.SaleBudgetItemID,
							item.SaleBudgetID,

							item.Amount,
							item.Value,
							item.Discount,
							item.Subtotal,
							item.Total,
							item.DiscountPercentage,
							item.ApplyDiscountPercentage,

							item.ItemID,
							item.ItemUnit.Code,
							item.ItemGridID,
							item.ItemUnitID,
							$"{item.Item.BarCode} - {item.Item.Name}",
							item.Item.BarCode,
							item.InFragmentation,

							item.Observation,
							item.Order,

							item.InMoveStockComposite
						);
				}
			}

			return data;
		}

		/// <summary>
		/// Builds the rows for dbo.SaleBudgetInstallmentTableType in the list's own order, with no
		/// sorting. A null or empty list gives a table with no rows.
		/// </summary>
		private DataTable CreateSaleBudgetInstallmentListParameter(List<SaleBudgetInstallment> Installments)
		{
			DataTable data = new DataTable();

			data.Columns.Add("SaleBudgetInstallmentID", typeof(int));
			data.Columns.Add("SaleBudgetID", typeof(int));
			data.Columns.Add("Date", typeof(DateTime));
			data.Columns.Add("SaleValue", typeof(decimal));
			data.Columns.Add("Value", typeof(decimal));
			data.Columns.Add("InstallmentNumber", typeof(int));
			data.Columns.Add("InstallmentCount", typeof(int));
			data.Columns.Add("Description", typeof(string));
			data.Columns.Add("PaymentTypeID", typeof(int));
			data.Columns.Add("PaymentConditionID", typeof(int));
			// PaymentGuid is stored in a long column, despite its name.
			data.Columns.Add("PaymentGuid", typeof(long));

			if (Installments != null && Installments.Count > 0)
			{
				foreach (var item in Installments)
				{
					// Values are matched to the columns above by position, so their order must
					// follow the column declarations.
					data.Rows.Add(
							item.SaleBudgetInstallmentID,
							item.SaleBudgetID,
							item.Date,
							item.SaleValue,
							item.Value,
							item.InstallmentNumber,
							item.InstallmentCount,
							item.Description,
							item.PaymentTypeID,
							item.PaymentConditionID,
							item.PaymentGuid
						);
				}
			}

			return data;
		}
	}
}
