/*
 * Reads and writes purchase quotes through named stored procedures called with Dapper, and every
 * public method adds the install's ClientId as installID. Get runs one query that returns fifteen
 * result sets and links the flat lists into a single object graph. List, GetPagedList and Export
 * return summary rows, filtered only by the criteria the caller supplies. Insert and Update send
 * the quote, its supplier fields, its addresses and two DataTables in one procedure call; the
 * private helpers build those tables. Cancel and the Update* methods each change one part of a
 * quote.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;
using RalsaZo.Models.Purchase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Purchase
{
    /// <summary>
    /// The only state is the two injected dependencies. Each method builds its own
    /// DynamicParameters, so calls on one instance do not share parameter state.
    /// </summary>
    public class PurchaseBudgetDataAccess
    {
        
        /// <summary>
        /// Supplies ClientId, which every public method sends as installID. It also supplies
        /// GetNow, which Cancel uses to stamp the cancel date.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed unchanged to every Utils.Database call.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Both dependencies are stored without checks, so a null installAttributes only fails
        /// later, on the first read of ClientId.
        /// </summary>
        public PurchaseBudgetDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null when the quote is not found. Otherwise it returns the quote with Supplier,
        /// both addresses, Buyer, Items and Installments filled in, and each nested object resolved
        /// by ID from the lookup result sets.
        /// </summary>
        public PurchaseBudget Get(int purchaseBudgetID)
        {
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("purchaseBudgetID", purchaseBudgetID);

            // The type arguments are positional: ResultN holds the Nth result set of
            // PurchaseBudgetGet. Reordering either the type list or the procedure's queries sends
            // data to the wrong lists. The two CompanyAddress sets are told apart only by
            // position: the third is billing and the fourth is delivery.
            ResultMultiple<PurchaseBudget, Supplier, CompanyAddress, CompanyAddress, PaymentType, PaymentCondition, PurchaseBudgetItem, Item, ItemGrid, Color, Size, ItemUnit, PurchaseBudgetInstallment, ItemImage, Employee> budget =
                Utils.Database.QueryMultiple<PurchaseBudget, Supplier, CompanyAddress, CompanyAddress, PaymentType, PaymentCondition, PurchaseBudgetItem, Item, ItemGrid, Color, Size, ItemUnit, PurchaseBudgetInstallment, ItemImage, Employee>(
                    "PurchaseBudgetGet", Params, logger, 180);

            // FirstOrDefault gives null when no quote matches the ID and install, and null is then
            // returned.
            PurchaseBudget result = budget.Result1.FirstOrDefault();
            if (result == null)
                return null;
            // Single-row sets use FirstOrDefault, so an empty set leaves Supplier, the address or
            // Buyer null instead of throwing.
            result.Supplier = budget.Result2.FirstOrDefault();
            result.BillingAddress = budget.Result3.FirstOrDefault();
            result.DeliveryAddress = budget.Result4.FirstOrDefault();

            // These lookup lists are not attached to the quote directly. They only resolve IDs on
            // installments and items further down.
            List<PaymentType> paymentTypes = budget.Result5;
            List<PaymentCondition> paymentConditions = budget.Result6;

            result.Items = budget.Result7;
            List<Item> items = budget.Result8;
            List<ItemGrid> itemGrids = budget.Result9;
            List<Color> colors = budget.Result10;
            List<Size> sizes = budget.Result11;
            List<ItemUnit> itemUnits = budget.Result12;

            // Result15 is read before Result14 here; only the index matters, not the order in
            // which the lists are read.
            result.Installments = budget.Result13;
            result.Buyer = budget.Result15.FirstOrDefault();
            // Each installment is linked to its payment type and condition by ID. An ID with no
            // match in the lookup lists leaves that property null.
            foreach (var item in result.Installments)
            {
                item.PaymentType = paymentTypes.FirstOrDefault(x => x.PaymentTypeID == item.PaymentTypeID);
                item.PaymentCondition = paymentConditions.FirstOrDefault(x => x.PaymentConditionID == item.PaymentConditionID);
            }

            List<ItemImage> itemImages = budget.Result14;

            // Grids get their Color and Size before the item loop below attaches the same ItemGrid
            // instances to quote items, so those items see fully resolved grids.
            foreach (var ig in itemGrids)
            {
                ig.Color = colors.Where(x => x.ColorID == ig.ColorID).FirstOrDefault();
                ig.Size = sizes.Where(x => x.SizeID == ig.SizeID).FirstOrDefault();
            }

            // Each catalog item gets its unit and every image with its ItemID; an item with no
            // images gets an empty list, not null. These Item instances are the ones attached to
            // quote items below.
            foreach (var it in items)
            {
                it.ItemUnit = itemUnits.Where(x => x.ItemUnitID == it.ItemUnitID).FirstOrDefault();
                it.ItemImageList = itemImages.Where(x => x.ItemID == it.ItemID).ToList();
            }

            // A quote counts as editable only when no purchase order is linked (PurchaseOrderID is
            // 0) and its status is not Cancelado. Only editable quotes can have item warnings.
            bool isEditable = result.PurchaseOrderID == 0 && result.Status != PurchaseBudgetStatusEnum.Cancelado;


            foreach (var soit in result.Items)
            {
                // The next lines dereference soit.Item, so every quote item's ItemID must appear
                // in the Result8 item list.
                soit.Item = items.Where(x => x.ItemID == soit.ItemID).FirstOrDefault();
                soit.ItemUnit = soit.Item.ItemUnit = itemUnits.Where(x => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();

                // Resets the shared Item's unit from the item's own ItemUnitID. Afterwards
                // Item.ItemUnit holds the catalog unit, while soit.ItemUnit keeps the unit chosen
                // on the quote line.
                soit.Item.ItemUnit = soit.Item.ItemUnit = itemUnits.Where(x => x.ItemUnitID == soit.Item.ItemUnitID).FirstOrDefault();
                soit.ItemGrid = itemGrids.Where(x => x.ItemGridID == soit.ItemGridID).FirstOrDefault();

                // When FragmentationItemUnitID is null or matches no loaded unit,
                // FragmentationItemUnit is left null.
                soit.Item.FragmentationItemUnit = itemUnits.FirstOrDefault(x => x.ItemUnitID == soit.Item.FragmentationItemUnitID);
                // The ID is rewritten to the matched unit's ID. For example, 7 stays 7 if unit 7
                // was loaded, but becomes null if Result12 has no unit 7.
                soit.Item.FragmentationItemUnitID = itemUnits.FirstOrDefault(x => x.ItemUnitID == soit.Item.FragmentationItemUnitID)?.ItemUnitID;

                // A line gets a warning when its grid choice disagrees with the item. Example:
                // ItemGridID 0 on an item with InGrid true gives true, and ItemGridID 5 on an item
                // with InGrid false gives true. ItemGridID 0 with InGrid false gives false. Any
                // line on a non-editable quote gives false.
                soit.HasWarnings = isEditable && (
                                                    (soit.ItemGridID == 0 && soit.Item.InGrid)
                                                    || (soit.ItemGridID > 0 && !soit.Item.InGrid)
                                                    );
            }


            return result;
        }

        /// <summary>
        /// Returns every quote of the install, mapped directly by Dapper, with no filters and no
        /// nested objects.
        /// </summary>
        public List<PurchaseBudget> List()
        {
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);

            return Utils.Database.Query<PurchaseBudget>("PurchaseBudgetList", Params, logger);
        }

        /// <summary>
        /// Defaults to page 1 with 20 rows. A null or empty argument means its filter is not
        /// applied.
        /// </summary>
        public PagedList<PurchaseBudget> GetPagedList(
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
                     double? minTotalValue = null,
                     double? maxTotalValue = null,
                     string productName = null)
        {

            // page and pageSize go into the procedure parameters and are also passed separately to
            // ExecutePagedList.
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("page", page);
            Params.Add("pageSize", pageSize);

            // A string filter is added only when non-empty, so an empty string is treated as "not
            // given", the same as null.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                Params.Add("SearchTerm", searchTerm);
            }
            if (status.HasValue)
            {
                Params.Add("status", status);
            }
            if (!string.IsNullOrEmpty(officialName))
            {
                Params.Add("officialName", officialName);
            }
            if (issueDateFrom.HasValue)
            {
                Params.Add("issueDateFrom", issueDateFrom);
            }
            if (issueDateTo.HasValue)
            {
                Params.Add("issueDateTo", issueDateTo);
            }
            if (orderingDateFrom.HasValue)
            {
                Params.Add("orderingDateFrom", orderingDateFrom);
            }
            if (orderingDateTo.HasValue)
            {
                Params.Add("orderingDateTo", orderingDateTo);
            }
            if (cancelDateFrom.HasValue)
            {
                Params.Add("cancelDateFrom", cancelDateFrom);
            }
            if (cancelDateTo.HasValue)
            {
                Params.Add("cancelDateTo", cancelDateTo);
            }
            if (deliveryDateFrom.HasValue)
            {
                Params.Add("deliveryDateFrom", deliveryDateFrom);
            }
            if (deliveryDateTo.HasValue)
            {
                Params.Add("deliveryDateTo", deliveryDateTo);
            }
            if (expirationDateFrom.HasValue)
            {
                Params.Add("expirationDateFrom", expirationDateFrom);
            }
            // The value range bounds are sent as doubles, even though the item tables elsewhere
            // use decimal.
            if (minTotalValue.HasValue)
            {
                Params.Add("minTotalValue", minTotalValue);
            }
            if (maxTotalValue.HasValue)
            {
                Params.Add("maxTotalValue", maxTotalValue);
            }
            if (!string.IsNullOrEmpty(productName))
            {
                Params.Add("productName", productName);
            }
            // Each row is a flat PurchaseBudgetPagedListRecord, with the supplier's columns inline
            // beside the quote's.
            PagedList<PurchaseBudgetPagedListRecord> pagedList = Utils.Database.ExecutePagedList<PurchaseBudgetPagedListRecord>("PurchaseBudgetPagedList", page, pageSize, Params, logger);

            List<PurchaseBudget> items = new List<PurchaseBudget>();
            foreach (var item in pagedList.Items)
            {
                // Each flat row becomes a PurchaseBudget with a nested Supplier, and SupplierID is
                // copied to both. Items, installments, addresses and Buyer keep their default
                // values.
                items.Add(new PurchaseBudget
                {
                    PurchaseBudgetID = item.PurchaseBudgetID,
                    Status = item.Status,
                    IssueDate = item.IssueDate,
                    DeliveryDate = item.DeliveryDate,
                    ExpirationDate = item.ExpirationDate,
                    OrderingDate = item.OrderingDate,
                    CancelDate = item.CancelDate,
                    SupplierID = item.SupplierID,
                    Total = item.Total,
                    Supplier = new Supplier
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

            // The page and pageSize are the caller's values. TotalItems comes from the database
            // paging call, not from the number of rows on this page.
            return new PagedList<PurchaseBudget>(page, pageSize, pagedList.TotalItems, items);
        }

        /// <summary>
        /// Requires a non-null Supplier and a non-null Items list, and every item must have Item
        /// and Item.ItemUnit set, because the table helper reads them. On success the new ID is
        /// written back into purchase.PurchaseBudgetID.
        /// </summary>
        public void Insert(PurchaseBudget purchase)
        {

            // Both tables are built before any parameter is added, so a missing item reference
            // throws before the database is called.
            var PurchaseBudgetItemList = CreatePurchaseBudgetItemListParameter(purchase.Items);
            var PurchaseBudgetInstallmentList = CreatePurchaseBudgetInstallmentListParameter(purchase.Installments);

            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("IssueDate", purchase.IssueDate);
            Params.Add("DeliveryDate", purchase.DeliveryDate);
            Params.Add("ExpirationDate", purchase.ExpirationDate);
            Params.Add("Subtotal", purchase.Subtotal);
            Params.Add("Shipping", purchase.Shipping);
            Params.Add("GeneralDiscount", purchase.GeneralDiscount);
            Params.Add("GeneralDiscountPercentage", purchase.GeneralDiscountPercentage);
            Params.Add("Discount", purchase.Discount);
            Params.Add("GeneralTaxes", purchase.GeneralTaxes);
            Params.Add("Total", purchase.Total);
            Params.Add("Observation", purchase.Observation);
            Params.Add("PaymentTypeID", purchase.PaymentTypeID);
            Params.Add("PaymentConditionID", purchase.PaymentConditionID);
            // The supplier's name and entity type are sent alongside its ID, taken from the
            // Supplier object on the quote.
            Params.Add("SupplierID", purchase.Supplier.SupplierID);
            Params.Add("OfficialName", purchase.Supplier.OfficialName);
            Params.Add("PersonEntityType", purchase.Supplier.PersonEntityType);
            Params.Add("BuyerID", purchase.BuyerID);

            // An Individual supplier sends only Cpf and DocumentNumber; any other type sends only
            // Cnpj and Ie. The other pair is never sent, even when filled, and empty values are
            // left out.
            if (purchase.Supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(purchase.Supplier.Cpf))
                {
                    Params.Add("Cpf", purchase.Supplier.Cpf);
                }

                if (!string.IsNullOrEmpty(purchase.Supplier.DocumentNumber))
                {
                    Params.Add("DocumentNumber", purchase.Supplier.DocumentNumber);
                }                
            }
            else
            {

                if (!string.IsNullOrEmpty(purchase.Supplier.Cnpj))
                {
                    Params.Add("Cnpj", purchase.Supplier.Cnpj);
                }

                if (!string.IsNullOrEmpty(purchase.Supplier.Ie))
                {
                    Params.Add("Ie", purchase.Supplier.Ie);
                }

            }

            // Phone and Email are always added, even when null.
            Params.Add("Phone", purchase.Supplier.Phone);
            Params.Add("Email", purchase.Supplier.Email);

            // Each address is optional. When it is null, none of its eleven parameters are added.
            if (purchase.BillingAddress != null)
            {
                Params.Add("BillingAddressID", purchase.BillingAddress.CompanyAddressID);
                Params.Add("BillingAddress", purchase.BillingAddress.Address);
                Params.Add("BillingNumber", purchase.BillingAddress.Number);
                Params.Add("BillingComplement", purchase.BillingAddress.Complement);
                Params.Add("BillingDistrict", purchase.BillingAddress.District);
                Params.Add("BillingCity", purchase.BillingAddress.City);
                Params.Add("BillingState", purchase.BillingAddress.State);
                Params.Add("BillingCountry", purchase.BillingAddress.Country);
                Params.Add("BillingZipcode", purchase.BillingAddress.Zipcode);
                Params.Add("BillingCityIbgeCode", purchase.BillingAddress.CityIbgeCode);
                Params.Add("BillingStateIbgeCode", purchase.BillingAddress.StateIbgeCode);
            }

            if (purchase.DeliveryAddress != null)
            {
                Params.Add("DeliveryAddressID", purchase.DeliveryAddress.CompanyAddressID);
                Params.Add("DeliveryAddress", purchase.DeliveryAddress.Address);
                Params.Add("DeliveryNumber", purchase.DeliveryAddress.Number);
                Params.Add("DeliveryComplement", purchase.DeliveryAddress.Complement);
                Params.Add("DeliveryDistrict", purchase.DeliveryAddress.District);
                Params.Add("DeliveryCity", purchase.DeliveryAddress.City);
                Params.Add("DeliveryState", purchase.DeliveryAddress.State);
                Params.Add("DeliveryCountry", purchase.DeliveryAddress.Country);
                Params.Add("DeliveryZipcode", purchase.DeliveryAddress.Zipcode);
                Params.Add("DeliveryCityIbgeCode", purchase.DeliveryAddress.CityIbgeCode);
                Params.Add("DeliveryStateIbgeCode", purchase.DeliveryAddress.StateIbgeCode);
            }

            // Each DataTable is passed as a table-valued parameter of the named database type. The
            // helpers' column order has to match that type.
            Params.Add("PurchaseBudgetItemList", Utils.Database.GetTableValueParameter(PurchaseBudgetItemList, "dbo.PurchaseBudgetItemTableType"));
            Params.Add("PurchaseBudgetInstallmentList", Utils.Database.GetTableValueParameter(PurchaseBudgetInstallmentList, "dbo.PurchaseBudgetInstallmentTableType"));

            // The procedure's scalar result is taken as the new quote's ID.
            int purchaseBudgetID = Utils.Database.ExecuteScalar("PurchaseBudgetInsert", Params, logger);

            purchase.PurchaseBudgetID = purchaseBudgetID;
        }

        /// <summary>
        /// Sends the same parameter set as Insert plus PurchaseBudgetID, with the same
        /// preconditions on Supplier and Items. The full item and installment lists are sent every
        /// time, not only the changes.
        /// </summary>
        public void Update(PurchaseBudget purchase)
        {
            var PurchaseBudgetItemList = CreatePurchaseBudgetItemListParameter(purchase.Items);
            var PurchaseBudgetInstallmentList = CreatePurchaseBudgetInstallmentListParameter(purchase.Installments);
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("PurchaseBudgetID", purchase.PurchaseBudgetID);
            Params.Add("IssueDate", purchase.IssueDate);
            Params.Add("DeliveryDate", purchase.DeliveryDate);
            Params.Add("ExpirationDate", purchase.ExpirationDate);
            Params.Add("Subtotal", purchase.Subtotal);
            Params.Add("Shipping", purchase.Shipping);
            Params.Add("GeneralDiscount", purchase.GeneralDiscount);
            Params.Add("GeneralDiscountPercentage", purchase.GeneralDiscountPercentage);
            Params.Add("Discount", purchase.Discount);
            Params.Add("GeneralTaxes", purchase.GeneralTaxes);
            Params.Add("Total", purchase.Total);
            Params.Add("Observation", purchase.Observation);
            Params.Add("PaymentTypeID", purchase.PaymentTypeID);
            Params.Add("PaymentConditionID", purchase.PaymentConditionID);
            Params.Add("SupplierID", purchase.Supplier.SupplierID);
            Params.Add("OfficialName", purchase.Supplier.OfficialName);
            Params.Add("PersonEntityType", purchase.Supplier.PersonEntityType);
            Params.Add("BuyerID", purchase.BuyerID);
            // Same document rule as Insert: only the pair that fits the entity type is sent, and
            // only non-empty values.
            if (purchase.Supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(purchase.Supplier.Cpf))
                {
                    Params.Add("Cpf", purchase.Supplier.Cpf);
                }

                if (!string.IsNullOrEmpty(purchase.Supplier.DocumentNumber))
                {
                    Params.Add("DocumentNumber", purchase.Supplier.DocumentNumber);
                }

            }
            else
            {

                if (!string.IsNullOrEmpty(purchase.Supplier.Cnpj))
                {
                    Params.Add("Cnpj", purchase.Supplier.Cnpj);
                }

                if (!string.IsNullOrEmpty(purchase.Supplier.Ie))
                {
                    Params.Add("Ie", purchase.Supplier.Ie);
                }

            }

            Params.Add("Phone", purchase.Supplier.Phone);
            Params.Add("Email", purchase.Supplier.Email);

            if (purchase.BillingAddress != null)
            {
                Params.Add("BillingAddressID", purchase.BillingAddress.CompanyAddressID);
                Params.Add("BillingAddress", purchase.BillingAddress.Address);
                Params.Add("BillingNumber", purchase.BillingAddress.Number);
                Params.Add("BillingComplement", purchase.BillingAddress.Complement);
                Params.Add("BillingDistrict", purchase.BillingAddress.District);
                Params.Add("BillingCity", purchase.BillingAddress.City);
                Params.Add("BillingState", purchase.BillingAddress.State);
                Params.Add("BillingCountry", purchase.BillingAddress.Country);
                Params.Add("BillingZipcode", purchase.BillingAddress.Zipcode);
                Params.Add("BillingCityIbgeCode", purchase.BillingAddress.CityIbgeCode);
                Params.Add("BillingStateIbgeCode", purchase.BillingAddress.StateIbgeCode);
            }

            if (purchase.DeliveryAddress != null)
            {
                Params.Add("DeliveryAddressID", purchase.DeliveryAddress.CompanyAddressID);
                Params.Add("DeliveryAddress", purchase.DeliveryAddress.Address);
                Params.Add("DeliveryNumber", purchase.DeliveryAddress.Number);
                Params.Add("DeliveryComplement", purchase.DeliveryAddress.Complement);
                Params.Add("DeliveryDistrict", purchase.DeliveryAddress.District);
                Params.Add("DeliveryCity", purchase.DeliveryAddress.City);
                Params.Add("DeliveryState", purchase.DeliveryAddress.State);
                Params.Add("DeliveryCountry", purchase.DeliveryAddress.Country);
                Params.Add("DeliveryZipcode", purchase.DeliveryAddress.Zipcode);
                Params.Add("DeliveryCityIbgeCode", purchase.DeliveryAddress.CityIbgeCode);
                Params.Add("DeliveryStateIbgeCode", purchase.DeliveryAddress.StateIbgeCode);
            }

            Params.Add("PurchaseBudgetItemList", Utils.Database.GetTableValueParameter(PurchaseBudgetItemList, "dbo.PurchaseBudgetItemTableType"));
            Params.Add("PurchaseBudgetInstallmentList", Utils.Database.GetTableValueParameter(PurchaseBudgetInstallmentList, "dbo.PurchaseBudgetInstallmentTableType"));

            // Nothing is returned and the quote object is not changed.
            Utils.Database.Execute("PurchaseBudgetUpdate", Params, logger, 180);
        }

        /// <summary>
        /// Marks a quote cancelled through PurchaseBudgetCancel. No state is checked here before
        /// the call.
        /// </summary>
        public void Cancel(int purchaseBudgetID)
        {
            // The cancel date is the install's current time from GetNow, read once before the
            // parameters are built.
            DateTime timeNow = installAttributes.GetNow();

            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("PurchaseBudgetID", purchaseBudgetID);
            Params.Add("CancelDate", timeNow);

            Utils.Database.Execute("PurchaseBudgetCancel", Params, logger, 180);
        }

        /// <summary>
        /// personEntityType arrives as a raw int. The value 1 selects the Cpf/DocumentNumber branch
        /// and any other value selects Cnpj/Ie. Suframa is sent only by this method, and only when
        /// non-empty.
        /// </summary>
        public void UpdateSupplierInfo(int purchaseBudgetID, int supplierID, string officialName, int personEntityType, string cpf
            , string documentNumber, string cnpj, string ie, string suframa)
        {
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("PurchaseBudgetID", purchaseBudgetID);
            Params.Add("SupplierID", supplierID);
            Params.Add("OfficialName", officialName);
            Params.Add("PersonEntityType", personEntityType);
            if (personEntityType == 1)
            {
                if (!string.IsNullOrEmpty(cpf))
                {
                    Params.Add("Cpf", cpf);
                }

                if (!string.IsNullOrEmpty(documentNumber))
                {
                    Params.Add("DocumentNumber", documentNumber);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(cnpj))
                {
                    Params.Add("Cnpj", cnpj);
                }

                if (!string.IsNullOrEmpty(ie))
                {
                    Params.Add("Ie", ie);
                }
            }

            if(!string.IsNullOrEmpty(suframa))
            {
                Params.Add("Suframa", suframa);
            }

            Utils.Database.Execute("PurchaseBudgetUpdateSupplierInfo", Params, logger, 180);
        }

        /// <summary>
        /// The observation is sent as given, so null or an empty string goes through unchanged.
        /// </summary>
        public void UpdateObservation(int purchaseBudgetID, string observation)
        {
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("PurchaseBudget", purchaseBudgetID);
            Params.Add("Observation", observation);

            Utils.Database.Execute("PurchaseBudgetUpdateObservation", Params, this.logger, 180);
        }

        /// <summary>
        /// billingAddress must be non-null. It sends the same eleven fields, under the same names,
        /// as the billing block in Insert and Update.
        /// </summary>
        public void UpdateBillingAddress(int purchaseBudgetID, CompanyAddress billingAddress)
        {
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("PurchaseBudgetID", purchaseBudgetID);
            Params.Add("BillingAddressID", billingAddress.CompanyAddressID);
            Params.Add("BillingAddress", billingAddress.Address);
            Params.Add("BillingNumber", billingAddress.Number);
            Params.Add("BillingComplement", billingAddress.Complement);
            Params.Add("BillingDistrict", billingAddress.District);
            Params.Add("BillingCity", billingAddress.City);
            Params.Add("BillingState", billingAddress.State);
            Params.Add("BillingCountry", billingAddress.Country);
            Params.Add("BillingZipcode", billingAddress.Zipcode);
            Params.Add("BillingCityIbgeCode", billingAddress.CityIbgeCode);
            Params.Add("BillingStateIbgeCode", billingAddress.StateIbgeCode);

            Utils.Database.Execute("PurchaseBudgetUpdateBillingAddress", Params, this.logger, 180);
        }

        /// <summary>
        /// deliveryAddress must be non-null. It sends the same eleven fields, under the same names,
        /// as the delivery block in Insert and Update.
        /// </summary>
        public void UpdateDeliveryAddress(int purchaseBudgetID, CompanyAddress deliveryAddress)
        {
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);
            Params.Add("PurchaseBudgetID", purchaseBudgetID);
            Params.Add("DeliveryAddressID", deliveryAddress.CompanyAddressID);
            Params.Add("DeliveryAddress", deliveryAddress.Address);
            Params.Add("DeliveryNumber", deliveryAddress.Number);
            Params.Add("DeliveryComplement", deliveryAddress.Complement);
            Params.Add("DeliveryDistrict", deliveryAddress.District);
            Params.Add("DeliveryCity", deliveryAddress.City);
            Params.Add("DeliveryState", deliveryAddress.State);
            Params.Add("DeliveryCountry", deliveryAddress.Country);
            Params.Add("DeliveryZipcode", deliveryAddress.Zipcode);
            Params.Add("DeliveryCityIbgeCode", deliveryAddress.CityIbgeCode);
            Params.Add("DeliveryStateIbgeCode", deliveryAddress.StateIbgeCode);

            Utils.Database.Execute("PurchaseBudgetUpdateDeliveryAddress", Params, this.logger, 180);
        }

        /// <summary>
        /// Builds the rows for dbo.PurchaseBudgetItemTableType, one per quote item.
        /// </summary>
        private DataTable CreatePurchaseBudgetItemListParameter(List<PurchaseBudgetItem> Items)
        {

            // Rows are sorted by Order before they are added, so the procedure gets them in that
            // order whatever order the caller's list has. Only the local parameter is reassigned;
            // the caller's list is not changed.
            Items = Items.OrderBy(x => x.Order).ToList();
            // Rows are added by position, so this column order must match the table type's column
            // order.
            var purchaseBudgetItemTable = new DataTable();
            purchaseBudgetItemTable.Columns.Add("PurchaseBudgetItemID", typeof(int));
            purchaseBudgetItemTable.Columns.Add("PurchaseBudgetID", typeof(int));
            purchaseBudgetItemTable.Columns.Add("Amount", typeof(decimal));
            purchaseBudgetItemTable.Columns.Add("Value", typeof(decimal));
            purchaseBudgetItemTable.Columns.Add("Discount", typeof(decimal));
            purchaseBudgetItemTable.Columns.Add("Subtotal", typeof(decimal));
            purchaseBudgetItemTable.Columns.Add("Total", typeof(decimal));
            purchaseBudgetItemTable.Columns.Add("DiscountPercentage", typeof(decimal));
            purchaseBudgetItemTable.Columns.Add("ApplyDiscountPercentage", typeof(bool));
            purchaseBudgetItemTable.Columns.Add("ItemID", typeof(int));
            purchaseBudgetItemTable.Columns.Add("DescItemUnit", typeof(string));
            purchaseBudgetItemTable.Columns.Add("ItemGridID", typeof(int));
            purchaseBudgetItemTable.Columns.Add("ItemUnitID", typeof(int));
            purchaseBudgetItemTable.Columns.Add("ItemDescription", typeof(string));
            purchaseBudgetItemTable.Columns.Add("Barcode", typeof(string));
            purchaseBudgetItemTable.Columns.Add("Observation", typeof(string));
            purchaseBudgetItemTable.Columns.Add("Order", typeof(int));

            // An empty list gives a table that has the columns but no rows.
            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    // DescItemUnit is the code of the catalog item's unit. ItemDescription joins
                    // barcode and name: for example, BarCode "789" and Name "Bolt" give "789 -
                    // Bolt".
                    purchaseBudgetItemTable.Rows.Add(
                     new object[] {
                            item.PurchaseBudgetItemID,
                            item.PurchaseBudgetID ,
                            item.Amount,
                            item.Value,
                            item.Discount,
                            item.Subtotal,
                            item.Total,
                            item.DiscountPercentage,
                            item.ApplyDiscountPercentage,
                            item.ItemID,
                            item.Item.ItemUnit.Code,
                            item.ItemGridID,
                            item.ItemUnitID,
                            string.Format("{0} - {1}",item.Item.BarCode, item.Item.Name),
                            item.Item.BarCode,
                            item.Observation,
                            item.Order
                    });
                }
            }

            return purchaseBudgetItemTable;
        }

        /// <summary>
        /// Builds the rows for dbo.PurchaseBudgetInstallmentTableType. A null or empty list gives a
        /// table with the columns but no rows.
        /// </summary>
        private DataTable CreatePurchaseBudgetInstallmentListParameter(List<PurchaseBudgetInstallment> Installments)
        {
            var purchaseBudgetInstallmentTable = new DataTable();
            purchaseBudgetInstallmentTable.Columns.Add("PurchaseBudgetInstallmentID", typeof(int));
            purchaseBudgetInstallmentTable.Columns.Add("PurchaseBudgetID", typeof(int));
            purchaseBudgetInstallmentTable.Columns.Add("Date", typeof(DateTime));
            purchaseBudgetInstallmentTable.Columns.Add("PurchaseValue", typeof(decimal));
            purchaseBudgetInstallmentTable.Columns.Add("Value", typeof(decimal));
            purchaseBudgetInstallmentTable.Columns.Add("InstallmentNumber", typeof(int));
            purchaseBudgetInstallmentTable.Columns.Add("InstallmentCount", typeof(int));
            purchaseBudgetInstallmentTable.Columns.Add("Description", typeof(string));
            purchaseBudgetInstallmentTable.Columns.Add("PaymentTypeID", typeof(int));
            purchaseBudgetInstallmentTable.Columns.Add("PaymentConditionID", typeof(int));
            // PaymentGuid is held as a long, and the installment's value must fit that column
            // type.
            purchaseBudgetInstallmentTable.Columns.Add("PaymentGuid", typeof(long));

            if (Installments != null && Installments.Count > 0)
            {
                foreach (var item in Installments)
                {
                    // Values are added by position in the same order as the columns above.
                    purchaseBudgetInstallmentTable.Rows.Add(
                     new object[] {
                            item.PurchaseBudgetInstallmentID,
                            item.PurchaseBudgetID,
                            item.Date,
                            item.PurchaseValue,
                            item.Value,
                            item.InstallmentNumber,
                            item.InstallmentCount,
                            item.Description,
                            item.PaymentTypeID,
                            item.PaymentConditionID,
                            item.PaymentGuid
                        });
                }

            }

            return purchaseBudgetInstallmentTable;
        }

        /// <summary>
        /// Uses the same date and text filters as GetPagedList but no paging, so it returns every
        /// matching row. It has no total-value or product filters.
        /// </summary>
        public List<PurchaseBudgetExport> Export(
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
            DateTime? expirationDateTo = null)
        {

            // The status filter goes under the name "statusID" here, unlike "status" in
            // GetPagedList.
            DynamicParameters Params = new DynamicParameters();
            Params.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                Params.Add("SearchTerm", searchTerm);
            }
            if (statusID.HasValue)
            {
                Params.Add("statusID", statusID);
            }
            if (!string.IsNullOrEmpty(officialName))
            {
                Params.Add("officialName", officialName);
            }
            if (issueDateFrom.HasValue)
            {
                Params.Add("issueDateFrom", issueDateFrom);
            }
            if (issueDateTo.HasValue)
            {
                Params.Add("issueDateTo", issueDateTo);
            }
            if (orderingDateFrom.HasValue)
            {
                Params.Add("orderingDateFrom", orderingDateFrom);
            }
            if (orderingDateTo.HasValue)
            {
                Params.Add("orderingDateTo", orderingDateTo);
            }
            if (cancelDateFrom.HasValue)
            {
                Params.Add("cancelDateFrom", cancelDateFrom);
            }
            if (cancelDateTo.HasValue)
            {
                Params.Add("cancelDateTo", cancelDateTo);
            }
            if (deliveryDateFrom.HasValue)
            {
                Params.Add("deliveryDateFrom", deliveryDateFrom);
            }
            if (deliveryDateTo.HasValue)
            {
                Params.Add("deliveryDateTo", deliveryDateTo);
            }
            if (expirationDateFrom.HasValue)
            {
                Params.Add("expirationDateFrom", expirationDateFrom);
            }
            if (expirationDateTo.HasValue)
            {
                Params.Add("expirationDateTo", expirationDateTo);
            }
            // Rows are mapped directly to PurchaseBudgetExport with no further linking.
            return Utils.Database.Query<PurchaseBudgetExport>("PurchaseBudgetExport", Params, logger);
        }
    }
}
