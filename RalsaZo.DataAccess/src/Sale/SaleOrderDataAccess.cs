/*
 * Reads and writes sale orders by calling named stored procedures through Dapper. Each call builds
 * a DynamicParameters set that starts with the install's ClientId. Simple reads map one result set
 * straight to a model. Get and GetPagedList instead fetch several result sets in one round trip
 * and stitch them into an object graph in memory by matching ID fields. Writes that carry line
 * lists first turn them into DataTables through the private Create...Parameter helpers and send
 * them as table-valued parameters, so column order in those helpers must match the database table
 * types named beside them. Beyond its two injected references the class holds no state.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Sale
{
	/// <summary>
	/// Each public method is one stored-procedure call. No method calls another public method, so
	/// any sequence such as checking stock before billing or calling CheckIsDone after a delivery
	/// is left to the caller.
	/// </summary>
	public class SaleOrderDataAccess
	{
		/// <summary>
		/// Supplies the ClientId sent with every call, under the names installID, InstallId or
		/// installId. It also supplies GetNow, which is the only clock used here, for billing,
		/// cancelling, returns and budget conversion.
		/// </summary>
		private readonly InstallAttributes installAttributes;

		/// <summary>
		/// Handed unchanged to every Database call; the class never writes to it itself.
		/// </summary>
		private readonly ILogger logger;

		/// <summary>
		/// Both references are stored as given with no null check, so a null here only surfaces on
		/// the first method call that reads ClientId, GetNow or passes the logger.
		/// </summary>
		public SaleOrderDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		/// <summary>
		/// Looks up one order's summary by ID; the shape of the result and what counts as a match
		/// are decided by SaleOrderSummaryGet.
		/// </summary>
		public SaleOrderSummary GetSummary(int saleOrderID)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("saleOrderID", saleOrderID, null, null, null, null, null);
			return Database.QuerySingleOrDefault<SaleOrderSummary>("SaleOrderSummaryGet", dynamicParameters, logger, null);
		}

		/// <summary>
		/// searchTerm is sent exactly as received, null or empty included. GetPagedList and Export
		/// differ: they leave an empty term out entirely.
		/// </summary>
		public List<SaleOrderSummary> ListSaleOrderSummary(string searchTerm)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("searchTerm", searchTerm, null, null, null, null, null);
			return Database.Query<SaleOrderSummary>("SaleOrderListSummary", dynamicParameters, logger, null);
		}

		/// <summary>
		/// All five criteria are always added, even when null or empty, so how a missing name,
		/// serie or document is treated is up to SaleOrderSummaryListByClientInvoice.
		/// </summary>
		public List<SaleOrderSummary> ListSummaryByClientInvoice(string clientName, DateTime issueDate, int invoiceNumber, string invoiceSerie, string clientCpfCnpj)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("ClientName", clientName, null, null, null, null, null);
			dynamicParameters.Add("IssueDate", issueDate, null, null, null, null, null);
			dynamicParameters.Add("InvoiceNumber", invoiceNumber, null, null, null, null, null);
			dynamicParameters.Add("InvoiceSerie", invoiceSerie, null, null, null, null, null);
			dynamicParameters.Add("ClientCpfCnpj", clientCpfCnpj, null, null, null, null, null);
			return Database.Query<SaleOrderSummary>("SaleOrderSummaryListByClientInvoice", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Loads one order with its client, addresses, seller, lines, installments, billets,
		/// partner transactions, returns and fiscal data in a single SaleOrderGet call. It then
		/// links the pieces together in memory by ID, because the procedure returns flat lists
		/// rather than nested rows.
		/// </summary>
		public SaleOrder Get(int saleOrderID)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("saleOrderID", saleOrderID, null, null, null, null, null);
			// The 26 result sets are read by position, so this type list must follow the exact
			// order in which SaleOrderGet selects them. ClientAddress appears three times (sets 3,
			// 4 and 16) and those slots are told apart only by their place in the list.
			ResultMultiple<SaleOrder, Client, ClientAddress, ClientAddress, PaymentType, PaymentCondition, EcommerceShippingMethod, Employee, SaleOrderItem, Item, ItemGrid, Color, Size, ItemUnit, SaleOrderInstallment, ClientAddress, ItemImage, Billet, PartnerTransaction, Ncm, TaxItemType, Cest, SaleItemReturn, StockLocation, B2cSaleOrder, ItemFiscalCode> resultMultiple = Database.QueryMultiple<SaleOrder, Client, ClientAddress, ClientAddress, PaymentType, PaymentCondition, EcommerceShippingMethod, Employee, SaleOrderItem, Item, ItemGrid, Color, Size, ItemUnit, SaleOrderInstallment, ClientAddress, ItemImage, Billet, PartnerTransaction, Ncm, TaxItemType, Cest, SaleItemReturn, StockLocation, B2cSaleOrder, ItemFiscalCode>("SaleOrderGet", dynamicParameters, logger, 180);
			// Only the first row of set 1 is used. When there is none, null is returned before any
			// other set is touched, so callers must handle a missing order as null rather than an
			// exception.
			SaleOrder saleOrder = resultMultiple.Result1.FirstOrDefault();
			if (saleOrder == null)
			{
				return null;
			}
			// Single-valued children take the first row of their set or null, so an order without
			// client, addresses, shipping method or seller simply leaves those properties null.
			saleOrder.Client = resultMultiple.Result2.FirstOrDefault();
			saleOrder.BillingAddress = resultMultiple.Result3.FirstOrDefault();
			saleOrder.DeliveryAddress = resultMultiple.Result4.FirstOrDefault();
			// Payment types and conditions stay as flat lookup lists. Installments pick from them
			// further down by PaymentTypeID and PaymentConditionID, and so do returned items by
			// PaymentTypeID.
			List<PaymentType> paymentTypes = resultMultiple.Result5;
			List<PaymentCondition> paymentConditions = resultMultiple.Result6;
			saleOrder.EcommerceShippingMethod = resultMultiple.Result7.FirstOrDefault();
			saleOrder.Seller = resultMultiple.Result8.FirstOrDefault();
			saleOrder.Items = resultMultiple.Result9;
			List<Item> items = resultMultiple.Result10;
			List<ItemGrid> grids = resultMultiple.Result11;
			List<Color> colors = resultMultiple.Result12;
			List<Size> sizes = resultMultiple.Result13;
			List<ItemUnit> unitList = resultMultiple.Result14;
			saleOrder.Installments = resultMultiple.Result15;
			// Set 16 becomes the client's full address list. It is only attached when a client row
			// came back; with no client the addresses in set 16 are not attached anywhere.
			if (saleOrder.Client != null)
			{
				saleOrder.Client.ClientAddressList = ((resultMultiple.Result16.Count > 0) ? resultMultiple.Result16 : new List<ClientAddress>());
			}
			List<ItemImage> imageList = resultMultiple.Result17;
			// Grids get their Color and Size before the line loop runs, so each line's ItemGrid
			// reference already carries colour and size once it is attached below.
			foreach (ItemGrid itemGrid in grids)
			{
				itemGrid.Color = colors.Where((Color x) => x.ColorID == itemGrid.ColorID).FirstOrDefault();
				itemGrid.Size = sizes.Where((Size x) => x.SizeID == itemGrid.SizeID).FirstOrDefault();
			}
			// Warnings are only computed for orders whose status is Finalizado; for any other
			// status every line's HasWarnings ends up false.
			bool hasWarnings = saleOrder.Status == SaleOrderStatusEnum.Finalizado;
			foreach (SaleOrderItem soit in saleOrder.Items)
			{
				// Lines and their Item objects share instances. Two lines selling the same ItemID
				// point at the same Item, so anything set on soit.Item here or in the item loop
				// below is seen through both lines.
				soit.Item = items.Where((Item x) => x.ItemID == soit.ItemID).FirstOrDefault();
				soit.ItemUnit = unitList.Where((ItemUnit x) => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();
				// A grid must match on both ItemGridID and ItemID. A grid row with the right ID
				// but belonging to another item is not attached.
				soit.ItemGrid = grids.Where((ItemGrid x) => x.ItemGridID == soit.ItemGridID && x.ItemID == soit.ItemID).FirstOrDefault();
				// soit.Item is dereferenced without a check, so every line needs its Item present
				// in set 10 or this throws. Because Item objects are shared, when two lines of the
				// same item carry different FragmentationItemID values the later line's unit is
				// what remains on the Item.
				soit.Item.FragmentationItemUnit = unitList.FirstOrDefault((ItemUnit x) => x.ItemUnitID == soit.FragmentationItemID);
				soit.Item.FragmentationItemUnitID = unitList.FirstOrDefault((ItemUnit x) => x.ItemUnitID == soit.FragmentationItemID)?.ItemUnitID;
				// A line is flagged when its grid use disagrees with the item. For example,
				// ItemGridID 0 on an item with InGrid true gives a warning, and ItemGridID 12 on
				// an item with InGrid false gives one too. Lines whose grid use matches the item
				// stay clear.
				soit.HasWarnings = hasWarnings && ((soit.ItemGridID == 0 && soit.Item.InGrid) || (soit.ItemGridID > 0 && !soit.Item.InGrid));
			}
			List<Billet> billets = resultMultiple.Result18;
			// Each installment gets its payment type, payment condition and, when present, its
			// billet. Lookups with no match leave the property null.
			foreach (SaleOrderInstallment installment in saleOrder.Installments)
			{
				installment.PaymentType = paymentTypes.FirstOrDefault((PaymentType x) => x.PaymentTypeID == installment.PaymentTypeID);
				installment.PaymentCondition = paymentConditions.FirstOrDefault((PaymentCondition x) => x.PaymentConditionID == installment.PaymentConditionID);
				// The count check only skips the search when there are no billets. An installment
				// without a matching billet keeps Billet null, and the QR step below then does
				// nothing.
				if (billets != null && billets.Count > 0)
				{
					installment.Billet = billets.FirstOrDefault((Billet x) => x.SaleOrderInstallmentID == installment.SaleOrderInstallmentID);
				}
				if (installment.Billet != null && !string.IsNullOrEmpty(installment.Billet.Url))
				{
					// The QR code is rendered in memory from the billet URL at 160 by 160 and
					// stored back on the billet as a base64 string, so each Get call re-renders it
					// for every installment with a URL.
					installment.Billet.QRcode = BarcodeHelper.GetBase64QRcode(installment.Billet.Url, 160, 160);
				}
			}
			List<PartnerTransaction> partnerTransactions = resultMultiple.Result19;
			// Partner transactions are matched by their SaleOrderPaymentID against the
			// installment's SaleOrderInstallmentID. Installments with no match get null, and when
			// set 19 is empty the property is not assigned at all.
			if (partnerTransactions != null && partnerTransactions.Count > 0)
			{
				foreach (SaleOrderInstallment currentInstallment in saleOrder.Installments)
				{
					currentInstallment.PartnerTransaction = partnerTransactions.Where((PartnerTransaction x) => x.SaleOrderPaymentID == currentInstallment.SaleOrderInstallmentID).FirstOrDefault();
				}
			}
			// Fiscal lookups from sets 20 to 22 and 26 are applied per item. Set 26 is matched by
			// ItemID rather than by a code ID, so each item takes the first fiscal-code row that
			// names it.
			List<Ncm> ncms = resultMultiple.Result20;
			List<TaxItemType> taxItemTypes = resultMultiple.Result21;
			List<Cest> cests = resultMultiple.Result22;
			List<ItemFiscalCode> itemFiscalCodes = resultMultiple.Result26;
			// This loop runs after the line loop, yet its results still show on saleOrder.Items
			// because each soit.Item is the same object enriched here. Images are kept as a full
			// list per item; the other lookups take the first match or null.
			foreach (Item item in items)
			{
				item.ItemUnit = unitList.Where((ItemUnit x) => x.ItemUnitID == item.ItemUnitID).FirstOrDefault();
				item.ItemImageList = imageList.Where((ItemImage x) => x.ItemID == item.ItemID).ToList();
				item.Ncm = ncms.Where((Ncm x) => x.NcmID == item.NcmID).FirstOrDefault();
				item.TaxItemType = taxItemTypes.Where((TaxItemType x) => x.TaxItemTypeID == item.TaxItemTypeID).FirstOrDefault();
				item.Cest = cests.Where((Cest x) => x.CestID == item.CestID).FirstOrDefault();
				item.ItemFiscalCode = itemFiscalCodes.Where((ItemFiscalCode x) => x.ItemID == item.ItemID).FirstOrDefault();
			}
			// Returned items come from set 23 and are linked to the same shared Item objects.
			// Unlike order lines, a return whose item is missing from set 10 is tolerated: Item
			// stays null and its unit is skipped.
			saleOrder.ItemsDevolution = resultMultiple.Result23;
			List<StockLocation> stockLocations = resultMultiple.Result24;
			foreach (SaleItemReturn i in saleOrder.ItemsDevolution)
			{
				i.Item = items.Where((Item x) => x.ItemID == i.ItemID).FirstOrDefault();
				if (i.Item != null)
				{
					// The return's unit is taken from the item's own base ItemUnitID, not from any
					// unit stored on the return row.
					i.ItemUnit = unitList.Where((ItemUnit x) => x.ItemUnitID == i.Item.ItemUnitID).FirstOrDefault();
				}
				// Return payment type and stock location are looked up by the return's own IDs and
				// left null when absent from sets 5 and 24.
				i.ReturnPaymentType = paymentTypes.Where((PaymentType x) => x.PaymentTypeID == i.PaymentTypeID).FirstOrDefault();
				i.StockLocation = stockLocations.Where((StockLocation x) => x.StockLocationID == i.StockLocationID).FirstOrDefault();
			}
			// The B2C link is the first row of set 25 or null, so at most one B2C order is
			// attached per sale order.
			saleOrder.B2cSaleOrder = resultMultiple.Result25.FirstOrDefault();
			return saleOrder;
		}

		/// <summary>
		/// Returns every order row SaleOrderList gives for the install, mapped flat with no child
		/// objects filled.
		/// </summary>
		public List<SaleOrder> List()
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			return Database.Query<SaleOrder>("SaleOrderList", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Builds a filtered page of orders. Only filters that carry a value are sent, so the
		/// procedure sees an absent parameter rather than null for every unset filter. The flat
		/// rows come back as SaleOrderPagedListRecord and are reshaped into SaleOrder objects with
		/// a minimal Client, their invoices and any B2C link.
		/// </summary>
		public PagedList<SaleOrder> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? status = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, int? sellerID = null, bool? hasInvoice = null, int? invoiceNumber = null, double? minTotalValue = null, double? maxTotalValue = null, string productName = null, string storeName = null, bool saleType = true, int? deliveryStatus = null, int? financialStatus = null)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			// page and pageSize are sent both as procedure parameters and as arguments to
			// QueryPagedList, so the page the database returns and the metadata on the result use
			// the same numbers.
			dynamicParameters.Add("page", page, null, null, null, null, null);
			dynamicParameters.Add("pageSize", pageSize, null, null, null, null, null);
			// Strings count as unset when null or empty; nullable values count as unset when they
			// have no value.
			if (!string.IsNullOrEmpty(searchTerm))
			{
				dynamicParameters.Add("SearchTerm", searchTerm, null, null, null, null, null);
			}
			if (status.HasValue)
			{
				dynamicParameters.Add("status", status, null, null, null, null, null);
			}
			if (!string.IsNullOrEmpty(officialName))
			{
				dynamicParameters.Add("officialName", officialName, null, null, null, null, null);
			}
			if (issueDateFrom.HasValue)
			{
				dynamicParameters.Add("issueDateFrom", issueDateFrom, null, null, null, null, null);
			}
			if (issueDateTo.HasValue)
			{
				dynamicParameters.Add("issueDateTo", issueDateTo, null, null, null, null, null);
			}
			if (billingDateFrom.HasValue)
			{
				dynamicParameters.Add("billingDateFrom", billingDateFrom, null, null, null, null, null);
			}
			if (billingDateTo.HasValue)
			{
				dynamicParameters.Add("billingDateTo", billingDateTo, null, null, null, null, null);
			}
			if (cancelDateFrom.HasValue)
			{
				dynamicParameters.Add("cancelDateFrom", cancelDateFrom, null, null, null, null, null);
			}
			if (cancelDateTo.HasValue)
			{
				dynamicParameters.Add("cancelDateTo", cancelDateTo, null, null, null, null, null);
			}
			if (deliveryDateFrom.HasValue)
			{
				dynamicParameters.Add("deliveryDateFrom", deliveryDateFrom, null, null, null, null, null);
			}
			if (deliveryDateTo.HasValue)
			{
				dynamicParameters.Add("deliveryDateTo", deliveryDateTo, null, null, null, null, null);
			}
			// For sellerID, deliveryStatus and financialStatus, zero is treated like no filter. So
			// sellerID 0 returns orders of all sellers, while status 0 is still sent because
			// status only checks HasValue.
			if (sellerID.HasValue && sellerID != 0)
			{
				dynamicParameters.Add("sellerID", sellerID, null, null, null, null, null);
			}
			if (hasInvoice.HasValue)
			{
				dynamicParameters.Add("hasInvoice", hasInvoice, null, null, null, null, null);
			}
			if (invoiceNumber.HasValue)
			{
				dynamicParameters.Add("invoiceNumber", invoiceNumber, null, null, null, null, null);
			}
			if (minTotalValue.HasValue)
			{
				dynamicParameters.Add("minTotalValue", minTotalValue, null, null, null, null, null);
			}
			if (maxTotalValue.HasValue)
			{
				dynamicParameters.Add("maxTotalValue", maxTotalValue, null, null, null, null, null);
			}
			if (!string.IsNullOrEmpty(productName))
			{
				dynamicParameters.Add("productName", productName, null, null, null, null, null);
			}
			if (!string.IsNullOrEmpty(storeName))
			{
				dynamicParameters.Add("storeName", storeName, null, null, null, null, null);
			}
			// saleType is always sent, true by default, so this filter can never be switched off
			// from here, only flipped.
			dynamicParameters.Add("saleType", saleType, null, null, null, null, null);
			if (deliveryStatus.HasValue && deliveryStatus != 0)
			{
				dynamicParameters.Add("deliveryStatus", deliveryStatus, null, null, null, null, null);
			}
			if (financialStatus.HasValue && financialStatus != 0)
			{
				dynamicParameters.Add("financialStatus", financialStatus, null, null, null, null, null);
			}
			// Three result sets come back: the page of order records with its total count, the
			// invoices for those orders, and any B2C orders linked to them.
			PagedListAndResultMultiple<SaleOrderPagedListRecord, Invoice, B2cSaleOrder> pagedListAndResultMultiple = Database.QueryPagedList<SaleOrderPagedListRecord, Invoice, B2cSaleOrder>("SaleOrderPagedList", page, pageSize, dynamicParameters, logger, 180);
			PagedList<SaleOrderPagedListRecord> pagedRecords = pagedListAndResultMultiple.Result1;
			List<Invoice> invoices = pagedListAndResultMultiple.Result2;
			List<B2cSaleOrder> b2cSaleOrders = pagedListAndResultMultiple.Result3;
			// Each record's invoices are those whose OriginKey equals its SaleOrderID. The result
			// is always a list, possibly empty, and never null.
			foreach (SaleOrderPagedListRecord item in pagedRecords.Items)
			{
				if (item.InvoiceList == null)
				{
					item.InvoiceList = new List<Invoice>();
				}
				item.InvoiceList = invoices.Where((Invoice x) => x.OriginKey == item.SaleOrderID).ToList();
			}
			// index follows the position of the order just added, so saleOrders[index] is always
			// the SaleOrder built from the current record.
			List<SaleOrder> saleOrders = new List<SaleOrder>();
			int index = 0;
			foreach (SaleOrderPagedListRecord record in pagedRecords.Items)
			{
				// The Client here is built only from the record's columns (ID, name, entity type
				// and documents), so addresses, contacts and other client fields stay at their
				// defaults. Origin is cast from the record's raw value into SaleOrderOriginEnum.
				saleOrders.Add(new SaleOrder
				{
					SaleOrderID = record.SaleOrderID,
					Status = record.Status,
					IssueDate = record.IssueDate,
					DeliveryDate = record.DeliveryDate,
					BillingDate = record.BillingDate,
					CancelDate = record.CancelDate,
					ClientID = record.ClientID,
					Total = record.Total,
					ItemsToDelivery = record.ItemsToDelivery,
					ReturnedItens = record.ReturnedItens,
					OrderBalance = record.OrderBalance,
					Client = new Client
					{
						ClientID = record.ClientID,
						OfficialName = record.OfficialName,
						PersonEntityType = record.PersonEntityType,
						Cpf = record.Cpf,
						DocumentNumber = record.DocumentNumber,
						Cnpj = record.Cnpj,
						Ie = record.Ie
					},
					InNfe = record.InNfe,
					InNfce = record.InNfce,
					InCfe = record.InCfe,
					InNFse = record.InNFse,
					Origin = (SaleOrderOriginEnum)record.Origin,
					ConsignmentDate = record.ConsignmentDate,
					InvoiceList = record.InvoiceList,
					PickingOrderId = record.PickingOrderId,
					DeliveryAddressLabelHtml = record.DeliveryAddressLabelHtml,
					DeliveryStatus = record.DeliveryStatus,
					FinancialStatus = record.FinancialStatus,
					PartnerMarketplaceOrigin = record.PartnerMarketplaceOrigin
				});
				// PartnerMarketplaceID is copied only when nonzero. A record with 0 leaves the
				// SaleOrder with whatever value its own type gives by default.
				if (record.PartnerMarketplaceID != 0)
				{
					saleOrders[index].PartnerMarketplaceID = record.PartnerMarketplaceID;
				}
				index++;
			}
			// Each B2C row is attached to the order on this page whose SaleOrderID equals its
			// OrderAppID. No null check follows FirstOrDefault, so every B2C row must belong to an
			// order on the page or this throws.
			if (b2cSaleOrders != null && b2cSaleOrders.Count > 0)
			{
				foreach (B2cSaleOrder b2c in b2cSaleOrders)
				{
					saleOrders.FirstOrDefault((SaleOrder aa) => aa.SaleOrderID == b2c.OrderAppID).B2cSaleOrder = b2c;
				}
			}
			// The total count comes from the database, not from saleOrders.Count, so paging
			// metadata reflects all matching orders, not only the ones on this page.
			return new PagedList<SaleOrder>(page, pageSize, pagedRecords.TotalItems, saleOrders);
		}

		/// <summary>
		/// Saves a new order with its lines and installments in one SaleOrderInsert call. It then
		/// writes the new ID back onto the same object, so callers read sale.SaleOrderID after this
		/// returns.
		/// </summary>
		public void Insert(SaleOrder sale)
		{
			// The tables are built before any parameter. Building the line table reads Item and
			// ItemUnit on every line, so each line must already have both set.
			DataTable itemTable = CreateSaleOrderItemListParameter(sale.Items);
			DataTable installmentTable = CreateSaleOrderInstallmentListParameter(sale.Installments);
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("IssueDate", sale.IssueDate, null, null, null, null, null);
			dynamicParameters.Add("DeliveryDate", sale.DeliveryDate, null, null, null, null, null);
			dynamicParameters.Add("UseDeliveryHour", sale.UseDeliveryHour, null, null, null, null, null);
			dynamicParameters.Add("Subtotal", sale.Subtotal, null, null, null, null, null);
			dynamicParameters.Add("Shipping", sale.Shipping, null, null, null, null, null);
			dynamicParameters.Add("GeneralDiscount", sale.GeneralDiscount, null, null, null, null, null);
			dynamicParameters.Add("GeneralDiscountPercentage", sale.GeneralDiscountPercentage, null, null, null, null, null);
			dynamicParameters.Add("Discount", sale.Discount, null, null, null, null, null);
			dynamicParameters.Add("GeneralTaxes", sale.GeneralTaxes, null, null, null, null, null);
			dynamicParameters.Add("Total", sale.Total, null, null, null, null, null);
			dynamicParameters.Add("Exchange", sale.Exchange, null, null, null, null, null);
			// Origin and FinancialOrigin go in as int casts of their enum values.
			dynamicParameters.Add("Origin", (int)sale.Origin, null, null, null, null, null);
			dynamicParameters.Add("FinancialOrigin", (int)sale.FinancialOrigin, null, null, null, null, null);
			dynamicParameters.Add("Observation", sale.Observation, null, null, null, null, null);
			dynamicParameters.Add("RecipientName", sale.RecipientName, null, null, null, null, null);
			dynamicParameters.Add("IsNfeEmission", sale.IsNfeEmission, null, null, null, null, null);
			dynamicParameters.Add("NfeObservation", sale.NfeObservation, null, null, null, null, null);
			dynamicParameters.Add("NfseObservation", sale.NfseObservation, null, null, null, null, null);
			dynamicParameters.Add("NfceObservation", sale.NfceObservation, null, null, null, null, null);
			dynamicParameters.Add("TrackingCode", sale.TrackingCode, null, null, null, null, null);
			dynamicParameters.Add("EcommerceShippingMethodID", sale.EcommerceShippingMethodID, null, null, null, null, null);
			dynamicParameters.Add("SellerID", sale.SellerID, null, null, null, null, null);
			// Optional values are left out entirely when absent, so the procedure applies its own
			// defaults for them instead of receiving null.
			if (sale.NoClient.HasValue)
			{
				dynamicParameters.Add("NoClient", sale.NoClient, null, null, null, null, null);
			}
			if (sale.PickUpStore.HasValue)
			{
				dynamicParameters.Add("PickUpStore", sale.PickUpStore, null, null, null, null, null);
			}
			if (sale.Client != null && sale.Client.ClientID.HasValue)
			{
				dynamicParameters.Add("ClientID", sale.Client.ClientID, null, null, null, null, null);
			}
			dynamicParameters.Add("ClientCode", sale.ClientCode, null, null, null, null, null);
			// OfficialName is always sent: it is the client's name, or an empty string when there
			// is no client or no name.
			dynamicParameters.Add("OfficialName", sale?.Client?.OfficialName ?? string.Empty, null, null, null, null, null);
			// When the client exists, the sent PersonEntityType is the int cast of its enum.
			if (sale.Client != null)
			{
				dynamicParameters.Add("PersonEntityType", (int)sale.Client.PersonEntityType, null, null, null, null, null);
			}
			// SaleOrderConsignedId is sent only on insert; Update never sends it, so the consigned
			// link can only be set when the order is created.
			dynamicParameters.Add("SaleOrderConsignedId", sale.SaleOrderConsignedId, null, null, null, null, null);
			dynamicParameters.Add("InvoiceIssuerInstallID", sale.InvoiceIssuerInstallID, null, null, null, null, null);
			// Individual clients send only Cpf and DocumentNumber. Any other entity type sends
			// only Cnpj and Ie, so a company's Cpf is never stored through this path. Each value
			// is skipped when empty.
			if (sale.Client != null && sale.Client.PersonEntityType == PersonEntityTypesEnum.Individual)
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cpf))
				{
					dynamicParameters.Add("Cpf", sale.Client.Cpf, null, null, null, null, null);
				}
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.DocumentNumber))
				{
					dynamicParameters.Add("DocumentNumber", sale.Client.DocumentNumber, null, null, null, null, null);
				}
			}
			else
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cnpj))
				{
					dynamicParameters.Add("Cnpj", sale.Client.Cnpj, null, null, null, null, null);
				}
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Ie))
				{
					dynamicParameters.Add("Ie", sale.Client.Ie, null, null, null, null, null);
				}
			}
			if (sale.Client != null)
			{
				// The ICMS contributor type falls back to 3 when the client has none. No value is
				// sent at all when there is no client.
				dynamicParameters.Add("IcmsContributorTypeID", sale.Client.IcmsContributorTypeID.GetValueOrDefault(3), null, null, null, null, null);
			}
			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Phone))
			{
				dynamicParameters.Add("Phone", sale.Client.Phone, null, null, null, null, null);
			}
			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Email))
			{
				dynamicParameters.Add("Email", sale.Client.Email, null, null, null, null, null);
			}
			// The chosen ClientAddressID is sent along with a copy of every address field, so the
			// order keeps its own address text even if the client's address changes later. With no
			// address object, none of these parameters are added.
			if (sale.BillingAddress != null)
			{
				dynamicParameters.Add("BillingAddressID", sale.BillingAddress.ClientAddressID, null, null, null, null, null);
				dynamicParameters.Add("BillingAddress", sale.BillingAddress.Address, null, null, null, null, null);
				dynamicParameters.Add("BillingNumber", sale.BillingAddress.Number, null, null, null, null, null);
				dynamicParameters.Add("BillingComplement", sale.BillingAddress.Complement, null, null, null, null, null);
				dynamicParameters.Add("BillingDistrict", sale.BillingAddress.District, null, null, null, null, null);
				dynamicParameters.Add("BillingCity", sale.BillingAddress.City, null, null, null, null, null);
				dynamicParameters.Add("BillingState", sale.BillingAddress.State, null, null, null, null, null);
				dynamicParameters.Add("BillingCountry", sale.BillingAddress.Country, null, null, null, null, null);
				dynamicParameters.Add("BillingZipcode", sale.BillingAddress.Zipcode, null, null, null, null, null);
				dynamicParameters.Add("BillingCityIbgeCode", sale.BillingAddress.CityIbgeCode, null, null, null, null, null);
				dynamicParameters.Add("BillingStateIbgeCode", sale.BillingAddress.StateIbgeCode, null, null, null, null, null);
			}
			if (sale.DeliveryAddress != null)
			{
				dynamicParameters.Add("DeliveryAddressID", sale.DeliveryAddress.ClientAddressID, null, null, null, null, null);
				dynamicParameters.Add("DeliveryAddress", sale.DeliveryAddress.Address, null, null, null, null, null);
				dynamicParameters.Add("DeliveryNumber", sale.DeliveryAddress.Number, null, null, null, null, null);
				dynamicParameters.Add("DeliveryComplement", sale.DeliveryAddress.Complement, null, null, null, null, null);
				dynamicParameters.Add("DeliveryDistrict", sale.DeliveryAddress.District, null, null, null, null, null);
				dynamicParameters.Add("DeliveryCity", sale.DeliveryAddress.City, null, null, null, null, null);
				dynamicParameters.Add("DeliveryState", sale.DeliveryAddress.State, null, null, null, null, null);
				dynamicParameters.Add("DeliveryCountry", sale.DeliveryAddress.Country, null, null, null, null, null);
				dynamicParameters.Add("DeliveryZipcode", sale.DeliveryAddress.Zipcode, null, null, null, null, null);
				dynamicParameters.Add("DeliveryCityIbgeCode", sale.DeliveryAddress.CityIbgeCode, null, null, null, null, null);
				dynamicParameters.Add("DeliveryStateIbgeCode", sale.DeliveryAddress.StateIbgeCode, null, null, null, null, null);
			}
			// When the order comes from a budget (SaleBudgetID above 0), the budget ID and an
			// OrderingDate taken from GetNow are sent together. A SaleBudgetID of 0 or less sends
			// neither.
			if (sale.SaleBudgetID > 0)
			{
				DateTime now = installAttributes.GetNow();
				dynamicParameters.Add("SaleBudgetID", sale.SaleBudgetID, null, null, null, null, null);
				dynamicParameters.Add("OrderingDate", now, null, null, null, null, null);
			}
			dynamicParameters.Add("PartnerMarketplaceOrigin", sale.PartnerMarketplaceOrigin, null, null, null, null, null);
			dynamicParameters.Add("PartnerMarketplaceID", sale.PartnerMarketplaceID, null, null, null, null, null);
			// Lines and installments go as table-valued parameters typed
			// dbo.SaleOrderItemTableType and dbo.SaleOrderInstallmentTableType. Both tables are
			// always sent, even when they have no rows.
			dynamicParameters.Add("SaleOrderItemList", Database.GetTableValueParameter(itemTable, "dbo.SaleOrderItemTableType"), null, null, null, null, null);
			dynamicParameters.Add("SaleOrderInstallmentList", Database.GetTableValueParameter(installmentTable, "dbo.SaleOrderInstallmentTableType"), null, null, null, null, null);
			if (!string.IsNullOrEmpty(sale.PaymentTransactionId))
			{
				dynamicParameters.Add("PaymentTransactionId", sale.PaymentTransactionId, null, null, null, null, null);
			}
			// PaymentConditionId is sent only here; Update has no counterpart.
			if (sale.PaymentConditionId.HasValue)
			{
				dynamicParameters.Add("PaymentConditionId", sale.PaymentConditionId.Value, null, null, null, null, null);
			}
			// The scalar SaleOrderInsert returns is taken as the new order ID and stored on the
			// passed object.
			int saleOrderID = Database.ExecuteScalar("SaleOrderInsert", dynamicParameters, logger, null);
			sale.SaleOrderID = saleOrderID;
		}

		/// <summary>
		/// Rewrites an existing order identified by sale.SaleOrderID with the same field set as
		/// Insert. The full line and installment tables are sent again, so the stored lines and
		/// installments follow whatever these lists hold. It does not send SaleOrderConsignedId,
		/// SaleBudgetID, OrderingDate or PaymentConditionId, and it returns nothing.
		/// </summary>
		public void Update(SaleOrder sale)
		{
			// Like Insert, building the line table requires Item and ItemUnit on every line, and
			// sorts the lines by Order before sending them.
			DataTable itemTable = CreateSaleOrderItemListParameter(sale.Items);
			DataTable installmentTable = CreateSaleOrderInstallmentListParameter(sale.Installments);
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", sale.SaleOrderID, null, null, null, null, null);
			dynamicParameters.Add("IssueDate", sale.IssueDate, null, null, null, null, null);
			dynamicParameters.Add("DeliveryDate", sale.DeliveryDate, null, null, null, null, null);
			dynamicParameters.Add("UseDeliveryHour", sale.UseDeliveryHour, null, null, null, null, null);
			dynamicParameters.Add("Subtotal", sale.Subtotal, null, null, null, null, null);
			dynamicParameters.Add("Shipping", sale.Shipping, null, null, null, null, null);
			dynamicParameters.Add("GeneralDiscount", sale.GeneralDiscount, null, null, null, null, null);
			dynamicParameters.Add("GeneralDiscountPercentage", sale.GeneralDiscountPercentage, null, null, null, null, null);
			dynamicParameters.Add("Discount", sale.Discount, null, null, null, null, null);
			dynamicParameters.Add("GeneralTaxes", sale.GeneralTaxes, null, null, null, null, null);
			dynamicParameters.Add("Total", sale.Total, null, null, null, null, null);
			dynamicParameters.Add("Exchange", sale.Exchange, null, null, null, null, null);
			// Unlike Insert, Origin and FinancialOrigin are added as the enum values themselves
			// rather than int casts.
			dynamicParameters.Add("Origin", sale.Origin, null, null, null, null, null);
			dynamicParameters.Add("FinancialOrigin", sale.FinancialOrigin, null, null, null, null, null);
			dynamicParameters.Add("Observation", sale.Observation, null, null, null, null, null);
			dynamicParameters.Add("RecipientName", sale.RecipientName, null, null, null, null, null);
			dynamicParameters.Add("IsNfeEmission", sale.IsNfeEmission, null, null, null, null, null);
			dynamicParameters.Add("NfeObservation", sale.NfeObservation, null, null, null, null, null);
			dynamicParameters.Add("NfseObservation", sale.NfseObservation, null, null, null, null, null);
			dynamicParameters.Add("NfceObservation", sale.NfceObservation, null, null, null, null, null);
			dynamicParameters.Add("TrackingCode", sale.TrackingCode, null, null, null, null, null);
			dynamicParameters.Add("EcommerceShippingMethodID", sale.EcommerceShippingMethodID, null, null, null, null, null);
			dynamicParameters.Add("SellerID", sale.SellerID, null, null, null, null, null);
			if (sale.NoClient.HasValue)
			{
				dynamicParameters.Add("NoClient", sale.NoClient, null, null, null, null, null);
			}
			if (sale.PickUpStore.HasValue)
			{
				dynamicParameters.Add("PickUpStore", sale.PickUpStore, null, null, null, null, null);
			}
			if (sale.Client != null && sale.Client.ClientID.HasValue)
			{
				dynamicParameters.Add("ClientID", sale.Client.ClientID, null, null, null, null, null);
			}
			dynamicParameters.Add("ClientCode", sale.ClientCode, null, null, null, null, null);
			dynamicParameters.Add("OfficialName", sale?.Client?.OfficialName ?? string.Empty, null, null, null, null, null);
			if (sale.Client != null)
			{
				dynamicParameters.Add("PersonEntityType", (int)sale.Client.PersonEntityType, null, null, null, null, null);
			}
			dynamicParameters.Add("InvoiceIssuerInstallID", sale.InvoiceIssuerInstallID, null, null, null, null, null);
			// The same split as Insert: Cpf and DocumentNumber for individuals, Cnpj and Ie for
			// every other entity type, each skipped when empty.
			if (sale.Client != null && sale.Client.PersonEntityType == PersonEntityTypesEnum.Individual)
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cpf))
				{
					dynamicParameters.Add("Cpf", sale.Client.Cpf, null, null, null, null, null);
				}
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.DocumentNumber))
				{
					dynamicParameters.Add("DocumentNumber", sale.Client.DocumentNumber, null, null, null, null, null);
				}
			}
			else
			{
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Cnpj))
				{
					dynamicParameters.Add("Cnpj", sale.Client.Cnpj, null, null, null, null, null);
				}
				if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Ie))
				{
					dynamicParameters.Add("Ie", sale.Client.Ie, null, null, null, null, null);
				}
			}
			if (sale.Client != null)
			{
				// As in Insert, the ICMS contributor type falls back to 3 when unset and is not
				// sent when there is no client.
				dynamicParameters.Add("IcmsContributorTypeID", sale.Client.IcmsContributorTypeID.GetValueOrDefault(3), null, null, null, null, null);
			}
			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Phone))
			{
				dynamicParameters.Add("Phone", sale.Client.Phone, null, null, null, null, null);
			}
			if (sale.Client != null && !string.IsNullOrEmpty(sale.Client.Email))
			{
				dynamicParameters.Add("Email", sale.Client.Email, null, null, null, null, null);
			}
			if (sale.BillingAddress != null)
			{
				dynamicParameters.Add("BillingAddressID", sale.BillingAddress.ClientAddressID, null, null, null, null, null);
				dynamicParameters.Add("BillingAddress", sale.BillingAddress.Address, null, null, null, null, null);
				dynamicParameters.Add("BillingNumber", sale.BillingAddress.Number, null, null, null, null, null);
				dynamicParameters.Add("BillingComplement", sale.BillingAddress.Complement, null, null, null, null, null);
				dynamicParameters.Add("BillingDistrict", sale.BillingAddress.District, null, null, null, null, null);
				dynamicParameters.Add("BillingCity", sale.BillingAddress.City, null, null, null, null, null);
				dynamicParameters.Add("BillingState", sale.BillingAddress.State, null, null, null, null, null);
				dynamicParameters.Add("BillingCountry", sale.BillingAddress.Country, null, null, null, null, null);
				dynamicParameters.Add("BillingZipcode", sale.BillingAddress.Zipcode, null, null, null, null, null);
				dynamicParameters.Add("BillingCityIbgeCode", sale.BillingAddress.CityIbgeCode, null, null, null, null, null);
				dynamicParameters.Add("BillingStateIbgeCode", sale.BillingAddress.StateIbgeCode, null, null, null, null, null);
			}
			if (sale.DeliveryAddress != null)
			{
				dynamicParameters.Add("DeliveryAddressID", sale.DeliveryAddress.ClientAddressID, null, null, null, null, null);
				dynamicParameters.Add("DeliveryAddress", sale.DeliveryAddress.Address, null, null, null, null, null);
				dynamicParameters.Add("DeliveryNumber", sale.DeliveryAddress.Number, null, null, null, null, null);
				dynamicParameters.Add("DeliveryComplement", sale.DeliveryAddress.Complement, null, null, null, null, null);
				dynamicParameters.Add("DeliveryDistrict", sale.DeliveryAddress.District, null, null, null, null, null);
				dynamicParameters.Add("DeliveryCity", sale.DeliveryAddress.City, null, null, null, null, null);
				dynamicParameters.Add("DeliveryState", sale.DeliveryAddress.State, null, null, null, null, null);
				dynamicParameters.Add("DeliveryCountry", sale.DeliveryAddress.Country, null, null, null, null, null);
				dynamicParameters.Add("DeliveryZipcode", sale.DeliveryAddress.Zipcode, null, null, null, null, null);
				dynamicParameters.Add("DeliveryCityIbgeCode", sale.DeliveryAddress.CityIbgeCode, null, null, null, null, null);
				dynamicParameters.Add("DeliveryStateIbgeCode", sale.DeliveryAddress.StateIbgeCode, null, null, null, null, null);
			}
			dynamicParameters.Add("PartnerMarketplaceOrigin", sale.PartnerMarketplaceOrigin, null, null, null, null, null);
			dynamicParameters.Add("PartnerMarketplaceID", sale.PartnerMarketplaceID, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderItemList", Database.GetTableValueParameter(itemTable, "dbo.SaleOrderItemTableType"), null, null, null, null, null);
			dynamicParameters.Add("SaleOrderInstallmentList", Database.GetTableValueParameter(installmentTable, "dbo.SaleOrderInstallmentTableType"), null, null, null, null, null);
			if (!string.IsNullOrEmpty(sale.PaymentTransactionId))
			{
				dynamicParameters.Add("PaymentTransactionId", sale.PaymentTransactionId, null, null, null, null, null);
			}
			// Nothing is read back; the caller's object is not changed by this call.
			Database.Execute("SaleOrderUpdate", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Deletes one order by ID through SaleOrderDelete; whatever happens to its lines,
		/// installments or stock is done by the procedure.
		/// </summary>
		public void Delete(int saleOrderID)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			Database.Execute("SaleOrderDelete", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Replaces only the observation text. The value is sent as received, null included.
		/// </summary>
		public void UpdateObservation(int saleOrderID, string observation)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("Observation", observation, null, null, null, null, null);
			Database.Execute("SaleOrderUpdateObservation", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Replaces only the tracking code. The value is sent as received, null included.
		/// </summary>
		public void UpdateTrackingCode(int saleOrderID, string trackingCode)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("TrackingCode", trackingCode, null, null, null, null, null);
			Database.Execute("SaleOrderUpdateTrackingCode", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Bills an order and returns the billets SaleOrderBill produces. With no billingDate
		/// given, the install's current time from GetNow is used, so the billing date is never sent
		/// as null.
		/// </summary>
		public List<Billet> Bill(int saleOrderID, DateTime? billingDate = null)
		{
			if (!billingDate.HasValue)
			{
				billingDate = installAttributes.GetNow();
			}
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("BillingDate", billingDate, null, null, null, null, null);
			return Database.Query<Billet>("SaleOrderBill", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Reads the billets already stored for an order without billing it again.
		/// </summary>
		public List<Billet> GetBillets(int saleOrderID)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			return Database.Query<Billet>("SaleOrderGetBillets", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Asks SaleOrderBillCheckStockAvailability which lines cannot be served. An empty list
		/// means the procedure reported none; the list itself is never acted on here.
		/// </summary>
		public List<UnavailableSaleOrderItem> BillChecStockAvailability(int saleOrderID)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			return Database.Query<UnavailableSaleOrderItem>("SaleOrderBillCheckStockAvailability", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Cancels an order with CancelDate always set to the install's current time. Value, paid
		/// flag, payment type and event date are each sent only when given.
		/// </summary>
		public void Cancel(int saleOrderID, decimal? cancelValue, bool? payed, int? paymentTypeID, DateTime? eventDate)
		{
			DateTime now = installAttributes.GetNow();
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("CancelDate", now, null, null, null, null, null);
			if (cancelValue.HasValue)
			{
				dynamicParameters.Add("CancelValue", cancelValue, null, null, null, null, null);
			}
			if (eventDate.HasValue)
			{
				dynamicParameters.Add("EventDate", eventDate, null, null, null, null, null);
			}
			if (payed.HasValue)
			{
				dynamicParameters.Add("Payed", payed, null, null, null, null, null);
			}
			if (paymentTypeID.HasValue)
			{
				dynamicParameters.Add("PaymentTypeID", paymentTypeID, null, null, null, null, null);
			}
			Database.Execute("SaleOrderCancel", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Records a delivery of the listed lines from one stock location and returns the scalar
		/// SaleOrderDelivery yields. The three invoice fields are added only when present, the
		/// serie only when non-empty.
		/// </summary>
		public int Delivery(List<SaleOrderDeliveryItem> saleOrderDeliveryItemList, int stockLocationID, string observation, DateTime deliveryDate, int? deliveryInvoiceNumber = null, string deliveryInvoiceSerieNumber = null, DateTime? deliveryInvoiceEmissionDate = null)
		{
			// The delivery table carries the amount, batch, dates and stock position of each
			// listed line.
			DataTable table = CreateSaleOrderDeliveryItemListParameter(saleOrderDeliveryItemList);
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("DeliveryDate", deliveryDate, null, null, null, null, null);
			dynamicParameters.Add("StockLocationID", stockLocationID, null, null, null, null, null);
			dynamicParameters.Add("Observation", observation, null, null, null, null, null);
			if (deliveryInvoiceNumber.HasValue)
			{
				dynamicParameters.Add("DeliveryInvoiceNumber", deliveryInvoiceNumber.Value, null, null, null, null, null);
			}
			if (!string.IsNullOrEmpty(deliveryInvoiceSerieNumber))
			{
				dynamicParameters.Add("DeliveryInvoiceSerieNumber", deliveryInvoiceSerieNumber, null, null, null, null, null);
			}
			if (deliveryInvoiceEmissionDate.HasValue)
			{
				dynamicParameters.Add("DeliveryInvoiceEmissionDate", deliveryInvoiceEmissionDate.Value, null, null, null, null, null);
			}
			dynamicParameters.Add("SaleOrderDeliveryItemList", Database.GetTableValueParameter(table, "dbo.SaleOrderDeliveryItemTableType"), null, null, null, null, null);
			return Database.ExecuteScalar("SaleOrderDelivery", dynamicParameters, logger);
		}

		/// <summary>
		/// Records a return of the listed lines. ReturnDate is always the install's current time,
		/// while eventDate is the caller's own date for the financial event.
		/// </summary>
		public void Return(List<SaleOrderReturnItem> saleOrderReturnItemList, int userID, decimal returnValue, DateTime eventDate, int paymentTypeID, bool payed)
		{
			DateTime now = installAttributes.GetNow();
			DataTable table = CreateSaleOrderReturnItemListParameter(saleOrderReturnItemList);
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("ReturnDate", now, null, null, null, null, null);
			dynamicParameters.Add("UserID", userID, null, null, null, null, null);
			// The return value is sent as its absolute value, so both -150.00 and 150.00 arrive as
			// 150.00, and the sign the caller uses has no effect.
			dynamicParameters.Add("ReturnValue", Math.Abs(returnValue), null, null, null, null, null);
			dynamicParameters.Add("EventDate", eventDate, null, null, null, null, null);
			dynamicParameters.Add("PaymentTypeID", paymentTypeID, null, null, null, null, null);
			dynamicParameters.Add("Payed", payed, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderReturnItemList", Database.GetTableValueParameter(table, "dbo.SaleOrderReturnItemTableType"), null, null, null, null, null);
			Database.Execute("SaleOrderReturn", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Runs SaleOrderCheckIsDone for one order; nothing is read back, so any status change it
		/// makes shows only on the next read.
		/// </summary>
		public void CheckIsDone(int saleOrderID)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			Database.Execute("SaleOrderCheckIsDone", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Overwrites the client data stored on the order. ClientID, name and entity type are
		/// always sent, while documents and Suframa are added only when non-empty.
		/// </summary>
		public void UpdateClientInfo(int saleOrderID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("ClientID", clientID, null, null, null, null, null);
			dynamicParameters.Add("OfficialName", officialName, null, null, null, null, null);
			dynamicParameters.Add("PersonEntityType", personEntityType, null, null, null, null, null);
			// personEntityType 1 sends Cpf and DocumentNumber. Any other value sends Cnpj and Ie,
			// mirroring the split Insert and Update make through the enum.
			if (personEntityType == 1)
			{
				if (!string.IsNullOrEmpty(cpf))
				{
					dynamicParameters.Add("Cpf", cpf, null, null, null, null, null);
				}
				if (!string.IsNullOrEmpty(documentNumber))
				{
					dynamicParameters.Add("DocumentNumber", documentNumber, null, null, null, null, null);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(cnpj))
				{
					dynamicParameters.Add("Cnpj", cnpj, null, null, null, null, null);
				}
				if (!string.IsNullOrEmpty(ie))
				{
					dynamicParameters.Add("Ie", ie, null, null, null, null, null);
				}
			}
			// Suframa is sent for any entity type whenever it is non-empty.
			if (!string.IsNullOrEmpty(suframa))
			{
				dynamicParameters.Add("Suframa", suframa, null, null, null, null, null);
			}
			Database.Execute("SaleOrderUpdateClientInfo", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Replaces the order's billing address with every field of billingAddress, which must not
		/// be null because its members are read without a check.
		/// </summary>
		public void UpdateBillingAddress(int saleOrderID, ClientAddress billingAddress)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("BillingAddressID", billingAddress.ClientAddressID, null, null, null, null, null);
			dynamicParameters.Add("BillingAddress", billingAddress.Address, null, null, null, null, null);
			dynamicParameters.Add("BillingNumber", billingAddress.Number, null, null, null, null, null);
			dynamicParameters.Add("BillingComplement", billingAddress.Complement, null, null, null, null, null);
			dynamicParameters.Add("BillingDistrict", billingAddress.District, null, null, null, null, null);
			dynamicParameters.Add("BillingCity", billingAddress.City, null, null, null, null, null);
			dynamicParameters.Add("BillingState", billingAddress.State, null, null, null, null, null);
			dynamicParameters.Add("BillingCountry", billingAddress.Country, null, null, null, null, null);
			dynamicParameters.Add("BillingZipcode", billingAddress.Zipcode, null, null, null, null, null);
			dynamicParameters.Add("BillingCityIbgeCode", billingAddress.CityIbgeCode, null, null, null, null, null);
			dynamicParameters.Add("BillingStateIbgeCode", billingAddress.StateIbgeCode, null, null, null, null, null);
			Database.Execute("SaleOrderUpdateBillingAddress", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Replaces the order's delivery address with every field of deliveryAddress, which must
		/// not be null because its members are read without a check.
		/// </summary>
		public void UpdateDeliveryAddress(int saleOrderID, ClientAddress deliveryAddress)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("DeliveryAddressID", deliveryAddress.ClientAddressID, null, null, null, null, null);
			dynamicParameters.Add("DeliveryAddress", deliveryAddress.Address, null, null, null, null, null);
			dynamicParameters.Add("DeliveryNumber", deliveryAddress.Number, null, null, null, null, null);
			dynamicParameters.Add("DeliveryComplement", deliveryAddress.Complement, null, null, null, null, null);
			dynamicParameters.Add("DeliveryDistrict", deliveryAddress.District, null, null, null, null, null);
			dynamicParameters.Add("DeliveryCity", deliveryAddress.City, null, null, null, null, null);
			dynamicParameters.Add("DeliveryState", deliveryAddress.State, null, null, null, null, null);
			dynamicParameters.Add("DeliveryCountry", deliveryAddress.Country, null, null, null, null, null);
			dynamicParameters.Add("DeliveryZipcode", deliveryAddress.Zipcode, null, null, null, null, null);
			dynamicParameters.Add("DeliveryCityIbgeCode", deliveryAddress.CityIbgeCode, null, null, null, null, null);
			dynamicParameters.Add("DeliveryStateIbgeCode", deliveryAddress.StateIbgeCode, null, null, null, null, null);
			Database.Execute("SaleOrderUpdateDeliveryAddress", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Builds the rows for dbo.SaleOrderItemTableType. Values are added by position, so the
		/// Rows.Add arguments must stay in the same order as the columns declared above.
		/// </summary>
		private DataTable CreateSaleOrderItemListParameter(List<SaleOrderItem> Items)
		{
			// Lines are sorted by their Order value before rows are added, so the table order
			// follows Order, not list order. A null list throws here, before the later null check
			// is reached.
			Items = Items.OrderBy((SaleOrderItem x) => x.Order).ToList();
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("SaleOrderItemID", typeof(int));
			dataTable.Columns.Add("SaleOrderID", typeof(int));
			dataTable.Columns.Add("Amount", typeof(decimal));
			dataTable.Columns.Add("Delivered", typeof(decimal));
			dataTable.Columns.Add("Value", typeof(decimal));
			dataTable.Columns.Add("Discount", typeof(decimal));
			dataTable.Columns.Add("Subtotal", typeof(decimal));
			dataTable.Columns.Add("Total", typeof(decimal));
			dataTable.Columns.Add("DiscountPercentage", typeof(decimal));
			dataTable.Columns.Add("ApplyDiscountPercentage", typeof(bool));
			dataTable.Columns.Add("Cost", typeof(decimal));
			dataTable.Columns.Add("GTIN", typeof(string));
			dataTable.Columns.Add("ItemID", typeof(int));
			dataTable.Columns.Add("DescItemUnit", typeof(string));
			dataTable.Columns.Add("ItemGridID", typeof(int));
			dataTable.Columns.Add("ItemUnitID", typeof(int));
			dataTable.Columns.Add("ItemDescription", typeof(string));
			dataTable.Columns.Add("Barcode", typeof(string));
			dataTable.Columns.Add("InFragmentation", typeof(bool));
			dataTable.Columns.Add("FragmentationID", typeof(int));
			dataTable.Columns.Add("InStock", typeof(bool));
			dataTable.Columns.Add("InGift", typeof(bool));
			dataTable.Columns.Add("Observation", typeof(string));
			dataTable.Columns.Add("Order", typeof(int));
			dataTable.Columns.Add("InMoveStockComposite", typeof(bool));
			dataTable.Columns.Add("nItemImported", typeof(int));
			if (Items != null && Items.Count > 0)
			{
				foreach (SaleOrderItem item in Items)
				{
					// GTIN falls back to the item's barcode, and DescItemUnit is the line unit's
					// Code. FragmentationID is the line's own unit when it differs from the item's
					// base unit, and otherwise the item's FragmentationItemUnitID. For example,
					// base unit 5 sold in unit 8 gives 8, while base unit 5 sold in unit 5 gives
					// the item's fragmentation unit, which may be null.
					dataTable.Rows.Add(item.SaleOrderItemID, item.SaleOrderID, item.Amount, item.Delivered, item.Value, item.Discount, item.Subtotal, item.Total, item.DiscountPercentage, item.ApplyDiscountPercentage, item.Item.Cost, item.GTIN ?? item.Item.BarCode, item.ItemID, item.ItemUnit.Code, item.ItemGridID, item.ItemUnitID, item.Item.Name, item.Item.BarCode, item.InFragmentation, (item.ItemUnitID != item.Item.ItemUnitID) ? new int?(item.ItemUnitID) : item.Item.FragmentationItemUnitID, item.Item.InStock, item.InGift, item.Observation, item.Order, item.InMoveStockComposite, item.NItemImported);
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Builds the rows for dbo.SaleOrderInstallmentTableType in list order. Values are added by
		/// position to match the column order. A null or empty list yields an empty table with all
		/// columns.
		/// </summary>
		private DataTable CreateSaleOrderInstallmentListParameter(List<SaleOrderInstallment> Installments)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("SaleOrderInstallmentID", typeof(int));
			dataTable.Columns.Add("SaleOrderID", typeof(int));
			dataTable.Columns.Add("Date", typeof(DateTime));
			dataTable.Columns.Add("SaleValue", typeof(decimal));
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
			if (Installments != null && Installments.Count > 0)
			{
				foreach (SaleOrderInstallment item in Installments)
				{
					dataTable.Rows.Add(item.SaleOrderInstallmentID, item.SaleOrderID, item.Date, item.SaleValue, item.Value, item.InstallmentNumber, item.InstallmentCount, item.Description, item.PaymentTypeID, item.PaymentConditionID, item.PaymentGuid, item.IsAccepted, item.ToProtest, item.DaysToProtest);
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Builds the rows for dbo.SaleOrderDeliveryItemTableType. A null or empty list yields a
		/// table with columns and no rows.
		/// </summary>
		private DataTable CreateSaleOrderDeliveryItemListParameter(List<SaleOrderDeliveryItem> Items)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("SaleOrderItemID", typeof(int));
			dataTable.Columns.Add("Amount", typeof(decimal));
			dataTable.Columns.Add("Batch", typeof(string));
			dataTable.Columns.Add("ManufactureDate", typeof(DateTime));
			dataTable.Columns.Add("ExpirationDate", typeof(DateTime));
			dataTable.Columns.Add("StockPositionID", typeof(int));
			if (Items != null && Items.Count > 0)
			{
				foreach (SaleOrderDeliveryItem item in Items)
				{
					// Batch and both dates are read from the optional SaleOrderItem. When it is
					// missing, or a date has no value, the cell gets null instead of a boxed empty
					// DateTime.
					dataTable.Rows.Add(item.SaleOrderItemID, item.Amount, item.SaleOrderItem?.Batch, item.SaleOrderItem?.ManufactureDate ?? ((object)null), item.SaleOrderItem?.ExpirationDate ?? ((object)null), item.StockPositionID);
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Builds the rows for dbo.SaleOrderReturnItemTableType, carrying both the returned and the
		/// exchanged amount of each line.
		/// </summary>
		private DataTable CreateSaleOrderReturnItemListParameter(List<SaleOrderReturnItem> Items)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("SaleOrderItemID", typeof(int));
			dataTable.Columns.Add("ReturnAmount", typeof(decimal));
			dataTable.Columns.Add("ExchangeAmount", typeof(decimal));
			if (Items != null && Items.Count > 0)
			{
				foreach (SaleOrderReturnItem item in Items)
				{
					dataTable.Rows.Add(item.SaleOrderItemID, item.ReturnAmount, item.ExchangeAmount);
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Builds the two-column rows for dbo.SaleOrderConsignedDeliveryItemTableType from each
		/// line's ID and Amount.
		/// </summary>
		private DataTable CreateSaleOrderConsignedDeliveryItemListParameter(List<SaleOrderItem> saleOrderItemList)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("SaleOrderItemId", typeof(int));
			dataTable.Columns.Add("Amount", typeof(decimal));
			if (saleOrderItemList != null && saleOrderItemList.Count > 0)
			{
				foreach (SaleOrderItem saleOrderItem in saleOrderItemList)
				{
					dataTable.Rows.Add(saleOrderItem.SaleOrderItemID, saleOrderItem.Amount);
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Builds the rows for dbo.SaleOrderConsignedReturnItemTableType. Only ReturnAmount is
		/// carried, so any ExchangeAmount on the items is not sent.
		/// </summary>
		private DataTable CreateSaleOrderConsignedReturnItemListParameter(List<SaleOrderReturnItem> items)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("SaleOrderItemID", typeof(int));
			dataTable.Columns.Add("Amount", typeof(decimal));
			if (items != null && items.Count > 0)
			{
				foreach (SaleOrderReturnItem item in items)
				{
					dataTable.Rows.Add(item.SaleOrderItemID, item.ReturnAmount);
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Returns export rows filtered like GetPagedList but without paging or child objects.
		/// Unlike GetPagedList, the status parameter is named statusID here, and sellerID is sent
		/// whenever it has a value, so sellerID 0 is passed through as a filter.
		/// </summary>
		public List<SaleOrderExport> Export(string searchTerm = null, int? statusID = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, int? sellerID = null)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			if (!string.IsNullOrEmpty(searchTerm))
			{
				dynamicParameters.Add("SearchTerm", searchTerm, null, null, null, null, null);
			}
			if (statusID.HasValue)
			{
				dynamicParameters.Add("statusID", statusID, null, null, null, null, null);
			}
			if (!string.IsNullOrEmpty(officialName))
			{
				dynamicParameters.Add("officialName", officialName, null, null, null, null, null);
			}
			if (issueDateFrom.HasValue)
			{
				dynamicParameters.Add("issueDateFrom", issueDateFrom, null, null, null, null, null);
			}
			if (issueDateTo.HasValue)
			{
				dynamicParameters.Add("issueDateTo", issueDateTo, null, null, null, null, null);
			}
			if (billingDateFrom.HasValue)
			{
				dynamicParameters.Add("billingDateFrom", billingDateFrom, null, null, null, null, null);
			}
			if (billingDateTo.HasValue)
			{
				dynamicParameters.Add("billingDateTo", billingDateTo, null, null, null, null, null);
			}
			if (cancelDateFrom.HasValue)
			{
				dynamicParameters.Add("cancelDateFrom", cancelDateFrom, null, null, null, null, null);
			}
			if (cancelDateTo.HasValue)
			{
				dynamicParameters.Add("cancelDateTo", cancelDateTo, null, null, null, null, null);
			}
			if (deliveryDateFrom.HasValue)
			{
				dynamicParameters.Add("deliveryDateFrom", deliveryDateFrom, null, null, null, null, null);
			}
			if (deliveryDateTo.HasValue)
			{
				dynamicParameters.Add("deliveryDateTo", deliveryDateTo, null, null, null, null, null);
			}
			if (sellerID.HasValue)
			{
				dynamicParameters.Add("sellerID", sellerID, null, null, null, null, null);
			}
			return Database.Query<SaleOrderExport>("SaleOrderExport", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Lists the lines still to deliver for an order. StockLocationID is always added and is
		/// sent as null when no location is given.
		/// </summary>
		public List<SaleOrderDeliveryItem> GetItemsToDelivery(int saleOrderID, int? stockLocationID)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderID", saleOrderID, null, null, null, null, null);
			dynamicParameters.Add("StockLocationID", stockLocationID, null, null, null, null, null);
			return Database.Query<SaleOrderDeliveryItem>("SaleOrderGetItemsToDelivery", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Finds one summary by client code. Document and order ID narrow the search only when
		/// non-empty; the order ID is passed as a string.
		/// </summary>
		public SaleOrderSummary GetSummaryByClientCode(string clientCode, string clientDocument = null, string orderID = null)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("clientCode", clientCode, null, null, null, null, null);
			if (!string.IsNullOrEmpty(clientDocument))
			{
				dynamicParameters.Add("clientDocument", clientDocument, null, null, null, null, null);
			}
			if (!string.IsNullOrEmpty(orderID))
			{
				dynamicParameters.Add("orderID", orderID, null, null, null, null, null);
			}
			return Database.QuerySingleOrDefault<SaleOrderSummary>("SaleOrderSummaryGetByClientCode", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Returns the procedure's single int or null, so callers must treat null as no transaction
		/// found.
		/// </summary>
		public int? GetPaymentTransationIdOrder(int saleOrderId)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("installID", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderId", saleOrderId, null, null, null, null, null);
			return Database.QuerySingleOrDefault<int?>("GetPaymentTransationIdOrder", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Sets an order's status directly through SaleOrderUpdateStatus; the enum value is handed
		/// to Dapper unchanged.
		/// </summary>
		public void UpdateStatus(int saleOrderId, SaleOrderStatusEnum statusId)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("InstallId", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderId", saleOrderId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderStatusId", statusId, null, null, null, null, null);
			Database.Execute("SaleOrderUpdateStatus", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Records a consigned delivery of the listed lines, each with its full Amount, and returns
		/// the scalar the procedure yields.
		/// </summary>
		public int ConsignedDelivery(int saleOrderId, List<SaleOrderItem> saleOrderItemList)
		{
			DataTable table = CreateSaleOrderConsignedDeliveryItemListParameter(saleOrderItemList);
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("InstallId", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderId", saleOrderId, null, null, null, null, null);
			dynamicParameters.Add("@SaleOrderConsignedDeliveryItem", Database.GetTableValueParameter(table, "dbo.SaleOrderConsignedDeliveryItemTableType"), null, null, null, null, null);
			return Database.ExecuteScalar("SaleOrderConsignedDelivery", dynamicParameters, logger);
		}

		/// <summary>
		/// Records a consigned return using only each item's line ID and ReturnAmount.
		/// </summary>
		public void ConsignedReturn(int saleOrderId, List<SaleOrderReturnItem> returnItemList)
		{
			DataTable table = CreateSaleOrderConsignedReturnItemListParameter(returnItemList);
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("InstallId", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderId", saleOrderId, null, null, null, null, null);
			dynamicParameters.Add("@SaleOrderConsignedReturnItem", Database.GetTableValueParameter(table, "dbo.SaleOrderConsignedReturnItemTableType"), null, null, null, null, null);
			Database.Execute("SaleOrderConsignedReturn", dynamicParameters, logger, 180);
		}

		/// <summary>
		/// Lists consigned lines ready to bill. StockLocationId is always added and is sent as null
		/// when not given.
		/// </summary>
		public List<SaleOrderDeliveryItem> GetConsignedItemsToBill(int saleOrderId, int? stockLocationId)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("InstallId", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("SaleOrderId", saleOrderId, null, null, null, null, null);
			dynamicParameters.Add("StockLocationId", stockLocationId, null, null, null, null, null);
			return Database.Query<SaleOrderDeliveryItem>("SaleOrderConsignedGetItemsToBill", dynamicParameters, logger, null);
		}

		/// <summary>
		/// Returns the coupon summaries CouponSummaryGetByDate gives for one date; how the date is
		/// matched is left to the procedure.
		/// </summary>
		public List<CouponSummary> GetCouponSummaryList(DateTime date)
		{
			DynamicParameters dynamicParameters = new DynamicParameters();
			dynamicParameters.Add("InstallId", installAttributes.ClientId, null, null, null, null, null);
			dynamicParameters.Add("Date", date, null, null, null, null, null);
			return Database.Query<CouponSummary>("CouponSummaryGetByDate", dynamicParameters, logger, null);
		}
	}
}
