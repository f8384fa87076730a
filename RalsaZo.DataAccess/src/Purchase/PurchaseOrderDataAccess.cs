/*
 * Purchase orders are read and written through named stored procedures. Every public method builds
 * a Dapper DynamicParameters set that starts with the install's ClientId and hands it, with the
 * shared logger, to the static Database helper. Reads either return the procedure's rows directly
 * or, in Get, stitch sixteen result sets into one object graph by matching ids in memory. Writes
 * pass scalar fields plus table-valued parameters built by the private DataTable helpers, whose
 * cells are filled by position. Optional filters and fields are added only when they carry a
 * value. Export also derives delivery, payment and final status labels from the returned
 * quantities and balances.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;
using RalsaZo.Models.Purchase;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Purchase
{
    /// <summary>
    /// Keeps no per-call state. The two injected collaborators are read-only, and each method
    /// builds its own parameter set from its arguments.
    /// </summary>
    public class PurchaseOrderDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that scopes every procedure call to one install. It also supplies
        /// GetNow, which stamps the dates that Bill, Cancel, Return and a budget-linked Insert set
        /// themselves instead of taking them from the caller.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Only passed through to the Database calls; this class never writes to it directly.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Both collaborators are stored as given, with no null check, so a missing one only shows
        /// up at the first call that uses it.
        /// </summary>
        public PurchaseOrderDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }


        /// <summary>
        /// Consulta o resumo de uma ordem de compra
        /// </summary>
        /// <param name="purchaseOrderID">Id da ordem de compra</param>
        /// <returns></returns>        
        public PurchaseOrderSummary GetSummary(int purchaseOrderID)
        {
            // Sends the same two parameters as Get, but returns the flat summary type the
            // procedure produces, with nothing attached to it afterwards.
            var query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("purchaseOrderID", purchaseOrderID);

            return Database.QuerySingleOrDefault<PurchaseOrderSummary>("PurchaseOrderSummaryGet", query, logger);
        }

        /// <summary>
        /// Lista resumida de ordens de compra
        /// </summary>
        /// <param name="searchTerm">Termo de pesquisa</param>
        /// <returns></returns>        
        public List<PurchaseOrderSummary> ListPurchaseOrderSummary(string searchTerm)
        {
            // searchTerm is sent even when null or empty. GetPagedList and Export instead drop an
            // empty term.
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("searchTerm", searchTerm);

            return Database.Query<PurchaseOrderSummary>("PurchaseOrderListSummary", query, logger);
        }

        /// <summary>
        /// Reads the whole order in one procedure call and builds the object graph in memory. A
        /// lookup that finds no row leaves its property null instead of failing, except for the
        /// catalog item, which the order-line loop requires.
        /// </summary>
        public PurchaseOrder Get(int purchaseOrderID)
        {
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("purchaseOrderID", purchaseOrderID);

            // The type arguments fix the order in which result sets are read: Result1 is the
            // order, Result2 the supplier, Result3 and Result4 the billing and delivery addresses,
            // and so on through Result16, the buyer. Adding or reordering a SELECT in the
            // procedure means changing this list and every ResultN reference below to match. The
            // 180-second timeout is passed explicitly, while the summary reads above pass none.
            var result = Database.QueryMultiple<
                PurchaseOrder,
                Supplier,
                CompanyAddress,
                CompanyAddress,
                PaymentType,
                PaymentCondition,
                PurchaseOrderItem,
                Item,
                ItemGrid,
                Color,
                Size,
                ItemUnit,
                PurchaseOrderInstallment,
                ItemImage,
                FinancialManagementAccount,
                Employee>("PurchaseOrderGet", query, logger, commandTimeout: 180);

            // An id that matches no order returns null; every assignment below assumes an order
            // row came back.
            var purchaseOrder = result.Result1.FirstOrDefault();
            if (purchaseOrder == null)
                return null;
            // Single-valued relations take the first row of their set, and each stays null when
            // its set is empty.
            purchaseOrder.Supplier = result.Result2.FirstOrDefault();
            purchaseOrder.BillingAddress = result.Result3.FirstOrDefault();
            purchaseOrder.DeliveryAddress = result.Result4.FirstOrDefault();
            // Payment types, conditions, items, grids, colors, sizes, units and images are kept as
            // locals. The loops below attach them to installments, grids and items rather than to
            // the order itself.
            var paymentTypes = result.Result5;
            var paymentConditions = result.Result6;
            purchaseOrder.Items = result.Result7;
            var items = result.Result8;
            var grids = result.Result9;
            var colors = result.Result10;
            var size = result.Result11;
            var itemUnits = result.Result12;
            purchaseOrder.Installments = result.Result13;
            purchaseOrder.Buyer = result.Result16.FirstOrDefault();
            var itemImages = result.Result14;
            // Each installment gets its PaymentType and PaymentCondition by id from the sets
            // loaded with the order. An id with no matching row leaves that property null.
            foreach (var installment in purchaseOrder.Installments)
            {
                installment.PaymentType = paymentTypes.FirstOrDefault(x => x.PaymentTypeID == installment.PaymentTypeID);
                installment.PaymentCondition = paymentConditions.FirstOrDefault(x => x.PaymentConditionID == installment.PaymentConditionID);
            }

            purchaseOrder.ManagementAccount = result.Result15.FirstOrDefault();

            // Grids get their color and size before the order-line loop attaches them, so each
            // grid handed to a line already carries both. A grid whose ColorID or SizeID has no
            // match keeps null there.
            foreach (var ig in grids)
            {
                ig.Color = colors.Where(x => x.ColorID == ig.ColorID).FirstOrDefault();
                ig.Size = size.Where(x => x.SizeID == ig.SizeID).FirstOrDefault();
            }

            // Each catalog item gets its unit and all images with its ItemID. These Item objects
            // are shared: two order lines with the same ItemID point to the same instance, so the
            // assignments in the later loop land on that one object.
            foreach (var it in items)
            {
                it.ItemUnit = itemUnits.Where(x => x.ItemUnitID == it.ItemUnitID).FirstOrDefault();

                it.ItemImageList = itemImages.Where(x => x.ItemID == it.ItemID).ToList();
            }

            // Warnings are raised only for orders still in the Novo status. For any other status,
            // HasWarnings ends false on every line.
            var userCantSee = purchaseOrder.Status == PurchaseOrderStatusEnum.Novo;

            foreach (var soit in purchaseOrder.Items)
            {
                // The following lines dereference soit.Item, so every order line's ItemID must
                // appear in the item result set.
                soit.Item = items.Where(x => x.ItemID == soit.ItemID).FirstOrDefault();
                // This line and the next together give the order line the unit named by its own
                // ItemUnitID, and give the shared Item the unit named by the item's ItemUnitID,
                // because the next line overwrites what this one set on the Item. Example: a line
                // in unit 5 for an item stocked in unit 2 ends with soit.ItemUnit id 5 and
                // soit.Item.ItemUnit id 2.
                soit.ItemUnit = soit.Item.ItemUnit = itemUnits.Where(x => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();
                soit.Item.ItemUnit = soit.Item.ItemUnit = itemUnits.Where(x => x.ItemUnitID == soit.Item.ItemUnitID).FirstOrDefault();
                // A grid must match both the line's ItemGridID and its ItemID, so a grid id
                // belonging to another item is not attached. A line with no matching pair keeps
                // ItemGrid null.
                soit.ItemGrid = grids.Where(x => x.ItemGridID == soit.ItemGridID && x.ItemID == soit.ItemID).FirstOrDefault();
                // FragmentationItemUnit is looked up among the units loaded with the order. The
                // next line then resets FragmentationItemUnitID to that unit's id, so an id with
                // no loaded unit becomes null.
                soit.Item.FragmentationItemUnit = itemUnits.FirstOrDefault(x => x.ItemUnitID == soit.Item.FragmentationItemUnitID);
                soit.Item.FragmentationItemUnitID = itemUnits.FirstOrDefault(x => x.ItemUnitID == soit.Item.FragmentationItemUnitID)?.ItemUnitID;
                soit.Item.ItemImageList = itemImages.Where(x => x.ItemID == soit.ItemID).ToList();

                // A warning marks a grid mismatch between line and item. With status Novo, a line
                // with ItemGridID 0 on an item whose InGrid is true gets true, and so does a line
                // with ItemGridID 12 on an item whose InGrid is false. A line with ItemGridID 12
                // on a gridded item gets false.
                soit.HasWarnings = userCantSee && ((soit.ItemGridID == 0 && soit.Item.InGrid) || (soit.ItemGridID > 0 && !soit.Item.InGrid));
            }

            return purchaseOrder;

        }

        /// <summary>
        /// Lista de ordens de compra
        /// </summary>
        /// <returns></returns>        
        public List<PurchaseOrder> List()
        {
            // Returns the procedure's rows as PurchaseOrder objects. Nothing in this method
            // attaches supplier, items or installments to them, unlike Get.
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);

            return Database.Query<PurchaseOrder>("PurchaseOrderList", query, logger);
        }

        /// <summary>
        /// Pesquisa paginada de ordens de compra
        /// </summary>
        /// <param name="page">Página que será exibida</param>
        /// <param name="pageSize">Quantidade de registros de uma página</param>
        /// <param name="searchTerm">Filtro por nome da ordem de compra</param>
        /// <param name="status">Filtro pelo status</param>
        /// <param name="officialName">Filtro pelo nome oficial do fornecedor</param>
        /// <param name="issueDateFrom">Filtro pela data de emissão do fornecedor</param>
        /// <param name="issueDateTo">Filtro pela data de emissão do fornecedor até</param>
        /// <param name="billingDateFrom">Filtro pela data da fatura do fornecedor</param>
        /// <param name="billingDateTo">Filtro pela data da fatura do fornecedor até</param>
        /// <param name="cancelDateFrom">Filtro pela data do cancelamento do fornecedor</param>
        /// <param name="cancelDateTo">Filtro pela data do cancelamento do fornecedor até</param>
        /// <param name="deliveryDateFrom">Filtro pela data da entrega do fornecedor</param>
        /// <param name="deliveryDateTo">Filtro pela data da entrega do fornecedor até</param>
        /// <param name="minTotalValue">Valor total mínimo</param>
        /// <param name="maxTotalValue">Valor total máximo</param>
        /// <returns></returns>
        public PagedList<PurchaseOrder> GetPagedList(
            int page = 1,
            int pageSize = 20,
            string searchTerm = null,
            int? status = null,
            string officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? billingDateFrom = null,
            DateTime? billingDateTo = null,
            DateTime? cancelDateFrom = null,
            DateTime? cancelDateTo = null,
            DateTime? deliveryDateFrom = null,
            DateTime? deliveryDateTo = null,
            double? minTotalValue = null,
            double? maxTotalValue = null,
            string productName = null)
        {
            // page and pageSize are always sent. The same two values go to ExecutePagedList and to
            // the returned PagedList, so the page reported back is the one that was requested.
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("page", page);
            query.Add("pageSize", pageSize);

            // Each optional filter is added only when it has a value. An empty string or an unset
            // nullable is left out of the call entirely instead of being sent as null. The search
            // term goes in as SearchTerm, while the other names are camelCase.
            if (!String.IsNullOrEmpty(searchTerm))
            {
                query.Add("SearchTerm", searchTerm);
            }

            if (status.HasValue)
            {
                query.Add("status", status);
            }

            if (!String.IsNullOrEmpty(officialName))
            {
                query.Add("officialName", officialName);
            }

            if (issueDateFrom.HasValue)
            {
                query.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                query.Add("issueDateTo", issueDateTo);
            }

            if (billingDateFrom.HasValue)
            {
                query.Add("billingDateFrom", billingDateFrom);
            }

            if (billingDateTo.HasValue)
            {
                query.Add("billingDateTo", billingDateTo);
            }

            if (cancelDateFrom.HasValue)
            {
                query.Add("cancelDateFrom", cancelDateFrom);
            }

            if (cancelDateTo.HasValue)
            {
                query.Add("cancelDateTo", cancelDateTo);
            }

            if (deliveryDateFrom.HasValue)
            {
                query.Add("deliveryDateFrom", deliveryDateFrom);
            }

            if (deliveryDateTo.HasValue)
            {
                query.Add("deliveryDateTo", deliveryDateTo);
            }

            // The total filters are doubles, while the item and installment tables carry decimals.
            // Both bounds are sent as given, so a minimum above the maximum is passed on
            // unchanged.
            if (minTotalValue.HasValue)
            {
                query.Add("minTotalValue", minTotalValue);
            }

            if (maxTotalValue.HasValue)
            {
                query.Add("maxTotalValue", maxTotalValue);
            }

            if (!String.IsNullOrEmpty(productName))
            {
                query.Add("productName", productName);
            }

            // Rows come back as a flat record type that holds order and supplier columns side by
            // side. The loop below splits each one into an order with a nested supplier.
            var result = Database.ExecutePagedList<PurchaseOrderPagedListRecord>("PurchaseOrderPagedList", page, pageSize, query, logger);

            var records = new List<PurchaseOrder>();

            foreach (var item in result.Items)
            {
                // Only the listed columns are copied. Each order's Supplier is a new object
                // holding the identity and document fields from the same row, and fields not
                // listed here, such as items, installments and addresses, stay at their defaults.
                records.Add(new PurchaseOrder
                {
                    PurchaseOrderID = item.PurchaseOrderID,
                    Status = item.Status,
                    IssueDate = item.IssueDate,
                    DeliveryDate = item.DeliveryDate,
                    BillingDate = item.BillingDate,
                    CancelDate = item.CancelDate,
                    SupplierID = item.SupplierID,
                    Total = item.Total,
                    ItemsToReceive = item.ItemsToReceive,
                    ReturnedItens = item.ReturnedItens,
                    OrderBalance = item.OrderBalance,
                    Supplier = new Models.Person.Supplier
                    {
                        SupplierID = item.SupplierID,
                        OfficialName = item.OfficialName,
                        PersonEntityType = item.PersonEntityType,
                        Cpf = item.Cpf,
                        DocumentNumber = item.DocumentNumber,
                        Cnpj = item.Cnpj,
                        Ie = item.Ie
                    }
                });
            }

            // TotalItems comes from the paged result, while records holds only this page's rows,
            // so the total can be larger than the item count.
            return new PagedList<PurchaseOrder>(page, pageSize, result.TotalItems, records);
        }

        /// <summary>
        /// Insere uma ordem de compra
        /// </summary>
        /// <param name="purchase"></param>
        public void Insert(PurchaseOrder purchase)
        {
            // Both table-valued parameters are built before any scalar is added. The item helper
            // sorts lines by Order and reads each line's Item and Item.ItemUnit, so a line missing
            // either throws here, before the database is reached.
            var items = CreatePurchaseOrderItemListParameter(purchase.Items);
            var installments = CreatePurchaseOrderInstallmentListParameter(purchase.Installments);

            var query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("IssueDate", purchase.IssueDate);
            query.Add("DeliveryDate", purchase.DeliveryDate);
            query.Add("Subtotal", purchase.Subtotal);
            query.Add("Shipping", purchase.Shipping);
            query.Add("GeneralDiscount", purchase.GeneralDiscount);
            query.Add("GeneralDiscountPercentage", purchase.GeneralDiscountPercentage);
            query.Add("Discount", purchase.Discount);
            query.Add("GeneralTaxes", purchase.GeneralTaxes);
            query.Add("Total", purchase.Total);
            query.Add("Observation", purchase.Observation);
            query.Add("PaymentTypeID", purchase.PaymentTypeID);
            query.Add("PaymentConditionID", purchase.PaymentConditionID);

            //Supplier
            query.Add("SupplierID", purchase.Supplier.SupplierID);
            // purchase.Supplier must not be null, since every supplier field is read from it. The
            // id, name and entity type are sent for any entity type.
            query.Add("OfficialName", purchase.Supplier.OfficialName);
            query.Add("PersonEntityType", purchase.Supplier.PersonEntityType);
            // PurchaseOrderConsignedId is only sent on insert; Update has no such parameter.
            query.Add("PurchaseOrderConsignedId", purchase.PurchaseOrderConsignedId);
            query.Add("BuyerID", purchase.BuyerID);

            // Only the documents that fit the entity type are sent. An Individual supplier
            // contributes Cpf and DocumentNumber, and any other type contributes Cnpj and Ie, each
            // only when not empty. A company with a Cpf filled in therefore sends no Cpf.
            if (purchase.Supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!String.IsNullOrEmpty(purchase.Supplier.Cpf))
                {
                    query.Add("Cpf", purchase.Supplier.Cpf);
                }

                if (!String.IsNullOrEmpty(purchase.Supplier.DocumentNumber))
                {
                    query.Add("DocumentNumber", purchase.Supplier.DocumentNumber);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(purchase.Supplier.Cnpj))
                {
                    query.Add("Cnpj", purchase.Supplier.Cnpj);
                }

                if (!String.IsNullOrEmpty(purchase.Supplier.Ie))
                {
                    query.Add("Ie", purchase.Supplier.Ie);
                }
            }

            // Phone and Email are added for every supplier type, even when null.
            query.Add("Phone", purchase.Supplier.Phone);
            query.Add("Email", purchase.Supplier.Email);

            //Billing Address
            if (purchase.BillingAddress != null)
            {
                // With no billing address, the whole group, including the id, is left out. The id
                // comes from CompanyAddressID on this type, while UpdateBillingAddress takes a
                // SupplierAddress and sends its SupplierAddressID.
                query.Add("BillingAddressID", purchase.BillingAddress.CompanyAddressID);
                query.Add("BillingAddress", purchase.BillingAddress.Address);
                query.Add("BillingNumber", purchase.BillingAddress.Number);
                query.Add("BillingComplement", purchase.BillingAddress.Complement);
                query.Add("BillingDistrict", purchase.BillingAddress.District);
                query.Add("BillingCity", purchase.BillingAddress.City);
                query.Add("BillingState", purchase.BillingAddress.State);
                query.Add("BillingCountry", purchase.BillingAddress.Country);
                query.Add("BillingZipcode", purchase.BillingAddress.Zipcode);
                query.Add("BillingCityIbgeCode", purchase.BillingAddress.CityIbgeCode);
                query.Add("BillingStateIbgeCode", purchase.BillingAddress.StateIbgeCode);
            }

            // Delivery Address
            if (purchase.DeliveryAddress != null)
            {
                // Same rule as the billing group: a null DeliveryAddress drops every Delivery
                // parameter, while a present one sends all eleven fields, even those that are
                // null.
                query.Add("DeliveryAddressID", purchase.DeliveryAddress.CompanyAddressID);
                query.Add("DeliveryAddress", purchase.DeliveryAddress.Address);
                query.Add("DeliveryNumber", purchase.DeliveryAddress.Number);
                query.Add("DeliveryComplement", purchase.DeliveryAddress.Complement);
                query.Add("DeliveryDistrict", purchase.DeliveryAddress.District);
                query.Add("DeliveryCity", purchase.DeliveryAddress.City);
                query.Add("DeliveryState", purchase.DeliveryAddress.State);
                query.Add("DeliveryCountry", purchase.DeliveryAddress.Country);
                query.Add("DeliveryZipcode", purchase.DeliveryAddress.Zipcode);
                query.Add("DeliveryCityIbgeCode", purchase.DeliveryAddress.CityIbgeCode);
                query.Add("DeliveryStateIbgeCode", purchase.DeliveryAddress.StateIbgeCode);
            }

            //Purchase Budget
            if (purchase.PurchaseBudgetID > 0)
            {
                // A positive PurchaseBudgetID is sent together with OrderingDate, stamped from the
                // install's GetNow rather than the order's IssueDate. At 0 or below, neither
                // parameter is sent.
                var now = installAttributes.GetNow();

                query.Add("PurchaseBudgetID", purchase.PurchaseBudgetID);
                query.Add("OrderingDate", now);
            }

            // Invoice data is sent only when both the number and the XML are non-empty. The series
            // and issue date ride along with them and are never sent on their own, so a number
            // without XML drops all four.
            if (!String.IsNullOrEmpty(purchase.InvoiceNumber) && !String.IsNullOrEmpty(purchase.InvoiceXml))
            {
                query.Add("InvoiceNumber", purchase.InvoiceNumber);
                query.Add("InvoiceSerie", purchase.InvoiceSerie);
                query.Add("InvoiceIssueDate", purchase.InvoiceIssueDate);
                query.Add("InvoiceXml", purchase.InvoiceXml);
            }

            // PurchaseOrigin is nullable; when set, it is sent as its integer value.
            if(purchase.PurchaseOrigin != null)
            {
                query.Add("PurchaseOriginID", (int)purchase.PurchaseOrigin);
            }

            if(purchase.PartnerTransactionID != null)
            {
                query.Add("PartnerTransactionID", purchase.PartnerTransactionID);
            }

            // The item and installment tables are bound to the named SQL table types. Their
            // columns line up by position, so the column order in the helper methods must follow
            // those type definitions.
            query.Add("PurchaseOrderItemList", Database.GetTableValueParameter(items, "dbo.PurchaseOrderItemTableType"));
            query.Add("PurchaseOrderInstallmentList", Database.GetTableValueParameter(installments, "dbo.PurchaseOrderInstallmentTableType"));

            // The scalar result is written back to purchase.PurchaseOrderID, so the caller's
            // object carries the new id once Insert returns. The items and installments in it keep
            // whatever ids they already had.
            var id = Database.ExecuteScalar("PurchaseOrderInsert", query, logger);

            purchase.PurchaseOrderID = id;
        }

        /// <summary>
        /// Faz a alteração de ordem de compra
        /// </summary>
        /// <param name="purchase"></param>
        public void Update(PurchaseOrder purchase)
        {
            // Builds the same parameter set as Insert plus PurchaseOrderID, but without
            // PurchaseOrderConsignedId, the budget pair and the invoice group.
            var items = CreatePurchaseOrderItemListParameter(purchase.Items);
            var installments = CreatePurchaseOrderInstallmentListParameter(purchase.Installments);

            var query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("PurchaseOrderID", purchase.PurchaseOrderID);
            query.Add("IssueDate", purchase.IssueDate);
            query.Add("DeliveryDate", purchase.DeliveryDate);
            query.Add("Subtotal", purchase.Subtotal);
            query.Add("Shipping", purchase.Shipping);
            query.Add("GeneralDiscount", purchase.GeneralDiscount);
            query.Add("GeneralDiscountPercentage", purchase.GeneralDiscountPercentage);
            query.Add("Discount", purchase.Discount);
            query.Add("GeneralTaxes", purchase.GeneralTaxes);
            query.Add("Total", purchase.Total);
            query.Add("Observation", purchase.Observation);
            query.Add("PaymentTypeID", purchase.PaymentTypeID);
            query.Add("PaymentConditionID", purchase.PaymentConditionID);

            //Supplier
            query.Add("SupplierID", purchase.Supplier.SupplierID);
            query.Add("OfficialName", purchase.Supplier.OfficialName);
            query.Add("PersonEntityType", purchase.Supplier.PersonEntityType);
            query.Add("BuyerID", purchase.BuyerID);

            // Same document rule as Insert: Individual sends Cpf and DocumentNumber, other types
            // send Cnpj and Ie, each only when non-empty.
            if (purchase.Supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!String.IsNullOrEmpty(purchase.Supplier.Cpf))
                {
                    query.Add("Cpf", purchase.Supplier.Cpf);
                }

                if (!String.IsNullOrEmpty(purchase.Supplier.DocumentNumber))
                {
                    query.Add("DocumentNumber", purchase.Supplier.DocumentNumber);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(purchase.Supplier.Cnpj))
                {
                    query.Add("Cnpj", purchase.Supplier.Cnpj);
                }

                if (!String.IsNullOrEmpty(purchase.Supplier.Ie))
                {
                    query.Add("Ie", purchase.Supplier.Ie);
                }
            }

            query.Add("Phone", purchase.Supplier.Phone);
            query.Add("Email", purchase.Supplier.Email);

            //Billing Address
            if (purchase.BillingAddress != null)
            {
                query.Add("BillingAddressID", purchase.BillingAddress.CompanyAddressID);
                query.Add("BillingAddress", purchase.BillingAddress.Address);
                query.Add("BillingNumber", purchase.BillingAddress.Number);
                query.Add("BillingComplement", purchase.BillingAddress.Complement);
                query.Add("BillingDistrict", purchase.BillingAddress.District);
                query.Add("BillingCity", purchase.BillingAddress.City);
                query.Add("BillingState", purchase.BillingAddress.State);
                query.Add("BillingCountry", purchase.BillingAddress.Country);
                query.Add("BillingZipcode", purchase.BillingAddress.Zipcode);
                query.Add("BillingCityIbgeCode", purchase.BillingAddress.CityIbgeCode);
                query.Add("BillingStateIbgeCode", purchase.BillingAddress.StateIbgeCode);
            }

            // Delivery Address
            if (purchase.DeliveryAddress != null)
            {
                query.Add("DeliveryAddressID", purchase.DeliveryAddress.CompanyAddressID);
                query.Add("DeliveryAddress", purchase.DeliveryAddress.Address);
                query.Add("DeliveryNumber", purchase.DeliveryAddress.Number);
                query.Add("DeliveryComplement", purchase.DeliveryAddress.Complement);
                query.Add("DeliveryDistrict", purchase.DeliveryAddress.District);
                query.Add("DeliveryCity", purchase.DeliveryAddress.City);
                query.Add("DeliveryState", purchase.DeliveryAddress.State);
                query.Add("DeliveryCountry", purchase.DeliveryAddress.Country);
                query.Add("DeliveryZipcode", purchase.DeliveryAddress.Zipcode);
                query.Add("DeliveryCityIbgeCode", purchase.DeliveryAddress.CityIbgeCode);
                query.Add("DeliveryStateIbgeCode", purchase.DeliveryAddress.StateIbgeCode);
            }

            if (purchase.PurchaseOrigin != null)
            {
                query.Add("PurchaseOriginID", (int)purchase.PurchaseOrigin);
            }

            if (purchase.PartnerTransactionID != null)
            {
                query.Add("PartnerTransactionID", purchase.PartnerTransactionID);
            }

            // Both lists are sent in full on every update, rebuilt from purchase.Items and
            // purchase.Installments. A null list yields an empty table instead of being omitted.
            query.Add("PurchaseOrderItemList", Database.GetTableValueParameter(items, "dbo.PurchaseOrderItemTableType"));
            query.Add("PurchaseOrderInstallmentList", Database.GetTableValueParameter(installments, "dbo.PurchaseOrderInstallmentTableType"));

            // Unlike Insert, nothing is read back, and purchase keeps the id it was called with.
            Database.Execute("PurchaseOrderUpdate", query, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Faz o faturamento da ordem de compra
        /// </summary>
        /// <param name="purchaseOrderID">Id da ordem de compra</param>
        public void Bill(int purchaseOrderID)
        {
            // The billing date comes from the install's clock via GetNow, not from the caller, so
            // it records the moment of the call.
            var now = installAttributes.GetNow();

            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("PurchaseOrderID", purchaseOrderID);
            query.Add("BillingDate", now);

            Database.Execute("PurchaseOrderBill", query, logger, commandTimeout: 180);
        }
        /// <summary>
        /// Faz a baixa da ordem de compra
        /// </summary>
        /// <param name="purchaseOrderID">Id da ordem de compra</param>
        /// <param name="cancelValue">Valor da baixa</param>
        /// <param name="payed">Informa se foi pago</param>
        /// <param name="paymentTypeID">Tipo de pagmento, caso já tenha sido pago</param>
        /// <param name="stockLocationID">Local do estoque, caso já tenha chegado</param>
        /// <param name="eventDate">Data da baixa, caso já tenha chegado</param>
        public void Cancel(int purchaseOrderID, decimal? cancelValue, bool? payed, int? paymentTypeID, int? stockLocationID, DateTime? eventDate)
        {
            // CancelDate is always the install's current time, while EventDate is the caller's
            // optional date. The two travel as separate parameters.
            var now = installAttributes.GetNow();

            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("PurchaseOrderID", purchaseOrderID);
            query.Add("CancelDate", now);

            // Each optional argument is sent only when it has a value. Example: Cancel(42, null,
            // true, 3, null, null) sends Payed true and PaymentTypeID 3, and leaves CancelValue,
            // StockLocationID and EventDate out.
            if (cancelValue.HasValue)
            {
                query.Add("CancelValue", cancelValue);
            }
            if (eventDate.HasValue)
            {
                query.Add("EventDate", eventDate);
            }
            if (payed.HasValue)
            {
                query.Add("Payed", payed);
            }
            if (paymentTypeID.HasValue)
            {
                query.Add("PaymentTypeID", paymentTypeID);
            }
            if (stockLocationID.HasValue)
            {
                query.Add("StockLocationID", stockLocationID);
            }

            Database.Execute("PurchaseOrderCancel", query, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Unlike Return and Bill, the receive date comes from the caller rather than GetNow. No
        /// order id is sent: the table identifies the lines by PurchaseOrderItemID, and the
        /// procedure's scalar result is returned as is.
        /// </summary>
        public int Receive(List<PurchaseOrderReceiveItem> purchaseOrderReceiveItemList, int stockLocationID, DateTime receiveDate,
            string observation, string invoiceNumber, string invoiceSerie, DateTime? invoiceIssueDate, bool consign)
        {
            // Each receive item must have its PurchaseOrderItem set, because the helper reads
            // Batch and ExpirationDate from it.
            var receiveItems = CreatePurchaseOrderReceiveItemListParameter(purchaseOrderReceiveItemList);

            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("ReceiveDate", receiveDate);
            query.Add("StockLocationID", stockLocationID);
            query.Add("Observation", observation);
            // Invoice number, series and issue date are always sent, null included. Insert, by
            // contrast, drops the invoice group when the number or the XML is empty.
            query.Add("InvoiceNumber", invoiceNumber);
            query.Add("InvoiceSerie", invoiceSerie);
            query.Add("InvoiceIssueDate", invoiceIssueDate);
            query.Add("Consign", consign);
            query.Add("PurchaseOrderReceiveItemList", Database.GetTableValueParameter(receiveItems, "dbo.PurchaseOrderReceiveItemTableType"));
            return Database.ExecuteScalar("PurchaseOrderReceive", query, logger);
        }

        /// <summary>
        /// Faz a devolução de itens da ordem de compra
        /// </summary>
        /// <param name="purchaseOrderReturnItemList">Itens devolvidos</param>
        /// <param name="userID">Id do usuário</param>
        /// <param name="returnValue">Valor da devolução</param>
        /// <param name="eventDate">Data do evento</param>
        /// <param name="paymentTypeID">Tipo de pagamento</param>
        /// <param name="payed">Informa se foi pago</param>
        public void Return(List<PurchaseOrderReturnItem> purchaseOrderReturnItemList,
            int userID, decimal returnValue, DateTime eventDate, int paymentTypeID, bool payed)
        {
            // ReturnDate is stamped from GetNow, while EventDate comes from the caller.
            // returnValue, paymentTypeID and payed are required here, unlike their optional
            // counterparts in Cancel.
            var now = installAttributes.GetNow();

            // As in Receive, no order id is sent; the returned lines are identified only by the
            // PurchaseOrderItemID values in the table.
            var returnItems = CreatePurchaseOrderReturnItemListParameter(purchaseOrderReturnItemList);

            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("ReturnDate", now);
            query.Add("UserID", userID);
            query.Add("ReturnValue", returnValue);
            query.Add("EventDate", eventDate);
            query.Add("PaymentTypeID", paymentTypeID);
            query.Add("Payed", payed);
            query.Add("PurchaseOrderReturnItemList", Database.GetTableValueParameter(returnItems, "dbo.PurchaseOrderReturnItemTableType"));

            Database.Execute("PurchaseOrderReturn", query, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Atualiza as informações do fornecedor
        /// </summary>
        /// <param name="purchaseOrderID">Id da ordem de compras</param>
        /// <param name="clientID">Id do fornecedor</param>
        /// <param name="officialName">Nome oficial</param>
        /// <param name="personEntityType">Tipo de pessoa</param>
        /// <param name="cpf">CPF</param>
        /// <param name="documentNumber">Documento</param>
        /// <param name="cnpj">CNPJ</param>
        /// <param name="ie">IE</param>
        /// <param name="suframa">Suframa</param>
        public void UpdateSupplierInfo(int purchaseOrderID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
        {
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);

            query.Add("PurchaseOrderID", purchaseOrderID);
            // clientID is the value sent as SupplierID.
            query.Add("SupplierID", clientID);
            query.Add("OfficialName", officialName);
            query.Add("PersonEntityType", personEntityType);

            // Here the entity type is a raw int, and 1 selects the physical-person documents, as
            // PersonEntityTypesEnum.Individual does in Insert. Any other value is treated as a
            // company.
            if (personEntityType == 1)
            {
                if (!String.IsNullOrEmpty(cpf))
                {
                    query.Add("Cpf", cpf);
                }

                if (!String.IsNullOrEmpty(documentNumber))
                {
                    query.Add("DocumentNumber", documentNumber);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(cnpj))
                {
                    query.Add("Cnpj", cnpj);
                }

                if (!string.IsNullOrEmpty(ie))
                {
                    query.Add("Ie", ie);
                }
            }

            // Suframa does not depend on the entity type. It is sent for individuals and companies
            // alike whenever it is non-empty.
            if (!String.IsNullOrEmpty(suframa))
            {
                query.Add("Suframa", suframa);
            }

            Database.Execute("PurchaseOrderUpdateSupplierInfo", query, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Atualiza as informações de cobrança da ordem de compras
        /// </summary>
        /// <param name="purchaseOrderID">Id da ordem de compras</param>
        /// <param name="billingAddress">Endereço de faturamento</param>
        public void UpdateBillingAddress(int purchaseOrderID, SupplierAddress billingAddress)
        {
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);

            query.Add("PurchaseOrderID", purchaseOrderID);
            // The id sent as BillingAddressID is the SupplierAddressID, and every field is sent
            // even when null. A null billingAddress throws here, before any call is made.
            query.Add("BillingAddressID", billingAddress.SupplierAddressID);
            query.Add("BillingAddress", billingAddress.Address);
            query.Add("BillingNumber", billingAddress.Number);
            query.Add("BillingComplement", billingAddress.Complement);
            query.Add("BillingDistrict", billingAddress.District);
            query.Add("BillingCity", billingAddress.City);
            query.Add("BillingState", billingAddress.State);
            query.Add("BillingCountry", billingAddress.Country);
            query.Add("BillingZipcode", billingAddress.Zipcode);
            query.Add("BillingCityIbgeCode", billingAddress.CityIbgeCode);
            query.Add("BillingStateIbgeCode", billingAddress.StateIbgeCode);

            Database.Execute("PurchaseOrderUpdateBillingAddress", query, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Atualiza as informações de entrega da ordem de compras
        /// </summary>
        /// <param name="purchaseOrderID">Id da ordem de compras</param>
        /// <param name="deliveryAddress">Endereço de entrega</param>
        public void UpdateDeliveryAddress(int purchaseOrderID, SupplierAddress deliveryAddress)
        {
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);

            query.Add("PurchaseOrderID", purchaseOrderID);
            // Mirrors UpdateBillingAddress with the Delivery parameter names: SupplierAddressID
            // becomes DeliveryAddressID, and all fields are sent even when null.
            query.Add("DeliveryAddressID", deliveryAddress.SupplierAddressID);
            query.Add("DeliveryAddress", deliveryAddress.Address);
            query.Add("DeliveryNumber", deliveryAddress.Number);
            query.Add("DeliveryComplement", deliveryAddress.Complement);
            query.Add("DeliveryDistrict", deliveryAddress.District);
            query.Add("DeliveryCity", deliveryAddress.City);
            query.Add("DeliveryState", deliveryAddress.State);
            query.Add("DeliveryCountry", deliveryAddress.Country);
            query.Add("DeliveryZipcode", deliveryAddress.Zipcode);
            query.Add("DeliveryCityIbgeCode", deliveryAddress.CityIbgeCode);
            query.Add("DeliveryStateIbgeCode", deliveryAddress.StateIbgeCode);

            Database.Execute("PurchaseOrderUpdateDeliveryAddress", query, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Atualiza as informações de observação da ordem de compras
        /// </summary>
        /// <param name="purchaseOrderID">Id da ordem de compras</param>
        /// <param name="observation">Observação</param>
        public void UpdateObservation(int purchaseOrderID, string observation)
        {
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);

            query.Add("PurchaseOrderID", purchaseOrderID);
            // observation is passed through as given, so null or empty goes to the procedure
            // unchecked.
            query.Add("Observation", observation);

            Database.Execute("PurchaseOrderUpdateObservation", query, logger, commandTimeout: 180);
        }

        private DataTable CreatePurchaseOrderItemListParameter(List<PurchaseOrderItem> Items)
        {
            // Lines are sorted by Order before being written, and OrderBy is stable, so lines with
            // equal Order keep their incoming sequence. Reassigning the parameter builds a new
            // list and leaves the caller's list in its original order. A null list stays null and
            // yields an empty table.
            Items = Items?.OrderBy(x => x.Order).ToList();
            // Rows.Add below fills cells by position, so this column order, the value order in
            // Rows.Add and the PurchaseOrderItemTableType definition must all agree.
            DataTable dtItems = new DataTable();
            dtItems.Columns.Add("PurchaseOrderItemID", typeof(int));
            dtItems.Columns.Add("PurchaseOrderID", typeof(int));
            dtItems.Columns.Add("Amount", typeof(decimal));
            dtItems.Columns.Add("Received", typeof(decimal));
            dtItems.Columns.Add("Value", typeof(decimal));
            dtItems.Columns.Add("Discount", typeof(decimal));
            dtItems.Columns.Add("Subtotal", typeof(decimal));
            dtItems.Columns.Add("Total", typeof(decimal));
            dtItems.Columns.Add("DiscountPercentage", typeof(decimal));
            dtItems.Columns.Add("ApplyDiscountPercentage", typeof(bool));
            dtItems.Columns.Add("ItemID", typeof(int));
            dtItems.Columns.Add("DescItemUnit", typeof(string));
            dtItems.Columns.Add("ItemGridID", typeof(int));
            dtItems.Columns.Add("ItemUnitID", typeof(int));
            dtItems.Columns.Add("ItemDescription", typeof(string));
            dtItems.Columns.Add("Barcode", typeof(string));
            dtItems.Columns.Add("InStock", typeof(bool));
            dtItems.Columns.Add("Observation", typeof(string));
            dtItems.Columns.Add("Order", typeof(int));
            dtItems.Columns.Add("nItemImported", typeof(int));

            if (Items != null && Items.Count > 0)
            {
                foreach (PurchaseOrderItem soi in Items)
                {
                    // Every line needs Item and Item.ItemUnit. DescItemUnit takes the Code of the
                    // item's unit, not the unit named by the line's own ItemUnitID.
                    // ItemDescription joins barcode and name, so an item with BarCode 7891 and
                    // Name Caneca gets "7891 - Caneca".
                    dtItems.Rows.Add(
                    soi.PurchaseOrderItemID,
                    soi.PurchaseOrderID,
                    soi.Amount,
                    soi.Received,
                    soi.Value,
                    soi.Discount,
                    soi.Subtotal,
                    soi.Total,
                    soi.DiscountPercentage,
                    soi.ApplyDiscountPercentage,
                    soi.ItemID,
                    soi.Item.ItemUnit.Code,
                    soi.ItemGridID,
                    soi.ItemUnitID,
                    string.Format("{0} - {1}", soi.Item.BarCode, soi.Item.Name),
                    soi.Item.BarCode,
                    soi.Item.InStock,
                    soi.Observation,
                    soi.Order,
                    soi.NItemImported);
                }
            }
            return dtItems;
        }

        /// <summary>
        /// Installments are written in list order with no sorting. InstallmentNumber and
        /// InstallmentCount are passed through as given rather than recomputed, and PaymentGuid
        /// goes into a long column.
        /// </summary>
        private DataTable CreatePurchaseOrderInstallmentListParameter(List<PurchaseOrderInstallment> Installments)
        {
            DataTable dtInstallments = new DataTable();
            dtInstallments.Columns.Add("PurchaseOrderInstallmentID", typeof(int));
            dtInstallments.Columns.Add("PurchaseOrderID", typeof(int));
            dtInstallments.Columns.Add("Date", typeof(DateTime));
            dtInstallments.Columns.Add("PurchaseValue", typeof(decimal));
            dtInstallments.Columns.Add("Value", typeof(decimal));
            dtInstallments.Columns.Add("InstallmentNumber", typeof(int));
            dtInstallments.Columns.Add("InstallmentCount", typeof(int));
            dtInstallments.Columns.Add("Description", typeof(string));
            dtInstallments.Columns.Add("PaymentTypeID", typeof(int));
            dtInstallments.Columns.Add("PaymentConditionID", typeof(int));
            dtInstallments.Columns.Add("PaymentGuid", typeof(long));
            dtInstallments.Columns.Add("ManagementAccountID", typeof(int));

            if (Installments != null && Installments.Count > 0)
            {
                foreach (PurchaseOrderInstallment soi in Installments)
                {
                    dtInstallments.Rows.Add(
                    soi.PurchaseOrderInstallmentID,
                    soi.PurchaseOrderID,
                    soi.Date,
                    soi.PurchaseValue,
                    soi.Value,
                    soi.InstallmentNumber,
                    soi.InstallmentCount,
                    soi.Description,
                    soi.PaymentTypeID,
                    soi.PaymentConditionID,
                    soi.PaymentGuid,
                    soi.ManagementAccountID);
                }
            }

            return dtInstallments;
        }

        /// <summary>
        /// Batch and ExpirationDate come from the linked PurchaseOrderItem, which must be present.
        /// The unit id is read through null-conditional access, so a missing unit leaves that cell
        /// without a value.
        /// </summary>
        private DataTable CreatePurchaseOrderReceiveItemListParameter(List<PurchaseOrderReceiveItem> Items)
        {
            DataTable dtItems = new DataTable();
            dtItems.Columns.Add("PurchaseOrderItemID", typeof(int));
            dtItems.Columns.Add("Amount", typeof(decimal));
            dtItems.Columns.Add("Batch", typeof(string));
            dtItems.Columns.Add("ExpirationDate", typeof(DateTime));
            dtItems.Columns.Add("StockPositionID", typeof(int));
            dtItems.Columns.Add("ItemUnitID", typeof(int));

            if (Items != null && Items.Count > 0)
            {
                foreach (PurchaseOrderReceiveItem soi in Items)
                {
                    // Amount is the quantity on the receive item itself, not the ordered amount on
                    // the linked line.
                    dtItems.Rows.Add(
                        soi.PurchaseOrderItemID,
                        soi.Amount,
                        soi.PurchaseOrderItem.Batch,
                        soi.PurchaseOrderItem.ExpirationDate != null ? soi.PurchaseOrderItem.ExpirationDate : null,
                        soi.StockPositionID,
                        soi.PurchaseOrderItem?.ItemUnit?.ItemUnitID != null ? soi.PurchaseOrderItem?.ItemUnit?.ItemUnitID : null);
                }
            }

            return dtItems;
        }

        /// <summary>
        /// Return rows carry the line id, the return and exchange amounts, and the unit of the
        /// linked line when there is one. Here PurchaseOrderItem may be null, because it is only
        /// read through null-conditional access.
        /// </summary>
        private DataTable CreatePurchaseOrderReturnItemListParameter(List<PurchaseOrderReturnItem> Items)
        {
            DataTable dtItems = new DataTable();
            dtItems.Columns.Add("PurchaseOrderItemID", typeof(int));
            dtItems.Columns.Add("ReturnAmount", typeof(decimal));
            dtItems.Columns.Add("ExchangeAmount", typeof(decimal));
            dtItems.Columns.Add("ItemUnitID", typeof(decimal));

            if (Items != null && Items.Count > 0)
            {
                foreach (PurchaseOrderReturnItem soi in Items)
                {
                    dtItems.Rows.Add(
                        soi.PurchaseOrderItemID,
                        soi.ReturnAmount,
                        soi.ExchangeAmount,
                        soi.PurchaseOrderItem?.ItemUnit?.ItemUnitID != null ? soi.PurchaseOrderItem?.ItemUnit?.ItemUnitID : null);
                }
            }

            return dtItems;
        }


        /// <summary>
        /// Pesquisa paginada de ordem de compras
        /// </summary>
        /// <param name="page">Página que será exibida</param>
        /// <param name="pageSize">Quantidade de registros de uma página</param>
        /// <param name="searchTerm">Filtro por nome da ordem de compras</param>
        /// <param name="statusID">Filtro pelo status</param>
        /// <param name="officialName">Filtro pelo nome oficial do fornecedor</param>
        /// <param name="issueDateFrom">Filtro pela data de emissão do fornecedor</param>
        /// <param name="issueDateTo">Filtro pela data de emissão do fornecedor até</param>
        /// <param name="billingDateFrom">Filtro pela data da fatura do fornecedor</param>
        /// <param name="billingDateTo">Filtro pela data da fatura do fornecedor até</param>
        /// <param name="cancelDateFrom">Filtro pela data do cancelamento do fornecedor</param>
        /// <param name="cancelDateTo">Filtro pela data do cancelamento do fornecedor até</param>
        /// <param name="deliveryDateFrom">Filtro pela data da entrega do fornecedor</param>
        /// <param name="deliveryDateTo">Filtro pela data da entrega do fornecedor até</param>
        /// <returns></returns>
        public List<PurchaseOrderExport> Export(
            string searchTerm = null,
            int? statusID = null,
            string officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            DateTime? billingDateFrom = null,
            DateTime? billingDateTo = null,
            DateTime? cancelDateFrom = null,
            DateTime? cancelDateTo = null,
            DateTime? deliveryDateFrom = null,
            DateTime? deliveryDateTo = null)
        {
            // Takes the same filters as GetPagedList except paging, total values and product name,
            // and returns every matching row at once. The status filter is named statusID here,
            // not status as in the paged search.
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);

            if (!String.IsNullOrEmpty(searchTerm))
            {
                query.Add("SearchTerm", searchTerm);
            }
            if (statusID.HasValue)
            {
                query.Add("statusID", statusID);
            }

            if (!String.IsNullOrEmpty(officialName))
            {
                query.Add("officialName", officialName);
            }

            if (issueDateFrom.HasValue)
            {
                query.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                query.Add("issueDateTo", issueDateTo);
            }

            if (billingDateFrom.HasValue)
            {
                query.Add("billingDateFrom", billingDateFrom);
            }

            if (billingDateTo.HasValue)
            {
                query.Add("billingDateTo", billingDateTo);
            }

            if (cancelDateFrom.HasValue)
            {
                query.Add("cancelDateFrom", cancelDateFrom);
            }

            if (cancelDateTo.HasValue)
            {
                query.Add("cancelDateTo", cancelDateTo);
            }

            if (deliveryDateFrom.HasValue)
            {
                query.Add("deliveryDateFrom", deliveryDateFrom);
            }

            if (deliveryDateTo.HasValue)
            {
                query.Add("deliveryDateTo", deliveryDateTo);
            }

            var records = Database.Query<PurchaseOrderExport>("PurchaseOrderExport", query, logger);

            // Labels are derived row by row. Within a row the checks run in a fixed order, and in
            // each chain the first match wins.
            foreach (var record in records)
            {
                // Status ids 7 and 1 short-circuit: both labels get one fixed text and the row
                // skips rounding and the remaining checks. Its OrderBalance therefore stays
                // unrounded and its PurchaseOrderStatus unchanged.
                if (record.PurchaseOrderStatusID == 7)
                {
                    record.PaymentStatus = record.DeliveryStatus = "Cancelado";

                    continue;
                }

                if (record.PurchaseOrderStatusID == 1)
                {
                    record.PaymentStatus = record.DeliveryStatus = "Pendente";

                    continue;
                }

                // Rounding happens before the payment checks, so a residual balance such as 0.004
                // becomes 0 and counts as paid. Math.Round defaults to round-half-to-even, so
                // 0.125 becomes 0.12.
                record.OrderBalance = Math.Round(record.OrderBalance, 2);

                // ItemsToReceive and ReturnedItems are compared against 0 and 1, so a value of 0.5
                // left to receive gives Entregue parcialmente. A row with nothing to receive and
                // nothing returned is Entregue before any later branch is tried.
                if (record.ItemsToReceive == 0 && record.ReturnedItems == 0)
                {
                    record.DeliveryStatus = "Entregue";
                }
                else if (record.ItemsToReceive > 0 && record.ItemsToReceive < 1)
                {
                    record.DeliveryStatus = "Entregue parcialmente";
                }
                else if ((record.ItemsToReceive > 0 && record.DeliveryDate.HasValue && (record.DeliveryDate.Value - DateTime.Now).Days < 0))
                {
                    record.DeliveryStatus = "Atrasado";
                }
                else if (record.ItemsToReceive == 0 && record.ReturnedItems > 0 && record.ReturnedItems < 1)
                {
                    record.DeliveryStatus = "Devolvido parcialmente";
                }
                else if (record.ItemsToReceive == 0 && record.ReturnedItems == 1)
                {
                    record.DeliveryStatus = "Devolvido";
                }
                else
                {
                    record.DeliveryStatus = "Pendente";
                }

                // Payment uses the rounded balance: 0 is Pago, a balance above 0 but below
                // ValueTotal is Pago parcialmente, and anything else is Pendente. That includes a
                // negative balance or one equal to ValueTotal. Example: a balance of 40 on a total
                // of 100 gives Pago parcialmente.
                if (record.OrderBalance == 0)
                {
                    record.PaymentStatus = "Pago";
                }
                else if (record.OrderBalance > 0 && record.OrderBalance < record.ValueTotal)
                {
                    record.PaymentStatus = "Pago parcialmente";
                }
                else
                {
                    record.PaymentStatus = "Pendente";
                }

                // Finalizado is set only when balance, quantity to receive and returned quantity
                // are all zero. Otherwise PurchaseOrderStatus keeps the value the procedure
                // returned.
                if (record.OrderBalance == 0 && record.ItemsToReceive == 0 && record.ReturnedItems == 0)
                {
                    record.PurchaseOrderStatus = "Finalizado";
                }
            }

            return records;
        }

        public List<PurchaseOrderSummary> ListSummaryBySupplierInvoice(string supplierCnpj, string supplierCpf, int invoiceNumber, int invoiceSerie)
        {
            var query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);

            // Cnpj and Cpf are each optional and may both be sent. The invoice number and series
            // are always sent as integers, so a series of 0 is passed on like any other value.
            if (!string.IsNullOrEmpty(supplierCnpj))
            {
                query.Add("SupplierCnpj", supplierCnpj);
            }

            if (!string.IsNullOrEmpty(supplierCpf))
            {
                query.Add("SupplierCpf", supplierCpf);
            }

            query.Add("InvoiceNumber", invoiceNumber);
            query.Add("InvoiceSerie", invoiceSerie);

            return Database.Query<PurchaseOrderSummary>("PurchaseOrderSummaryListBySupplierInvoice", query, logger);
        }

        /// <summary>
        /// Consulta a data da ordem de compra
        /// </summary>
        /// <param name="purchaseOrderID">Filtra pelo identificador da ordem de compra</param>
        /// <returns></returns>   
        public DateTime GetDate(int purchaseOrderID)
        {
            DynamicParameters query = new DynamicParameters();
            query.Add("installID", installAttributes.ClientId);
            query.Add("purchaseOrderID", purchaseOrderID);

            return Database.QuerySingleOrDefault<DateTime>("PurchaseOrderGetDate", query, logger);
        }

        public void UpdateStatus(int purchaseOrderId, PurchaseOrderStatusEnum statusId)
        {
            var query = new DynamicParameters();
            query.Add("InstallId", installAttributes.ClientId);
            query.Add("PurchaseOrderId", purchaseOrderId);
            // The enum is handed to Dapper as is, and Dapper sends enums as their underlying
            // integer value.
            query.Add("PurchaseOrderStatusId", statusId);

            Database.Execute("PurchaseOrderUpdateStatus", query, logger, commandTimeout: 180);
        }

        public void ConsignedReceive(int purchaseOrderId, List<PurchaseOrderItem> purchaseOrderItemList)
        {
            // Takes whole PurchaseOrderItem objects, but only their PurchaseOrderItemID and Amount
            // reach the procedure, through a two-column table.
            var receiveItems = CreatePurchaseOrderConsignedReceiveItemListParameter(purchaseOrderItemList);

            var query = new DynamicParameters();
            query.Add("InstallId", installAttributes.ClientId);
            query.Add("PurchaseOrderId", purchaseOrderId);
            // Dapper drops a leading @ from parameter names, so this name reaches the procedure
            // the same way as the unprefixed names used elsewhere.
            query.Add("@PurchaseOrderConsignedReceiveItem", Database.GetTableValueParameter(receiveItems, @"dbo.PurchaseOrderConsignedReceiveItemTableType"));

            Database.Execute("PurchaseOrderConsignedReceive", query, logger, commandTimeout: 180);
        }

        public void ConsignedReturn(int purchaseOrderId, List<PurchaseOrderReturnItem> returnItemList)
        {
            // Only PurchaseOrderItemID and ReturnAmount of each return item are sent.
            // ExchangeAmount and the unit, which Return passes, are not part of the consigned
            // table.
            var returnItems = CreatePurchaseOrderConsignedReturnItemListParameter(returnItemList);

            var query = new DynamicParameters();
            query.Add("InstallId", installAttributes.ClientId);
            query.Add("PurchaseOrderId", purchaseOrderId);
            query.Add("@PurchaseOrderConsignedReturnItem", Database.GetTableValueParameter(returnItems, @"dbo.PurchaseOrderConsignedReturnItemTableType"));

            Database.Execute("PurchaseOrderConsignedReturn", query, logger, commandTimeout: 180);
        }

        public List<PurchaseOrderReceiveItem> GetConsignedItemsToBill(int purchaseOrderId, int stockLocationId)
        {
            // Takes the same inputs and returns the same type as GetItemsToReceive, but reads from
            // the consigned procedure.
            var query = new DynamicParameters();
            query.Add("InstallId", installAttributes.ClientId);
            query.Add("PurchaseOrderId", purchaseOrderId);
            query.Add("StockLocationId", stockLocationId);

            return Database.Query<PurchaseOrderReceiveItem>("PurchaseOrderConsignedGetItemsToBill", query, logger);
        }

        private DataTable CreatePurchaseOrderConsignedReceiveItemListParameter(List<PurchaseOrderItem> purchaseOrderItemList)
        {
            // Rows are written in list order. A null or empty list gives a table with the two
            // columns and no rows, and that table is still sent.
            DataTable dtItems = new DataTable();
            dtItems.Columns.Add("PurchaseOrderItemId", typeof(int));
            dtItems.Columns.Add("Amount", typeof(decimal));

            if (purchaseOrderItemList != null && purchaseOrderItemList.Count > 0)
            {
                foreach (var item in purchaseOrderItemList)
                {
                    dtItems.Rows.Add(item.PurchaseOrderItemID, item.Amount);
                }
            }

            return dtItems;
        }

        private DataTable CreatePurchaseOrderConsignedReturnItemListParameter(List<PurchaseOrderReturnItem> items)
        {
            // ReturnAmount goes into a column named Amount, matching the two-column shape of the
            // consigned receive table rather than the ReturnAmount name of the regular return
            // table.
            DataTable dtItems = new DataTable();
            dtItems.Columns.Add("PurchaseOrderItemID", typeof(int));
            dtItems.Columns.Add("Amount", typeof(decimal));

            if (items != null && items.Count > 0)
            {
                foreach (PurchaseOrderReturnItem soi in items)
                {
                    dtItems.Rows.Add(soi.PurchaseOrderItemID, soi.ReturnAmount);
                }
            }

            return dtItems;
        }


        /// <summary>
        /// Lista de items para receber de acordo com a ordem de compra
        /// </summary>
        /// <returns></returns>     
        public List<PurchaseOrderReceiveItem> GetItemsToReceive(int purchaseOrderID, int stockLocationID)
        {
            DynamicParameters query = new DynamicParameters();
            // Both ids are sent unchanged alongside the install id, and the procedure's rows come
            // back as receive items without further processing.
            query.Add("installID", installAttributes.ClientId);
            query.Add("PurchaseOrderID", purchaseOrderID);
            query.Add("StockLocationID", stockLocationID);

            return Database.Query<PurchaseOrderReceiveItem>("PurchaseOrderGetItemsToReceive", query, logger);
        }
    }
}
