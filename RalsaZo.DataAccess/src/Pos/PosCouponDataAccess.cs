/*
 * Reads and writes point-of-sale coupons by calling stored procedures through Dapper. The list and
 * export methods send only the filters that were actually given. The three loaders fetch one
 * coupon as many result sets and link the related rows in memory by matching IDs. Insert, Update,
 * Return and CouponReturn flatten child collections into DataTables and send them as table-valued
 * parameters next to the coupon's scalar fields. Every procedure call gets the install's ClientId
 * and the shared logger, and the class keeps no other state between calls.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Pos
{
    /// <summary>
    /// Data-access class for coupons. Each public method builds its own DynamicParameters and makes
    /// one procedure call, except Get, which also reads lookup lists through other data-access
    /// classes. Instances can be reused, since nothing is cached between calls.
    /// </summary>
    public class PosCouponDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which every call sends to scope the procedure to this install. It
        /// also supplies GetNow, which Cancel and Return use to stamp their dates.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed to every Database call, and to the other data-access objects that Get creates, so
        /// their failures are logged in the same place.
        /// </summary>
        private readonly ILogger logger;
        public PosCouponDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        
        /// <summary>
        /// Returns one page of coupon headers. Each PosCouponPagedListRecord is a flat row that is
        /// reshaped into a Coupon with a nested Client. Filters that are null or empty are left out
        /// of the call.
        /// </summary>
        public PagedList<Coupon> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, bool? isCanceled = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, int? sellerID = null, string operatorName = null, string pdvName = null,string numberInvoice = null,bool? isDelivery = null)
        {
            // Only added parameters reach the procedure, so a filter that is left out falls back
            // to whatever default the procedure declares for it.
            DynamicParameters dp = new DynamicParameters();

            // page and pageSize go both into the parameters and to ExecutePagedList below, so the
            // procedure and the wrapper work from the same paging values.
            dp.Add("installID", this.installAttributes.ClientId);
            dp.Add("page", page);
            dp.Add("pageSize", pageSize);

            // An empty search term is treated like null. Searching for "" sends no SearchTerm at
            // all, rather than matching on an empty string.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                dp.Add("SearchTerm", searchTerm);
            }

            if (isCanceled.HasValue)
            {
                dp.Add("isCanceled", isCanceled);
            }

            if (!string.IsNullOrEmpty(officialName))
            {
                dp.Add("officialName", officialName);
            }

            if (issueDateFrom.HasValue)
            {
                dp.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                dp.Add("issueDateTo", issueDateTo);
            }

            // A sellerID of 0 is treated as no filter here. Export and ExportWithItens send 0 as a
            // seller filter. For example, sellerID 0 lists every seller on this page but passes
            // @sellerID = 0 to the exports.
            if (sellerID.HasValue && sellerID.Value != 0)
            {
                dp.Add("sellerID", sellerID);
            }

            if (!string.IsNullOrEmpty(operatorName))
            {
                dp.Add("operatorName", operatorName);
            }

            if (!string.IsNullOrEmpty(pdvName))
            {
                dp.Add("pdvName", pdvName);
            }

            if (!string.IsNullOrEmpty(numberInvoice))
            {
                dp.Add("numberInvoice", numberInvoice);
            }

            if (isDelivery.HasValue)
            {
                dp.Add("isDelivery", isDelivery);
            }

            // result.TotalItems is the count across all pages and is kept for the PagedList.
            // result.Items holds only the rows of the requested page.
            var result = Database.ExecutePagedList<PosCouponPagedListRecord>("PosCouponPagedList", page, pageSize, dp, this.logger);

            // Builds a new list rather than exposing the records, so callers only see Coupon
            // objects. An empty page gives an empty list, not null.
            List<Coupon> coupons = new List<Coupon>();

            foreach (var item in result.Items)
            {
                // ClientID is copied onto both the coupon and its nested Client, so both agree.
                // Only the client fields carried by the paged record are filled in, and the rest
                // of the Client keeps its defaults.
                coupons.Add(new Coupon
                {
                    CouponID = item.CouponID,
                    IsCanceled = item.IsCanceled,
                    IssueDate = item.IssueDate,
                    CancelDate = item.CancelDate,
                    ClientID = item.ClientID,
                    Total = item.Total,
                    Balance = item.Balance,
                    Client = new Client
                    {
                        ClientID = item.ClientID,
                        OfficialName = item.OfficialName,
                        PersonEntityType = item.PersonEntityType,
                        Cpf = item.Cpf,
                        DocumentNumber = item.DocumentNumber,
                        Cnpj = item.Cnpj,
                        Ie = item.Ie
                    },
                    InNfe = item.InNfe,
                    InNfce = item.InNfce,
                    InCfe = item.InCfe,
                    InNFse = item.InNFse,
                    Email = item.Email,
                    InvoiceInformation = item.InvoiceInformation,
                    IsDelivery = item.IsDelivery,
                    InvoiceNumber = item.InvoiceNumber,
                    InvoiceSerie = item.InvoiceSerie,
                    InvoiceIssueDate = item.InvoiceIssueDate
                });
            }

            // The page and pageSize passed in are echoed back, not values read from the result.
            return new PagedList<Coupon>(page, pageSize, result.TotalItems, coupons);
        }

        /// <summary>
        /// Returns the coupon rows with their items for export, unpaged. Filters follow the same
        /// skip-if-empty rule as GetPagedList, apart from sellerID.
        /// </summary>
        public List<PosCouponExportWithItens> ExportWithItens(
            string searchTerm = null,
            bool? isCanceled = null,
            string officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            int? sellerID = null)
        {
            DynamicParameters dp = new DynamicParameters();

            // No paging parameters are sent, so the procedure returns every matching row in one
            // list.
            dp.Add("installID", this.installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                dp.Add("SearchTerm", searchTerm);
            }

            if (isCanceled.HasValue)
            {
                dp.Add("isCanceled", isCanceled);
            }

            if (!string.IsNullOrEmpty(officialName))
            {
                dp.Add("officialName", officialName);
            }

            if (issueDateFrom.HasValue)
            {
                dp.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                dp.Add("issueDateTo", issueDateTo);
            }

            // Unlike GetPagedList, any sellerID value, including 0, is sent as a filter here.
            if (sellerID.HasValue)
            {
                dp.Add("sellerID", sellerID);
            }

            // Rows map straight onto PosCouponExportWithItens by column name, with no reshaping.
            return Database.Query<PosCouponExportWithItens>("PosCouponExportWithItens", dp, this.logger);
        }

        /// <summary>
        /// Same filters and parameter names as ExportWithItens, but calls PosCouponExport and maps
        /// to PosCouponExport rows.
        /// </summary>
        public List<PosCouponExport> Export(
            string searchTerm = null,
            bool? isCanceled = null,
            string officialName = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null,
            int? sellerID = null)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                dp.Add("SearchTerm", searchTerm);
            }

            if (isCanceled.HasValue)
            {
                dp.Add("isCanceled", isCanceled);
            }

            if (!string.IsNullOrEmpty(officialName))
            {
                dp.Add("officialName", officialName);
            }

            if (issueDateFrom.HasValue)
            {
                dp.Add("issueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                dp.Add("issueDateTo", issueDateTo);
            }

            if (sellerID.HasValue)
            {
                dp.Add("sellerID", sellerID);
            }

            // The procedure decides what the rows contain; this method only forwards the filters.
            return Database.Query<PosCouponExport>("PosCouponExport", dp, this.logger);
        }

        /// <summary>
        /// Cancels one coupon. The cancel date is always the install's current time, while
        /// eventDate, cancelValue, payed and paymentTypeID are sent only when the caller supplies
        /// them.
        /// </summary>
        public void Cancel(int couponID, decimal? cancelValue,bool? payed, int? paymentTypeID, DateTime? eventDate)
        {

            // GetNow comes from the install attributes rather than DateTime.Now, so the stamp
            // follows the install's own clock.
            DateTime now = this.installAttributes.GetNow();
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            dp.Add("CouponID", couponID);
            // CancelDate and EventDate are separate: CancelDate records when the call ran, and
            // EventDate is what the caller passed in.
            dp.Add("CancelDate", now);

            // Optional values are left out when null. This lets the procedure tell "not given"
            // apart from a value the caller supplied.
            if (cancelValue.HasValue)
            {
                dp.Add("CancelValue", cancelValue);
            }
            if (eventDate.HasValue)
            {
                dp.Add("EventDate", eventDate);
            }
            if (payed.HasValue)
            {
                dp.Add("Payed", payed);
            }

            if (paymentTypeID.HasValue)
            {
                dp.Add("PaymentTypeID", paymentTypeID);
            }
            // Nothing is returned. Failures surface only through whatever Database.Execute does on
            // error.
            Database.Execute("PosCouponCancel", dp, this.logger, 180);
        }

        /// <summary>
        /// Records a return of items from a coupon. Each PosCouponReturnItem becomes one row of a
        /// table-valued parameter. The int returned is the scalar produced by PosCouponReturn.
        /// </summary>
        public int Return(List<PosCouponReturnItem> posCouponReturnItemList, int userID, decimal returnValue, DateTime eventDate, int paymentTypeID, bool payed)
        {

            // The return date is taken from the install clock, while eventDate is the caller's
            // business date.
            DateTime now = this.installAttributes.GetNow();
            // The DataTable must be built before the parameters are sent. Its column order is
            // fixed by CreatePosCouponReturnItemListParameter to match
            // dbo.PosCouponReturnItemTableType.
            var posCouponReturnItemListDataTable = this.CreatePosCouponReturnItemListParameter(posCouponReturnItemList);

            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);
            dp.Add("ReturnDate", now);
            dp.Add("UserID", userID);
            dp.Add("ReturnValue", returnValue);
            dp.Add("EventDate", eventDate);
            dp.Add("PaymentTypeID", paymentTypeID);
            dp.Add("Payed", payed);
            // The table type name must match the user-defined table type in the database, or the
            // procedure call will fail.
            dp.Add("PosCouponReturnItemList", Database.GetTableValueParameter(posCouponReturnItemListDataTable, "dbo.PosCouponReturnItemTableType"));
            // Unlike Cancel, every argument is sent even when it holds a default value, because
            // none of them are nullable.
            return Database.ExecuteScalar("PosCouponReturn", dp, this.logger);

        }


        /// <summary>
        /// Loads one coupon and its whole graph from PosCouponGet. Every lookup set, such as units,
        /// colors, sizes, payment types, stock locations and tax codes, comes back in the same call
        /// and is matched by ID. Missing matches are left null.
        /// </summary>
        public Coupon GetFromDb(int couponID)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            dp.Add("CouponID", couponID);
            // Two distinct PaymentType sets come back: result set 14 and result set 17. Three
            // ClientAddress sets come back: all addresses of the client, then billing, then
            // delivery.
            var result = Database.QueryMultiple<
                Coupon,
                Client,
                Employee,
                CouponItem,
                Item,
                ItemGrid,
                Color,
                Size,
                ItemUnit,
                ClientAddress,
                ClientAddress,
                ClientAddress,
                CouponPayment,
                PaymentType,
                CouponItemReturn,
                Models.Stock.StockLocation,
                PaymentType,
                CouponInstallment,
                CouponPaymentCustom,
                Ncm,
                TaxItemType,
                Cest>("PosCouponGet", dp, this.logger, 180);

            // PosCouponGet returns its result sets in the order of the generic arguments above, so
            // the order of those arguments must stay in step with the procedure. If no coupon row
            // comes back, null is returned, as Get does.
            Coupon currentCoupon = result.Result1.FirstOrDefault();
            if (currentCoupon == null)
            {
                return null;
            }
            // A coupon without a client row still gets an empty Client. Later code can then read
            // Client members without a null check.
            currentCoupon.Client = result.Result2.FirstOrDefault();
            if (currentCoupon.Client == null)
            {
                currentCoupon.Client = new Client();
            }

            // Seller and operator are both picked from the same employee set by ID. If no employee
            // matches, the property is null.
            var emps = result.Result3;
            currentCoupon.Seller = emps.Where(x => x.EmployeeID == currentCoupon.SellerID).FirstOrDefault();
            currentCoupon.Operator = emps.Where(x => x.EmployeeID == currentCoupon.OperatorID).FirstOrDefault();

            // The item rows are copied into a new list, so currentCoupon.Items is never null even
            // when result set 4 is empty.
            currentCoupon.Items = new List<CouponItem>();
            foreach (var item in result.Result4)
            {
                currentCoupon.Items.Add(item);
            }

            // These sets are lookup tables. They are joined to the items below by ID, each by a
            // linear search.
            var items = result.Result5;
            var itemGrids = result.Result6;
            var colors = result.Result7;
            var sizes = result.Result8;
            var itemUnits = result.Result9;


            // Client cannot be null at this point because of the empty-Client replacement above,
            // so the address list is always attached.
            if (currentCoupon.Client != null)
            {
                currentCoupon.Client.ClientAddressList = result.Result10;
            }
            currentCoupon.BillingAddress = result.Result11.FirstOrDefault();
            currentCoupon.DeliveryAddress = result.Result12.FirstOrDefault();
            var payments =
                result.Result13;

            // An empty payment set is replaced with a new empty list, which keeps the payment loop
            // below free of null checks.
            currentCoupon.Payments = payments.Any() ? payments : new List<CouponPayment>();

            var paymentType = result.Result14;
            // This first pass links payments to result set 14. The loop near the end assigns
            // PaymentType again from result set 17, so the later match is the one that sticks, and
            // it is null when set 17 has no row for that ID.
            if (payments.Any() && paymentType.Any())
            {
                currentCoupon.Payments.ToList().ForEach(x =>
                {
                    x.PaymentType = paymentType.Where(y => y.PaymentTypeID == x.PaymentTypeID).FirstOrDefault();
                });
            }
            // Returned items are taken as they come back. Their Item, unit, payment type and stock
            // location are filled in further down.
            currentCoupon.ItemsDevolution = result.Result15;
            var stockLocations = result.Result16;
            // Result set 17 is the payment-type list used for both returns and payments below.
            // Result set 14 is used only by the first pass above.
            var paymentTypes = result.Result17;
            var installments = result.Result18;
            currentCoupon.PaymentsCustom = result.Result19;
            var ncms = result.Result20;
            var itemTypes = result.Result21;
            var cests = result.Result22;
            // Items must be fully linked before the coupon-item loop. The else branch there copies
            // Item.ItemUnit, which this loop sets.
            foreach (var item in items)
            {
                item.ItemUnit = itemUnits.Where(x => x.ItemUnitID == item.ItemUnitID).FirstOrDefault();
                item.Ncm = ncms.Where(x => x.NcmID == item.NcmID).FirstOrDefault();
                item.TaxItemType = itemTypes.Where(x => x.TaxItemTypeID == item.TaxItemTypeID).FirstOrDefault();
                item.Cest = cests.Where(x => x.CestID == item.CestID).FirstOrDefault();
            }

            // Grid rows get their color and size here, before they are attached to coupon items,
            // so each coupon item receives a fully linked grid.
            foreach (var itemEvent in itemGrids)
            {
                itemEvent.Color = colors.Where(x => x.ColorID == itemEvent.ColorID).FirstOrDefault();
                itemEvent.Size = sizes.Where(x => x.SizeID == itemEvent.SizeID).FirstOrDefault();
            }

            // Each coupon item is linked to its catalog Item, its unit and its grid variant.
            foreach (CouponItem soit in currentCoupon.Items)
            {
                soit.Item = items.Where(x => x.ItemID == soit.ItemID).FirstOrDefault();
                // A positive ItemUnitID means the coupon item carries its own unit. A value of 0
                // or less means it takes its unit from the catalog item. For example, with
                // ItemUnitID 0 and an item whose unit is 3, the coupon item ends with ItemUnitID 3
                // and that unit's Code as MeasureUnit.
                if (soit.ItemUnitID > 0)
                {
                    soit.ItemUnit = itemUnits.Where(x => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();
                }
                else
                {
                    // The fallback writes the unit ID back onto the coupon item, so a later save
                    // sends the catalog unit instead of 0.
                    soit.ItemUnitID = soit.Item.ItemUnitID;
                    soit.ItemUnit = soit.Item.ItemUnit;
                    soit.MeasureUnit = soit.Item.ItemUnit.Code;
                }
                // The grid is matched on both ItemGridID and ItemID, so a grid ID shared by two
                // items cannot attach the wrong item's variant.
                soit.ItemGrid = itemGrids.Where(x => x.ItemGridID == soit.ItemGridID && x.ItemID == soit.ItemID).FirstOrDefault();


            }

            // Returned items take their unit from the catalog item's ItemUnitID, not from any unit
            // stored on the return row. Their payment type and stock location are matched by ID.
            foreach (var i in currentCoupon.ItemsDevolution)
            {
                i.Item = items.Where(x => x.ItemID == i.ItemID).FirstOrDefault();
                if (i.Item != null)
                {
                    // Without a matching Item the unit stays unset, because there is no ItemUnitID
                    // to look up.
                    i.ItemUnit = itemUnits.Where(x => x.ItemUnitID == i.Item.ItemUnitID).FirstOrDefault();
                }
                // The payment type used for the refund is resolved from result set 17.
                i.ReturnPaymentType = paymentTypes.Where(x => x.PaymentTypeID == i.PaymentTypeID).FirstOrDefault();

                i.StockLocation = stockLocations.Where(x => x.StockLocationID == i.StockLocationID).FirstOrDefault();


            }


            // Payment types are matched again here from result set 17, and each payment gets its
            // own installments by CouponPaymentID.
            foreach (var p in currentCoupon.Payments)
            {
                // This overwrites the PaymentType set from result set 14 earlier.
                p.PaymentType = paymentTypes.Where(x => x.PaymentTypeID == p.PaymentTypeID).FirstOrDefault();
                // ToList gives each payment its own list. A payment with no installments gets an
                // empty list, not null.
                p.Installments = installments.Where(x => x.CouponPaymentID == p.CouponPaymentID).ToList();
            }

            return currentCoupon;
        }

        /// <summary>
        /// Loads one coupon like GetFromDb, but PosCouponGetUsingCache returns only the coupon's
        /// own rows. Units, colors, sizes, tax codes, payment types and stock locations are read
        /// through their own data-access classes' List calls and matched in memory. A missing
        /// coupon row returns null.
        /// </summary>
        public Coupon Get(int couponID)
        {

            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);
            
            dp.Add("CouponID", couponID);
            
            // Thirteen result sets come back, in this order. The three ClientAddress sets are
            // again all addresses, then billing, then delivery.
            var result = Database.QueryMultiple<
                Coupon,
                Client,
                Employee,
                CouponItem,
                Item,
                ItemGrid,
                ClientAddress,
                ClientAddress,
                ClientAddress,
                CouponPayment,
                CouponItemReturn,
                CouponInstallment,
                CouponPaymentCustom>("PosCouponGetUsingCache", dp, this.logger, 180);

            // As in GetFromDb, no coupon row means null, and a missing client row becomes an empty
            // Client.
            Coupon currentCoupon = result.Result1.FirstOrDefault();
            if (currentCoupon == null)
            {
                return null;
            }
            currentCoupon.Client = result.Result2.FirstOrDefault();
            if (currentCoupon.Client == null)
            {
                currentCoupon.Client = new Client();
            }

            var emps = result.Result3;
            currentCoupon.Seller = emps.Where(x => x.EmployeeID == currentCoupon.SellerID).FirstOrDefault();
            currentCoupon.Operator = emps.Where(x => x.EmployeeID == currentCoupon.OperatorID).FirstOrDefault();

            currentCoupon.Items = new List<CouponItem>();
            // The rows are copied into a new list so that Items is never null, even when there are
            // no item rows.
            result.Result4.ForEach(x => { currentCoupon.Items.Add(x); });

            var items = result.Result5;
            var itemGrids = result.Result6;

            if (currentCoupon.Client != null)
            {
                currentCoupon.Client.ClientAddressList = result.Result7;
            }
            currentCoupon.BillingAddress = result.Result8.FirstOrDefault();
            currentCoupon.DeliveryAddress = result.Result9.FirstOrDefault();
            var payments = result.Result10;


            currentCoupon.Payments = payments.Any() ? payments : new List<CouponPayment>();


            currentCoupon.ItemsDevolution = result.Result11;
            var installments = result.Result12;

            currentCoupon.PaymentsCustom = result.Result13;            

            // Each lookup list below is read through its own data-access object, which shares this
            // install and logger, so every lookup is scoped to the same ClientId.
            var postDataAccess = new PosDataAccess(installAttributes, logger);
            var ncms = postDataAccess.PosNcmList();
            var itemTypes = postDataAccess.PosItemTypeList();
            var cests = postDataAccess.PosCestList();

            // Units must be loaded before the item loop below, which needs them for the
            // Item.ItemUnit links.
            var itemUnits = new Catalog.ItemUnitDataAccess(installAttributes, logger).List();

            // This loop must run before the coupon-item loop, whose else branch reads
            // Item.ItemUnit as set here.
            foreach (var item in items)
            {
                item.ItemUnit = itemUnits.Where(x => x.ItemUnitID == item.ItemUnitID).FirstOrDefault();
                item.Ncm = ncms.Where(x => x.NcmID == item.NcmID).FirstOrDefault();
                item.TaxItemType = itemTypes.Where(x => x.TaxItemTypeID == item.TaxItemTypeID).FirstOrDefault();
                item.Cest = cests.Where(x => x.CestID == item.CestID).FirstOrDefault();
            }

            // Colors and sizes are full lists from the catalog, used to complete each grid row
            // before it is attached to a coupon item.
            var colors = new Catalog.ColorDataAccess(installAttributes, logger).List();
            var sizes = new Catalog.SizeDataAccess(installAttributes, logger).List();

            foreach (var itemEvent in itemGrids)
            {
                itemEvent.Color = colors.Where(x => x.ColorID == itemEvent.ColorID).FirstOrDefault();
                itemEvent.Size = sizes.Where(x => x.SizeID == itemEvent.SizeID).FirstOrDefault();
            }

            // The rules are the same as in GetFromDb: a positive ItemUnitID keeps the coupon
            // item's own unit, otherwise the unit and MeasureUnit are taken from the catalog item.
            foreach (CouponItem soit in currentCoupon.Items)
            {
                soit.Item = items.Where(x => x.ItemID == soit.ItemID).FirstOrDefault();
                if (soit.ItemUnitID > 0)
                {
                    soit.ItemUnit = itemUnits.Where(x => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();
                }
                else
                {
                    // The unit ID is written back so that a later Update sends a real unit instead
                    // of 0.
                    soit.ItemUnitID = soit.Item.ItemUnitID;
                    soit.ItemUnit = soit.Item.ItemUnit;
                    soit.MeasureUnit = soit.Item.ItemUnit.Code;
                }
                soit.ItemGrid = itemGrids.Where(x => x.ItemGridID == soit.ItemGridID && x.ItemID == soit.ItemID).FirstOrDefault();
            }

            // One payment-type list serves both returns and payments, so the two are always
            // resolved against the same data.
            var paymentGet = new Financial.PaymentTypeDataAccess(installAttributes, logger);
            var returnPaymentType = paymentGet.List();

            var stockPaymentLocation = new Stock.StockLocationDataAccess(installAttributes, logger);
            var stockPaymentLocationsList = stockPaymentLocation.List();

            // Returned items are linked to item, unit, refund payment type and stock location by
            // ID. A missing match is left null.
            foreach (var i in currentCoupon.ItemsDevolution)
            {
                i.Item = items.Where(x => x.ItemID == i.ItemID).FirstOrDefault();
                if (i.Item != null)
                {
                    i.ItemUnit = itemUnits.Where(x => x.ItemUnitID == i.Item.ItemUnitID).FirstOrDefault();
                }
                i.ReturnPaymentType = returnPaymentType.Where(x => x.PaymentTypeID == i.PaymentTypeID).FirstOrDefault();

                i.StockLocation = stockPaymentLocationsList.Where(x => x.StockLocationID == i.StockLocationID).FirstOrDefault();


            }


            // Every payment gets its type and its own installment list, which is empty when there
            // is no matching CouponPaymentID.
            foreach (var p in currentCoupon.Payments)
            {
                p.PaymentType = returnPaymentType.Where(x => x.PaymentTypeID == p.PaymentTypeID).FirstOrDefault();
                p.Installments = installments.Where(x => x.CouponPaymentID == p.CouponPaymentID).ToList();
            }
            return currentCoupon;
        }

        /// <summary>
        /// Reads the same procedure as GetFromDb, with the same result sets. It does not load
        /// installments or custom payments, and uses result set 14 as the payment types for both
        /// payments and returns. A missing coupon row returns null, as in GetFromDb.
        /// </summary>
        public Coupon SimpleGet(int couponID)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            dp.Add("CouponID", couponID);
            // The generic argument order must match the result-set order of PosCouponGet, exactly
            // as in GetFromDb.
            var result = Database.QueryMultiple<
                Coupon,
                Client,
                Employee,
                CouponItem,
                Item,
                ItemGrid,
                Color,
                Size,
                ItemUnit,
                ClientAddress,
                ClientAddress,
                ClientAddress,
                CouponPayment,
                PaymentType,
                CouponItemReturn,
                Models.Stock.StockLocation,
                PaymentType,
                CouponInstallment,
                CouponPaymentCustom,
                Ncm,
                TaxItemType,
                Cest>("PosCouponGet", dp, this.logger, 180);

            Coupon currentCoupon = result.Result1.FirstOrDefault();
            if (currentCoupon == null)
            {
                return null;
            }
            currentCoupon.Client = result.Result2.FirstOrDefault();
            if (currentCoupon.Client == null)
            {
                currentCoupon.Client = new Client();
            }

            var emps = result.Result3;
            currentCoupon.Seller = emps.Where(x => x.EmployeeID == currentCoupon.SellerID).FirstOrDefault();
            currentCoupon.Operator = emps.Where(x => x.EmployeeID == currentCoupon.OperatorID).FirstOrDefault();

            currentCoupon.Items = new List<CouponItem>();
            foreach (var item in result.Result4)
            {
                currentCoupon.Items.Add(item);
            }

            var items = result.Result5;
            var itemGrids = result.Result6;
            var colors = result.Result7;
            var sizes = result.Result8;
            var itemUnits = result.Result9;


            if (currentCoupon.Client != null)
            {
                currentCoupon.Client.ClientAddressList = result.Result10;
            }
            currentCoupon.BillingAddress = result.Result11.FirstOrDefault();
            currentCoupon.DeliveryAddress = result.Result12.FirstOrDefault();
            var payments =
                result.Result13;

            currentCoupon.Payments = payments.Any() ? payments : new List<CouponPayment>();

            // Result set 14 is the only payment-type set read in this method.
            var paymentType = result.Result14;
            if (payments.Any() && paymentType.Any())
            {
                currentCoupon.Payments.ToList().ForEach(x =>
                {
                    x.PaymentType = paymentType.Where(y => y.PaymentTypeID == x.PaymentTypeID).FirstOrDefault();
                });
            }
            // Result sets 17, 18 and 19 come back but are not read, so payments get no
            // installments here and PaymentsCustom stays at its default.
            currentCoupon.ItemsDevolution = result.Result15;
            // Stock locations from result set 16 are matched to returned items below.
            var stockLocations = result.Result16;
            var ncms = result.Result20;
            var itemTypes = result.Result21;
            var cests = result.Result22;
            foreach (var item in items)
            {
                item.ItemUnit = itemUnits.Where(x => x.ItemUnitID == item.ItemUnitID).FirstOrDefault();
                item.Ncm = ncms.Where(x => x.NcmID == item.NcmID).FirstOrDefault();
                item.TaxItemType = itemTypes.Where(x => x.TaxItemTypeID == item.TaxItemTypeID).FirstOrDefault();
                item.Cest = cests.Where(x => x.CestID == item.CestID).FirstOrDefault();
            }

            foreach (var itemEvent in itemGrids)
            {
                itemEvent.Color = colors.Where(x => x.ColorID == itemEvent.ColorID).FirstOrDefault();
                itemEvent.Size = sizes.Where(x => x.SizeID == itemEvent.SizeID).FirstOrDefault();
            }

            foreach (CouponItem soit in currentCoupon.Items)
            {
                soit.Item = items.Where(x => x.ItemID == soit.ItemID).FirstOrDefault();
                if (soit.ItemUnitID > 0)
                {
                    soit.ItemUnit = itemUnits.Where(x => x.ItemUnitID == soit.ItemUnitID).FirstOrDefault();
                }
                else
                {
                    // Unlike GetFromDb and Get, this fallback copies the unit ID and unit but does
                    // not set MeasureUnit.
                    soit.ItemUnitID = soit.Item.ItemUnitID;
                    soit.ItemUnit = soit.Item.ItemUnit;
                }
                soit.ItemGrid = itemGrids.Where(x => x.ItemGridID == soit.ItemGridID && x.ItemID == soit.ItemID).FirstOrDefault();


            }


            foreach (var i in currentCoupon.ItemsDevolution)
            {
                i.Item = items.Where(x => x.ItemID == i.ItemID).FirstOrDefault();
                if (i.Item != null)
                {
                    i.ItemUnit = itemUnits.Where(x => x.ItemUnitID == i.Item.ItemUnitID).FirstOrDefault();
                }
                // Refund payment types come from result set 14, the same set used for the coupon's
                // payments.
                i.ReturnPaymentType = paymentType.Where(x => x.PaymentTypeID == i.PaymentTypeID).FirstOrDefault();

                i.StockLocation = stockLocations.Where(x => x.StockLocationID == i.StockLocationID).FirstOrDefault();


            }


            // The first pass above already assigned these types from the same set, so this loop
            // gives the same result.
            foreach (var p in currentCoupon.Payments)
            {
                p.PaymentType = paymentType.Where(x => x.PaymentTypeID == p.PaymentTypeID).FirstOrDefault();
            }

            return currentCoupon;
        }

        /// <summary>
        /// Records returns for several coupons at once. The IDs go in as one table-valued
        /// parameter, together with originID.
        /// </summary>
        public void CouponReturn(List<int> couponIDList, int originID)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);
            dp.Add("originID", originID);

            // A null or empty list still produces a table with the CouponID column and no rows, so
            // the procedure always receives a valid parameter.
            var couponIDTableParameter = this.CreateCouponIDListParameter(couponIDList);

            dp.Add("CouponIDList", Database.GetTableValueParameter(couponIDTableParameter, "dbo.CouponIDTableType"));

            // Nothing is returned to the caller.
            Database.Execute("CouponDevolutionInsert", dp, this.logger, 180);
        }

        /// <summary>
        /// Builds a one-column table for dbo.CouponIDTableType. The column name and type must match
        /// that table type.
        /// </summary>
        private DataTable CreateCouponIDListParameter(List<int> couponIDList)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("CouponID", typeof(int));
            

            // Duplicate IDs are not removed. Each list entry becomes its own row, in list order.
            if (couponIDList != null && couponIDList.Count > 0)
            {
                foreach (var couponID in couponIDList)
                {
                    dt.Rows.Add(new object[]
                    {
                        couponID
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Reads the summary for one coupon. The result is the type's default, null, when the
        /// procedure returns no row.
        /// </summary>
        public CouponSummary GetSummary(int couponID)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            dp.Add("couponID", couponID);

            // The wrapper is asked for at most a single row, and the columns map onto
            // CouponSummary by name.
            return Database.QuerySingleOrDefault<CouponSummary>("CouponSummaryGet", dp, this.logger);
        }


        /// <summary>
        /// Lists coupon summaries that match a search term.
        /// </summary>
        public List<CouponSummary> ListCouponSummary(string searchTerm)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            // Unlike the other searches, searchTerm is always sent, even when it is null or empty,
            // so the procedure gets the raw value.
            dp.Add("searchTerm", searchTerm);


            return Database.Query<CouponSummary>("CouponListSummary", dp, this.logger);
        }

        /// <summary>
        /// A second Export overload that filters by POS, client, employee, coupon ID range and
        /// issue date, and returns CouponExport rows from CouponExport.
        /// </summary>
        public List<CouponExport> Export(
            string searchTerm = null,
            int? posID = null,
            int? clientID = null,
            int? employeeID = null,
            int? couponIDFrom = null,
            int? couponIDTo = null,
            DateTime? issueDateFrom = null,
            DateTime? issueDateTo = null
        )
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                dp.Add("SearchTerm", searchTerm);
            }


            if (posID.HasValue)
            {               
                dp.Add("PosID", posID);
            }

            if (clientID.HasValue)
            {
                dp.Add("ClientID", clientID);
            }

            if (employeeID.HasValue)
            {
                dp.Add("EmployeeID", employeeID);
            }

            // The coupon ID range is sent as two separate bounds. Either bound can be given on its
            // own.
            if (couponIDFrom.HasValue)
            {
                dp.Add("CouponIDFrom", couponIDFrom);
            }

            if (couponIDTo.HasValue)
            {
                dp.Add("CouponIDTo", couponIDTo);
            }

            if (issueDateFrom.HasValue)
            {
                dp.Add("IssueDateFrom", issueDateFrom);
            }

            if (issueDateTo.HasValue)
            {
                dp.Add("IssueDateTo", issueDateTo);
            }

            // Filters not set are omitted, so the procedure applies its own defaults for them.
            return Database.Query<CouponExport>("CouponExport", dp, this.logger);

        }

        /// <summary>
        /// Saves a new coupon. Items, events, payments, installments and item events each go in as
        /// a table-valued parameter with the header fields. The ID that PosCouponInsert returns is
        /// written into coupon.CouponID.
        /// </summary>
        public void Insert(Coupon coupon)
        {
            // coupon.Items and coupon.Payments must not be null, since ToList is called on them
            // directly. coupon.Events may be null.
            DataTable posCouponItemListIDListParameter = this.CreatePosCouponItemListParameter(coupon.Items.ToList());
            // The same payment list feeds two tables. Building the payment table can also replace
            // a duplicate payment OfflineID on the coupon's own payment objects.
            DataTable posCouponPaymentListIDListParameter = this.CreatePosCouponPaymentListParameter(coupon.Payments.ToList());
            DataTable posCouponInstallmentListIDListParameter = this.CreatePosCouponInstallmentListParameter(coupon.Payments.ToList());

            DataTable eventListIDListParameter = this.CreatePosCouponEventListParameter(coupon.Events);

            // Item events are flattened from all items into one list, because the procedure takes
            // them as a single table.
            var couponItemEvents = new List<CouponItemEvent>();

            // Items whose ItemEvent is null are skipped. Events keep the order of items, then the
            // order within each item.
            coupon.Items.Where(x => x.ItemEvent != null).ToList().ForEach(item =>
            {
                item.ItemEvent.ToList().ForEach(itemEvent =>
                {
                    couponItemEvents.Add(itemEvent);
                });
            });

            DataTable posCouponItemEventListIDListParameter = this.CreatePosCouponItemEventListParameter(couponItemEvents);


            // The header values are sent as given, including nulls, except for the optional groups
            // below, which are added only when present.
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);
            dp.Add("OfflineID", coupon.OfflineID);
            dp.Add("PosID", coupon.PosID);
            dp.Add("OperatorID", coupon.OperatorID);
            dp.Add("SellerID", coupon.SellerID);
            dp.Add("IssueDate", coupon.IssueDate);
            dp.Add("Subtotal", coupon.Subtotal);
            dp.Add("Discount", coupon.Discount);
            dp.Add("Total", coupon.Total);
            dp.Add("PaidValue", coupon.PaidValue);
            dp.Add("ReturnValue", coupon.ReturnValue);
            dp.Add("IsCanceled", coupon.IsCanceled);
            dp.Add("InvoiceID", coupon.InvoiceID);
            dp.Add("InvoiceServiceID", coupon.InvoiceServiceID);
            dp.Add("InvoiceNumber", coupon.InvoiceNumber);
            dp.Add("InvoiceSerie", coupon.InvoiceSerie);
            dp.Add("InvoiceInformation", coupon.InvoiceInformation);
            dp.Add("IsContigency", coupon.IsContigency);
            dp.Add("ContingencyDate", coupon.ContingencyDate);
            dp.Add("ECFNumber", coupon.ECFNumber);            
            dp.Add("COO", coupon.COO);
            dp.Add("Email", coupon.Email);
            dp.Add("FinancialOrigin", coupon.FinancialOrigin);
            dp.Add("DeliveryStartDate", coupon.DeliveryStartDate);
            dp.Add("DeliveryEndDate", coupon.DeliveryEndDate);
            dp.Add("DeliveryPersonName", coupon.DeliveryPersonName);
            dp.Add("IsDelivery", coupon.IsDelivery);
            dp.Add("TotalDeliveryFee", coupon.TotalDeliveryFee);
            dp.Add("TotalTip", coupon.TotalTip);
            dp.Add("ClientIdCode", coupon.ClientIdCode);
            dp.Add("HasCourtesy", coupon.HasCourtesy);
            dp.Add("IsTakeOut", coupon.IsTakeOut);
            dp.Add("IsScheduled", coupon.IsScheduled);
            dp.Add("ScheduledDateTime", coupon.ScheduledDateTime);
            dp.Add("DeliveryPartnerID", coupon.DeliveryPartnerID);
            // coupon.Client must not be null, because its ID, name and entity type are read
            // unconditionally.
            dp.Add("ClientID", coupon.Client.ClientID);
            dp.Add("OfficialName", coupon.Client.OfficialName);
            dp.Add("PersonEntityType", (int)coupon.Client.PersonEntityType);
            // For an Individual, only Cpf and DocumentNumber are sent. For every other entity
            // type, only Cnpj and Ie are sent. Empty values in the chosen pair are left out.
            if (coupon.Client.PersonEntityType == Models.Person.PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(coupon.Client.Cpf))
                {
                    dp.Add("Cpf", coupon.Client.Cpf);
                }

                if (!string.IsNullOrEmpty(coupon.Client.DocumentNumber))
                {
                    dp.Add("DocumentNumber", coupon.Client.DocumentNumber);
                }

            }
            else
            {
                if (!string.IsNullOrEmpty(coupon.Client.Cnpj))
                {
                    dp.Add("Cnpj", coupon.Client.Cnpj);
                }

                if (!string.IsNullOrEmpty(coupon.Client.Ie))
                {
                    dp.Add("Ie", coupon.Client.Ie);
                }
            }


            // Each address is sent field by field only when it exists. A coupon without a billing
            // or delivery address sends none of those parameters.
            if (coupon.BillingAddress != null)
            {
                dp.Add("BillingAddressID", coupon.BillingAddress.ClientAddressID);
                dp.Add("BillingAddress", coupon.BillingAddress.Address);
                dp.Add("BillingNumber", coupon.BillingAddress.Number);
                dp.Add("BillingComplement", coupon.BillingAddress.Complement);
                dp.Add("BillingDistrict", coupon.BillingAddress.District);
                dp.Add("BillingCity", coupon.BillingAddress.City);
                dp.Add("BillingState", coupon.BillingAddress.State);
                dp.Add("BillingCountry", coupon.BillingAddress.Country);
                dp.Add("BillingZipcode", coupon.BillingAddress.Zipcode);
            }

            if (coupon.DeliveryAddress != null)
            {
                dp.Add("DeliveryAddressID", coupon.DeliveryAddress.ClientAddressID);
                dp.Add("DeliveryAddress", coupon.DeliveryAddress.Address);
                dp.Add("DeliveryNumber", coupon.DeliveryAddress.Number);
                dp.Add("DeliveryComplement", coupon.DeliveryAddress.Complement);
                dp.Add("DeliveryDistrict", coupon.DeliveryAddress.District);
                dp.Add("DeliveryCity", coupon.DeliveryAddress.City);
                dp.Add("DeliveryState", coupon.DeliveryAddress.State);
                dp.Add("DeliveryCountry", coupon.DeliveryAddress.Country);
                dp.Add("DeliveryZipcode", coupon.DeliveryAddress.Zipcode);
            }

            // Only the IDs of the delivery person and delivery type are sent, never their other
            // fields.
            if (coupon.Deliveryman != null)
            {
                dp.Add("DeliverymanID", coupon.Deliveryman.DeliverymanID);
            }

            if (coupon.DeliveryType != null)
            {
                dp.Add("DeliveryTypeID", coupon.DeliveryType.DeliveryTypeID);
            }

            // DeliverySequence is sent only by Insert; Update does not pass it.
            if (coupon.DeliverySequence != null)
            {
                dp.Add("DeliverySequence", coupon.DeliverySequence);
            }

            // Cancel fields are sent only when set, so a coupon that is not canceled passes no
            // CancelDate or CancelUserID.
            if (coupon.CancelDate.HasValue)
            {
                dp.Add("CancelDate", coupon.CancelDate.Value);
            }

            if (coupon.CancelUserID != null)
            {
                dp.Add("CancelUserID", coupon.CancelUserID.Value);
            }

            // PartnerID is cast to int and sent as LoyaltAppID, and the partner response JSON goes
            // as LoyaltDataJson.
            if (coupon.PartnerID.HasValue)
            {
                dp.Add("LoyaltAppID", (int)coupon.PartnerID.Value);
            }

            if (coupon.PartnerDataResponseJson != null)
            {
                dp.Add("LoyaltDataJson", coupon.PartnerDataResponseJson);
            }

            // Each table is passed with the user-defined table type it must match. The column
            // order in each Create method has to follow that type.
            dp.Add("PosCouponItemList", Database.GetTableValueParameter(posCouponItemListIDListParameter, "dbo.PosCouponItemTableType"));
            dp.Add("PosCouponEventList", Database.GetTableValueParameter(eventListIDListParameter, "dbo.PosCouponEventTableType"));
            dp.Add("PosCouponPaymentList", Database.GetTableValueParameter(posCouponPaymentListIDListParameter, "dbo.PosCouponPaymentTableType"));
            dp.Add("PosCouponInstallmentList", Database.GetTableValueParameter(posCouponInstallmentListIDListParameter, "dbo.PosCouponInstallmentTableType"));
            dp.Add("PosCouponItemEventList", Database.GetTableValueParameter(posCouponItemEventListIDListParameter, "dbo.PosCouponItemEventTableType"));

            // The scalar that comes back is taken as the new coupon ID and stored on the object
            // passed in.
            var couponId = Database.ExecuteScalar("PosCouponInsert", dp, this.logger);
            coupon.CouponID = couponId;
        }

        /// <summary>
        /// Saves changes to an existing coupon found by CouponID. It sends items, payments and
        /// installments as tables. Events and item events are not sent, and neither are IssueDate,
        /// IsScheduled, ScheduledDateTime, DeliveryPartnerID or DeliverySequence.
        /// </summary>
        public void Update(Coupon coupon)
        {

            // As in Insert, Items and Payments must not be null. Building the payment table can
            // also rename duplicate payment OfflineIDs on the coupon.
            DataTable posCouponItemListIDListParameter = this.CreatePosCouponItemListParameter(coupon.Items.ToList());
            DataTable posCouponPaymentListIDListParameter = this.CreatePosCouponPaymentListParameter(coupon.Payments.ToList());
            DataTable posCouponInstallmentListIDListParameter = this.CreatePosCouponInstallmentListParameter(coupon.Payments.ToList());

            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);
            // CouponID identifies the row to update, alongside installID.
            dp.Add("CouponID", coupon.CouponID);
            dp.Add("OfflineID", coupon.OfflineID);
            dp.Add("PosID", coupon.PosID);
            dp.Add("OperatorID", coupon.OperatorID);
            dp.Add("SellerID", coupon.SellerID);
            dp.Add("Subtotal", coupon.Subtotal);
            dp.Add("Discount", coupon.Discount);
            dp.Add("Total", coupon.Total);
            dp.Add("PaidValue", coupon.PaidValue);
            dp.Add("ReturnValue", coupon.ReturnValue);
            dp.Add("IsCanceled", coupon.IsCanceled);
            dp.Add("InvoiceID", coupon.InvoiceID);
            dp.Add("InvoiceServiceID", coupon.InvoiceServiceID);
            dp.Add("InvoiceNumber", coupon.InvoiceNumber);
            dp.Add("InvoiceSerie", coupon.InvoiceSerie);
            dp.Add("InvoiceInformation", coupon.InvoiceInformation);
            dp.Add("IsContigency", coupon.IsContigency);
            dp.Add("ContingencyDate", coupon.ContingencyDate);
            dp.Add("ECFNumber", coupon.ECFNumber);
            dp.Add("COO", coupon.COO);
            dp.Add("Email", coupon.Email);
            dp.Add("FinancialOrigin", coupon.FinancialOrigin);
            dp.Add("DeliveryStartDate", coupon.DeliveryStartDate);
            dp.Add("DeliveryEndDate", coupon.DeliveryEndDate);
            dp.Add("DeliveryPersonName", coupon.DeliveryPersonName);
            dp.Add("IsDelivery", coupon.IsDelivery);
            dp.Add("TotalDeliveryFee", coupon.TotalDeliveryFee);
            dp.Add("TotalTip", coupon.TotalTip);
            dp.Add("ClientIdCode", coupon.ClientIdCode);
            dp.Add("HasCourtesy", coupon.HasCourtesy);
            dp.Add("IsTakeOut", coupon.IsTakeOut);
            // Client is required here too. The same Individual and non-Individual split decides
            // which document fields are sent.
            dp.Add("ClientID", coupon.Client.ClientID);
            dp.Add("OfficialName", coupon.Client.OfficialName);
            dp.Add("PersonEntityType", (int)coupon.Client.PersonEntityType);
            if (coupon.Client.PersonEntityType == Models.Person.PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(coupon.Client.Cpf))
                {
                    dp.Add("Cpf", coupon.Client.Cpf);
                }

                if (!string.IsNullOrEmpty(coupon.Client.DocumentNumber))
                {
                    dp.Add("DocumentNumber", coupon.Client.DocumentNumber);
                }

            }
            else
            {
                if (!string.IsNullOrEmpty(coupon.Client.Cnpj))
                {
                    dp.Add("Cnpj", coupon.Client.Cnpj);
                }

                if (!string.IsNullOrEmpty(coupon.Client.Ie))
                {
                    dp.Add("Ie", coupon.Client.Ie);
                }
            }


            if (coupon.BillingAddress != null)
            {
                dp.Add("BillingAddressID", coupon.BillingAddress.ClientAddressID);
                dp.Add("BillingAddress", coupon.BillingAddress.Address);
                dp.Add("BillingNumber", coupon.BillingAddress.Number);
                dp.Add("BillingComplement", coupon.BillingAddress.Complement);
                dp.Add("BillingDistrict", coupon.BillingAddress.District);
                dp.Add("BillingCity", coupon.BillingAddress.City);
                dp.Add("BillingState", coupon.BillingAddress.State);
                dp.Add("BillingCountry", coupon.BillingAddress.Country);
                dp.Add("BillingZipcode", coupon.BillingAddress.Zipcode);
            }

            if (coupon.DeliveryAddress != null)
            {
                dp.Add("DeliveryAddressID", coupon.DeliveryAddress.ClientAddressID);
                dp.Add("DeliveryAddress", coupon.DeliveryAddress.Address);
                dp.Add("DeliveryNumber", coupon.DeliveryAddress.Number);
                dp.Add("DeliveryComplement", coupon.DeliveryAddress.Complement);
                dp.Add("DeliveryDistrict", coupon.DeliveryAddress.District);
                dp.Add("DeliveryCity", coupon.DeliveryAddress.City);
                dp.Add("DeliveryState", coupon.DeliveryAddress.State);
                dp.Add("DeliveryCountry", coupon.DeliveryAddress.Country);
                dp.Add("DeliveryZipcode", coupon.DeliveryAddress.Zipcode);
            }

            if (coupon.Deliveryman != null)
            {
                dp.Add("DeliverymanID", coupon.Deliveryman.DeliverymanID);
            }

            if (coupon.DeliveryType != null)
            {
                dp.Add("DeliveryTypeID", coupon.DeliveryType.DeliveryTypeID);
            }

            if (coupon.CancelDate != null)
            {
                dp.Add("CancelDate", coupon.CancelDate.Value);
            }

            if (coupon.CancelUserID != null)
            {
                dp.Add("CancelUserID", coupon.CancelUserID.Value);
            }

            if (coupon.PartnerID.HasValue)
            {
                dp.Add("LoyaltAppID", (int)coupon.PartnerID.Value);
            }

            if (coupon.PartnerDataResponseJson != null)
            {
                dp.Add("LoyaltDataJson", coupon.PartnerDataResponseJson);
            }
            // Only three tables go to PosCouponUpdate, against five in Insert.
            dp.Add("PosCouponItemList", Database.GetTableValueParameter(posCouponItemListIDListParameter, "dbo.PosCouponItemTableType"));
            dp.Add("PosCouponPaymentList", Database.GetTableValueParameter(posCouponPaymentListIDListParameter, "dbo.PosCouponPaymentTableType"));
            dp.Add("PosCouponInstallmentList", Database.GetTableValueParameter(posCouponInstallmentListIDListParameter, "dbo.PosCouponInstallmentTableType"));

            Database.Execute("PosCouponUpdate", dp, this.logger, 180);
        }

        /// <summary>
        /// Looks up the server ID of a coupon from the offline ID it was created with, so a client
        /// that saved offline can find its server record.
        /// </summary>
        public int GetIDByOfflineID(string offlineID)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            dp.Add("offlineID", offlineID);

            // The scalar is returned as an int. What comes back for an unknown offlineID depends
            // on the procedure.
            return Database.ExecuteScalar("PosCouponGetIDByOfflineID", dp, this.logger);
        }

        /// <summary>
        /// Runs PosCouponClearAllFinance for one coupon. The scalar it returns is discarded.
        /// </summary>
        public void ClearAllFinance(int couponID)
        {
            DynamicParameters dp = new DynamicParameters();

            dp.Add("installID", this.installAttributes.ClientId);

            dp.Add("couponID", couponID);

            // ExecuteScalar is used, but its value is ignored, so callers only see whether the
            // call completed.
            Database.ExecuteScalar("PosCouponClearAllFinance", dp, this.logger);
        }

        /// <summary>
        /// Flattens coupon items into a table for dbo.PosCouponItemTableType. Values are added by
        /// position, so the column list and the value array must stay in the same order.
        /// </summary>
        private DataTable CreatePosCouponItemListParameter(List<CouponItem> Items)
        {
            DataTable dt = new DataTable();

            // These column names and types follow the table type. Adding or moving one here means
            // changing the row array below and the database type together.
            dt.Columns.Add("CouponItemID", typeof(int));
            dt.Columns.Add("CouponID", typeof(int));
            dt.Columns.Add("Amount", typeof(decimal));
            dt.Columns.Add("Value", typeof(decimal));
            dt.Columns.Add("Discount", typeof(decimal));
            dt.Columns.Add("DiscountPercentage", typeof(decimal));
            dt.Columns.Add("Total", typeof(decimal));
            dt.Columns.Add("ItemID", typeof(int));
            dt.Columns.Add("ItemUnitID", typeof(int));
            dt.Columns.Add("ItemGridID", typeof(int));
            dt.Columns.Add("InStock", typeof(bool));
            dt.Columns.Add("OfflineID", typeof(string));
            dt.Columns.Add("ECFCode", typeof(string));
            dt.Columns.Add("ECFNumber", typeof(int));
            dt.Columns.Add("IsCourtesy", typeof(bool));
            dt.Columns.Add("Cost", typeof(decimal));
            dt.Columns.Add("IsTip", typeof(decimal));
            dt.Columns.Add("ParentOfflineID", typeof(string));
            dt.Columns.Add("PreSaleID", typeof(int));
            dt.Columns.Add("in_canceled", typeof(bool));

            // A null or empty list still returns the table with all columns and no rows.
            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    // The twenty values line up one-to-one with the twenty columns above. For
                    // example, item.ItemGridID lands in the tenth column, ItemGridID.
                    dt.Rows.Add(new object[]
                    {
                        item.CouponItemID,
                        item.CouponID,
                        item.Amount,
                        item.Value,
                        item.Discount,
                        item.DiscountPercentage,
                        item.Total,
                        item.ItemID,
                        item.ItemUnitID,
                        item.ItemGridID,
                        item.InStock,
                        item.OfflineID,
                        item.ECFCode,
                        item.ECFNumber,
                        item.IsCourtesy,
                        item.Cost,
                        item.IsTip,
                        item.ParentOfflineID,
                        item.PreSaleID,
                        item.in_canceled
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Flattens coupon events for dbo.PosCouponEventTableType. Values are matched by position
        /// to the six columns.
        /// </summary>
        private DataTable CreatePosCouponEventListParameter(IList<CouponEvent> Events)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("ReasonTypeID", typeof(int));
            dt.Columns.Add("ReasonName", typeof(string));
            dt.Columns.Add("ApprovalUserID", typeof(int));
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("BarTabNumberFrom", typeof(int));
            dt.Columns.Add("ConsumptionID", typeof(string));
            // Events may be null, which gives an empty table. Insert relies on this, since it
            // passes coupon.Events without a check.
            if (Events != null && Events.Count > 0)
            {
                foreach (var itemEvent in Events)
                {
                    dt.Rows.Add(new object[]
                    {
                        itemEvent.ReasonTypeID,
                        itemEvent.ReasonName,
                        itemEvent.ApprovalUserID,
                        itemEvent.Date,
                        itemEvent.BarTabNumberFrom,
                        itemEvent.ConsumptionID,
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Flattens payments for dbo.PosCouponPaymentTableType and makes sure no two rows share an
        /// OfflineID.
        /// </summary>
        private DataTable CreatePosCouponPaymentListParameter(List<CouponPayment> Payments)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("CouponPaymentID", typeof(int));
            dt.Columns.Add("CouponID", typeof(int));
            dt.Columns.Add("DatePayment", typeof(DateTime));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("PaymentValue", typeof(decimal));
            dt.Columns.Add("InstallmentCount", typeof(int));
            dt.Columns.Add("PaymentTypeID", typeof(int));
            dt.Columns.Add("PaymentConditionID", typeof(int));
            dt.Columns.Add("IsCredit", typeof(int));
            dt.Columns.Add("TEFData", typeof(string));
            dt.Columns.Add("OfflineID", typeof(string));

            // A null or empty list returns the empty table.
            if (Payments != null && Payments.Count > 0)
            {
                foreach (var payment in Payments)
                {
                    // Scans the rows already added for the same OfflineID. A null ID also matches
                    // an earlier null, because null == null is true. For example, payments with
                    // IDs "a", "a" and "b" end up as "a", a new GUID, and "b", and with two null
                    // IDs the second one gets a GUID.
                    if(dt.AsEnumerable().Where(r=> r.Field<string>("OfflineID") == payment.OfflineID).Count() >0)
                    {
                        // The new ID is written onto the caller's payment object, so the coupon in
                        // memory keeps the ID the database receives. The GUID is lowercased.
                        payment.OfflineID = Guid.NewGuid().ToString().ToLower();
                    }
                    dt.Rows.Add(new object[]
                    {
                        payment.CouponPaymentID,
                        payment.CouponID,
                        payment.DatePayment,
                        payment.Description,
                        payment.PaymentValue,
                        payment.InstallmentCount,
                        payment.PaymentTypeID,
                        payment.PaymentConditionID,
                        payment.IsCredit,
                        payment.TEFData,
                        payment.OfflineID,
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Gathers the installments of every payment into one table for
        /// dbo.PosCouponInstallmentTableType. Rows are linked to payments through their own
        /// CouponPaymentID.
        /// </summary>
        private DataTable CreatePosCouponInstallmentListParameter(List<CouponPayment> Payments)
        {
            List<CouponInstallment> installments = new List<CouponInstallment>();

            // Payments, and each payment's Installments, must not be null here, because both are
            // iterated without a check.
            foreach (var payment in Payments)
            {

                foreach (var installment in payment.Installments)
                {
                    installments.Add(installment);
                }
            }

            // The table is built after gathering, so installments keep payment order, then their
            // order within each payment.
            DataTable dt = new DataTable();

            dt.Columns.Add("CouponInstallmentID", typeof(int));
            dt.Columns.Add("CouponPaymentID", typeof(int));
            dt.Columns.Add("ExpireDate", typeof(DateTime));
            dt.Columns.Add("TotalCouponValue", typeof(decimal));
            dt.Columns.Add("Value", typeof(decimal));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("Number", typeof(int));
            dt.Columns.Add("UpdateDate", typeof(DateTime));
            dt.Columns.Add("OfflineID", typeof(string));

            if (installments != null && installments.Count > 0)
            {
                foreach (var installment in installments)
                {
                    // Values go in by position. The TotalCouponValue column receives the
                    // installment's TotalPaymentValue.
                    dt.Rows.Add(new object[]
                    {
                        installment.CouponInstallmentID,
                        installment.CouponPaymentID,
                        installment.ExpireDate,
                        installment.TotalPaymentValue,
                        installment.Value,
                        installment.Description,
                        installment.Number,
                        installment.UpdateDate,
                        installment.OfflineID,
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Flattens item events for dbo.PosCouponItemEventTableType, with seven columns filled by
        /// position.
        /// </summary>
        private DataTable CreatePosCouponItemEventListParameter(List<CouponItemEvent> itemEvents)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("ReasonID", typeof(int));
            dt.Columns.Add("ReasonName", typeof(string));
            dt.Columns.Add("ApprovalUserID", typeof(int));
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("BarTabNumberFrom", typeof(int));
            dt.Columns.Add("BarTabNumberTo", typeof(int));
            dt.Columns.Add("ConsumptionItemID", typeof(string));

            // A null or empty list gives an empty table, which Insert always sends even when no
            // item has events.
            if (itemEvents != null && itemEvents.Count > 0)
            {
                foreach (var itemEvent in itemEvents)
                {
                    dt.Rows.Add(new object[]
                    {
                        itemEvent.ReasonID,
                        itemEvent.ReasonName,
                        itemEvent.ApprovalUserID,
                        itemEvent.Date,
                        itemEvent.BarTabNumberFrom,
                        itemEvent.BarTabNumberTo,
                        itemEvent.ConsumptionItemID,
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Flattens return lines for dbo.PosCouponReturnItemTableType. The coupon item ID comes
        /// from the nested CouponItem, while the offline ID comes from the return line itself.
        /// </summary>
        private DataTable CreatePosCouponReturnItemListParameter(List<PosCouponReturnItem> posCouponReturnItemList)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("CouponItemID", typeof(int));
            dt.Columns.Add("CouponItemOfflineID", typeof(string));
            dt.Columns.Add("ReturnValue", typeof(decimal));
            dt.Columns.Add("ReturnAmount", typeof(decimal));
            dt.Columns.Add("ExchangeAmount", typeof(decimal));

            if (posCouponReturnItemList != null && posCouponReturnItemList.Count > 0)
            {
                foreach (var item in posCouponReturnItemList)
                {
                    // item.CouponItem must not be null, because its CouponItemID is read directly
                    // for the first column.
                    dt.Rows.Add(new object[]
                    {
                        item.CouponItem.CouponItemID,
                        item.OfflineID,
                        item.ReturnValue,
                        item.ReturnAmount,
                        item.ExchangeAmount,
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// Updates the contingency status of one coupon. The ID is a long here, unlike the int IDs
        /// used elsewhere in this class.
        /// </summary>
        public void UpdateContingencyStatus(long couponID)
        {
            DynamicParameters dp = new DynamicParameters();

            // This procedure takes the install ClientId as id_omega and the coupon as id_coupon,
            // instead of installID and CouponID.
            dp.Add("id_omega", this.installAttributes.ClientId);

            dp.Add("id_coupon", couponID);

            Database.Execute("fi_pdv_sp_Coupon_UpdateContingencyStatus", dp, this.logger, 180);
        }
    }
}
