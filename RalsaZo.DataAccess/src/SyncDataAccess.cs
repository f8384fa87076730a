/*
 * Reads and writes synchronisation data for one install through named database commands, using
 * Dapper's DynamicParameters to build each call's arguments. Nearly every method adds the
 * install's ClientId, adds its own arguments, and hands the set to the static Database helper. The
 * helper's result is returned as a list of model rows, a single int, a paged list or nothing. Most
 * list methods take an optional lastUpdateStart timestamp that is added only when given. The class
 * keeps no changing state, so its methods are independent and can be called in any order once it
 * is constructed. GetPlataform and GetOperation each read several result sets in one call and put
 * them together into one object.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Utils;
using C = RalsaZo.Models.Common;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using Item = RalsaZo.Models.Sync.Item;
using ItemCategory = RalsaZo.Models.Sync.ItemCategory;
using ItemCategoryNote = RalsaZo.Models.Sync.ItemCategoryNote;
using BarTab = RalsaZo.Models.Sync.BarTab;
using BarTabChangeReason = RalsaZo.Models.Sync.BarTabChangeReason;
using ComboItem = RalsaZo.Models.Sync.ComboItem;
using ComboItemTag = RalsaZo.Models.Sync.ComboItemTag;

namespace RalsaZo.DataAccess
{
    /// <summary>
    /// Builds a new parameter set inside every method and never reuses one between calls. The only
    /// data shared across calls is the two read-only fields.
    /// </summary>
    public class SyncDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that scopes the commands. Every method except
        /// GetSyncItemWithNCMFromRalsaZoroduct and GetPlataform sends it, under the name installID
        /// in most methods and InstallID in a few.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Is passed unchanged to every Database call. This class never logs through it directly.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Stores both arguments as given, with no null check. A null installAttributes only shows
        /// up later, as a NullReferenceException when a method reads ClientId.
        /// </summary>
        public SyncDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Follows the pattern shared by most list methods below: installID is always sent, and
        /// lastUpdateStart only when the caller supplies it. A call with no argument sends one
        /// parameter and a call with a date sends two, and the rows come back mapped to User.
        /// </summary>
        public List<User> UserSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // A null date leaves the parameter out of the set entirely, rather than adding it with
            // a database null.
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<User>("UserSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Uses the same optional-date pattern as UserSyncList, reading the ClientSyncList command
        /// into Client rows.
        /// </summary>
        public List<Client> ClientSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Client>("ClientSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Reads client addresses separately from clients, with the same installID and optional
        /// date.
        /// </summary>
        public List<ClientAddress> ClientAddressSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ClientAddress>("ClientAddressSyncList", parameters, this.logger);
        }
        public List<Seller> SellerSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Seller>("SellerSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Calls the command CategoryList rather than CategorySyncList, so a search for the
        /// database side by this method's name will not find it. SubCategorySyncList below likewise
        /// calls SubCategoryList.
        /// </summary>
        public List<Category> CategorySyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Category>("CategoryList", parameters, this.logger);
        }
        public List<SubCategory> SubCategorySyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<SubCategory>("SubCategoryList", parameters, this.logger);
        }
        /// <summary>
        /// ItemCategory here is the Sync model picked by the alias at the top, not the catalog
        /// type.
        /// </summary>
        public List<ItemCategory> ItemCategorySyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ItemCategory>("ItemCategorySyncList", parameters, this.logger);
        }
        public List<ItemCategoryNote> ItemCategoryNoteSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ItemCategoryNote>("ItemCategoryNoteSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Always sends useFiscalDocument, as false when the caller leaves it out, while
        /// lastUpdateStart is sent only when given. A call with no arguments therefore still sends
        /// two parameters.
        /// </summary>
        public List<Item> ItemSyncList(DateTime? lastUpdateStart = null, bool useFiscalDocument = false)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("useFiscalDocument", useFiscalDocument);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Item>("ItemSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Adds each of the three nullable arguments only when it has a value, while installID and
        /// useFiscalDocument are always present. For example, a call with only StockLocationID 3
        /// sends installID, useFiscalDocument false and StockLocationID 3, and neither a date nor
        /// EnableStockPdv.
        /// </summary>
        public List<Item> ItemSyncWithStockList(DateTime? lastUpdateStart = null, bool useFiscalDocument = false, int? StockLocationID = null, bool? EnableStockPdv = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("useFiscalDocument", useFiscalDocument);

            // Checks this bool? for null, not for true, so an explicit false is still sent as
            // false. SearchOperations handles its flags differently and drops the false ones.
            if (EnableStockPdv != null)
                parameters.Add("EnableStockPdv", EnableStockPdv.Value);

            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            if (StockLocationID != null)
                parameters.Add("StockLocationID", StockLocationID.Value);

            return Database.Query<Item>("ItemSyncWithStockList", parameters, this.logger);
        }
        /// <summary>
        /// Sends no date filter, only installID and the partner enum value, and reads the
        /// DeliveryAppsLinkedItemsSyncList command into DeliveryAppsMinimalItem rows.
        /// </summary>
        public List<DeliveryAppsMinimalItem> DeliveryAppItemSyncList(PartnersEnum partnerId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("partnerId", partnerId);

            return Database.Query<DeliveryAppsMinimalItem>("DeliveryAppsLinkedItemsSyncList", parameters, this.logger);
        }
        public List<ButtonGroup> ButtonGroupSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ButtonGroup>("ButtonGroupSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Sends the group's local ID under the name OfflineID and returns the int from
        /// ExecuteScalar. The buttonGroup object itself is not changed here, so a caller that needs
        /// the returned value must store it.
        /// </summary>
        public int ButtonGroupSyncInsert(ButtonGroup buttonGroup)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Name", buttonGroup.Name);
            parameters.Add("OrderNumber", buttonGroup.OrderNumber);
            parameters.Add("OfflineID", buttonGroup.ID);

            return Database.ExecuteScalar("ButtonGroupSyncInsert", parameters, this.logger);
        }
        /// <summary>
        /// Sends no button ID, unlike ButtonSyncUpdate; apart from ButtonID the two methods send
        /// the same values. The scalar result is returned as is.
        /// </summary>
        public int ButtonSyncInsert(Button button)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ButtonGroupID", button.ButtonGroupID);
            parameters.Add("ItemID", button.ItemID);
            parameters.Add("Name", button.Name);
            parameters.Add("OrderNumber", button.OrderNumber);

            return Database.ExecuteScalar("ButtonSyncInsert", parameters, this.logger);
        }
        /// <summary>
        /// Sends button.ID as ButtonID to pick the row to change, and the other four values as they
        /// stand on the object.
        /// </summary>
        public int ButtonSyncUpdate(Button button)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ButtonID", button.ID);
            parameters.Add("ButtonGroupID", button.ButtonGroupID);
            parameters.Add("ItemID", button.ItemID);
            parameters.Add("Name", button.Name);
            parameters.Add("OrderNumber", button.OrderNumber);

            return Database.ExecuteScalar("ButtonSyncUpdate", parameters, this.logger);
        }
        /// <summary>
        /// ButtonItem holds ItemID as a string, which is parsed to int here. A value such as "42"
        /// is sent as 42, while null, non-numeric text or a number outside the int range throws
        /// before any database call is made.
        /// </summary>
        public int ButtonItemSyncInsert(ButtonItem buttonItem)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ButtonID", buttonItem.ButtonID);
            parameters.Add("ItemID", int.Parse(buttonItem.ItemID));
            parameters.Add("ItemName", buttonItem.ItemName);

            return Database.ExecuteScalar("ButtonItemSyncInsert", parameters, this.logger);
        }
        /// <summary>
        /// Uses the same optional-date pattern, reading printer links for button groups.
        /// </summary>
        public List<ButtonGroupPrinter> ButtonGroupPrinterSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ButtonGroupPrinter>("ButtonGroupPrinterSyncList", parameters, this.logger);
        }
        /// <summary>
        /// This command and the one in ButtonComboItemPrinterSyncList are separate commands despite
        /// the similar names, and each is read into its own model type.
        /// </summary>
        public List<ButtonItemComboPrinter> ButtonItemComboPrinterSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ButtonItemComboPrinter>("ButtonItemComboPrinterSyncList", parameters, this.logger);
        }
        public List<ButtonComboItemPrinter> ButtonComboItemPrinterSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ButtonComboItemPrinter>("ButtonComboItemPrinterSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Reads Button rows. The write methods above, ButtonSyncInsert and ButtonSyncUpdate, send
        /// the same ButtonGroupID, ItemID, Name and OrderNumber fields.
        /// </summary>
        public List<Button> ButtonSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Button>("ButtonSyncList", parameters, this.logger);
        }
        public List<ButtonItem> ButtonItemSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ButtonItem>("ButtonItemSyncList", parameters, this.logger);
        }
        public List<Grid> GridSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Grid>("GridSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Reads the command named ItemFragmentationSyncList into Fragmentation rows.
        /// </summary>
        public List<Fragmentation> FragmentationSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Fragmentation>("ItemFragmentationSyncList", parameters, this.logger);
        }
        /// <summary>
        /// BarTab is the Sync model picked by the alias at the top of the file.
        /// </summary>
        public List<BarTab> BarTabSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<BarTab>("BarTabSyncList", parameters, this.logger);
        }
        public List<BarTabPrinter> BarTabPrinterSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<BarTabPrinter>("BarTabPrinterSyncList", parameters, this.logger);
        }
        public List<PaymentType> PaymentTypeSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<PaymentType>("PaymentTypeSyncList", parameters, this.logger);
        }
        public List<PaymentCondition> PaymentConditionSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<PaymentCondition>("PaymentConditionSyncList", parameters, this.logger);
        }
        public List<TaxNCM> TaxNCMSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<TaxNCM>("TaxNCMSyncList", parameters, this.logger);
        }
        public List<CEST> CESTSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<CEST>("CESTSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Always sends state, even when it is null, alongside installID; only the date is optional
        /// here.
        /// </summary>
        public List<TaxIBPT> TaxIBPTSyncList(string state, DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("state", state);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<TaxIBPT>("TaxIBPTSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Returns the ExecuteScalar result unchanged. How a client with no match is represented is
        /// therefore decided by the command and the Database helper, not here; the same holds for
        /// the CNPJ and offline ID lookups below.
        /// </summary>
        public int GetClientIDByCPF(string CPF)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("CPF", CPF);

            return Database.ExecuteScalar("SyncGetClientIDByCPF", parameters, this.logger);
        }
        public int GetClientIDByCNPJ(string CNPJ)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("CNPJ", CNPJ);

            return Database.ExecuteScalar("SyncGetClientIDByCNPJ", parameters, this.logger);
        }
        /// <summary>
        /// Sends the offline ID as a string under the name OfflineId.
        /// </summary>
        public int GetClientIDByOfflineID(string OfflineId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("OfflineId", OfflineId);

            return Database.ExecuteScalar("SyncGetClientIDByOfflineID", parameters, this.logger);
        }
        /// <summary>
        /// Sends posID as PosID and posOperationID as PdvOperationID, and the two double amounts as
        /// given with no rounding. Nothing is returned; 180 is the same extra value passed to
        /// Execute and QueryMultiple elsewhere in this class.
        /// </summary>
        public void FinancialCloseSyncSave(int posID, DateTime closeDate, int posOperationID, int paymentTypeID, double transactionValue, double confirmValue)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PosID", posID);
            parameters.Add("CloseDate", closeDate);
            parameters.Add("PdvOperationID", posOperationID);
            parameters.Add("PaymentTypeId", paymentTypeID);
            parameters.Add("TransactionValue", transactionValue);
            parameters.Add("ConfirmValue", confirmValue);

            Database.Execute("FinancialCloseSyncSave", parameters, this.logger, 180);
        }
        /// <summary>
        /// Sends only the install and coupon IDs and returns nothing.
        /// </summary>
        public void PosCouponSyncCancel(int couponID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("couponID", couponID);

            Database.Execute("PosCouponSyncCancel", parameters, this.logger, 180);
        }
        /// <summary>
        /// Only deliveryEndDate is optional: a null date is left out, while deliveryPersonName is
        /// always added, even as null.
        /// </summary>
        public void PosCouponSyncDeliver(int couponID, DateTime? deliveryEndDate, string deliveryPersonName)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("couponID", couponID);
            if (deliveryEndDate != null)
                parameters.Add("deliveryEndDate", deliveryEndDate.Value);
            parameters.Add("deliveryPersonName", deliveryPersonName);

            Database.Execute("PosCouponSyncDeliver", parameters, this.logger, 180);
        }
        /// <summary>
        /// Has no install scope: the barcode is the only parameter sent, so the result is not
        /// filtered by installAttributes. The rows are returned typed as IList&lt;Item&gt;.
        /// </summary>
        public IList<Item> GetSyncItemWithNCMFromRalsaZoroduct(string barcode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("barcode", barcode);

            return Database.Query<Item>("ItemWithNCMSyncGetFromRalsaZoroduct", parameters, this.logger);
        }
        /// <summary>
        /// Reads four result sets in one call. The first gives the Plataform; the next three give
        /// its excluded ECF aliases, payment types and payment conditions. Only the first row of
        /// the first set is used, and if that set is empty the method returns null and discards the
        /// other three sets.
        /// </summary>
        public Plataform GetPlataform(int plataformID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("plataformID", plataformID);

            var queryResult = Database.QueryMultiple<Plataform, PlataformExcludedECFAlias, PlataformPaymentType, PlataformPaymentCondition>("PlataformGet", parameters, this.logger, 180);
            Plataform plataform = queryResult.Result1.FirstOrDefault();
            // Attaches the child collections only to a platform that was found, so callers get
            // either null or a Plataform with all three collections set from this one query.
            if (plataform != null) {
                plataform.Exclude = queryResult.Result2;
                plataform.PaymentTypes = queryResult.Result3;
                plataform.PaymentConditions = queryResult.Result4;
            }

            return plataform;
        }
        /// <summary>
        /// ItemUnit here is the fiscal model picked by the alias, not a catalog type.
        /// </summary>
        public List<ItemUnit> ItemUnitSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ItemUnit>("ItemUnitSyncList", parameters, this.logger);
        }
        public List<Deliveryman> DeliverymanSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            // Sends the install id as InstallID with a capital I, as do the next two methods,
            // where most other list methods send installID.
            parameters.Add("InstallID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Deliveryman>("DeliverymanSyncList", parameters, this.logger);
        }
        public List<BarTabChangeReason> BarTabChangeReasonSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<BarTabChangeReason>("BarTabChangeReasonSyncList", parameters, this.logger);
        }
        public List<DeliveryType> DeliveryTypeSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<DeliveryType>("DeliveryTypeSyncList", parameters, this.logger);
        }
        public List<ItemTag> ItemTagsSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ItemTag>("ItemTagsSyncList", parameters, this.logger);
        }
        /// <summary>
        /// AdditionalItemTagSyncList and CombinedItemTagSyncList each read their own command with
        /// the usual installID and optional date.
        /// </summary>
        public List<AdditionalItemTag> AdditionalItemTagSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<AdditionalItemTag>("AdditionalItemTagSyncList", parameters, this.logger);
        }
        public List<CombinedItemTag> CombinedItemTagSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<CombinedItemTag>("CombinedItemTagSyncList", parameters, this.logger);
        }
        /// <summary>
        /// ComboItem and, below, ComboItemTag are the Sync models picked by the aliases.
        /// </summary>
        public List<ComboItem> ComboItemsSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ComboItem>("ComboItemsSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Reads the command named TagList into Tag rows.
        /// </summary>
        public List<Tag> TagsSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Tag>("TagList", parameters, this.logger);
        }
        public List<ComboItemTag> ComboItemTagsSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ComboItemTag>("ComboItemTagsSyncList", parameters, this.logger);
        }
        /// <summary>
        /// The command string here is ConsumptionbPrinterSyncList, which differs from the method
        /// name. Any rename must keep it matching the name on the database side.
        /// </summary>
        public List<ConsumptionPrinter> ConsumptionPrinterSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<ConsumptionPrinter>("ConsumptionbPrinterSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Runs a paged search: page and pageSize are sent both as parameters and to
        /// ExecutePagedList, and searchTerm is always sent, even when null. Each flag is added as 1
        /// only when it is true, and false and null both leave it out. For example, inSale true,
        /// inOpen false and inClose null send inSale = 1 and nothing for the other two.
        /// </summary>
        public C.PagedList<Operation> SearchOperations(int page, int pageSize, string searchTerm, bool? inSale, bool? inOpen, bool? inClose, bool? inCashFree, bool? inCashIncrease, DateTime? searchDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            parameters.Add("searchTerm", searchTerm);
            // Passes searchDate as the nullable itself, which the check has just shown to hold a
            // value.
            if (searchDate != null)
                parameters.Add("searchDate", searchDate);
            if (inSale != null && inSale.Value)
                parameters.Add("inSale", 1);
            if (inOpen != null && inOpen.Value)
                parameters.Add("inOpen", 1);
            if (inClose != null && inClose.Value)
                parameters.Add("inClose", 1);
            if (inCashFree != null && inCashFree.Value)
                parameters.Add("inCashFree", 1);
            if (inCashIncrease != null && inCashIncrease.Value)
                parameters.Add("inCashIncrease", 1);

            return Database.ExecutePagedList<Operation>("PosSearchOperationsGetPagedList", page, pageSize, parameters, this.logger);
        }
        /// <summary>
        /// Calls PromotionSyncList, with a singular name, for this plural method.
        /// </summary>
        public List<Promotion> PromotionsSyncList(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart != null)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<Promotion>("PromotionSyncList", parameters, this.logger);
        }
        /// <summary>
        /// Reads two result sets for the given install and offline ID. The first row of the first
        /// set becomes the Operation and the second set becomes its transactions. With no matching
        /// row it returns null and the transactions are dropped.
        /// </summary>
        public Operation GetOperation(string offlineID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("OfflineID", offlineID);

            var gridQueryResult = Database.QueryMultiple<Operation, Transaction>("PosOperationGetForPos", parameters, this.logger, 180);

            var operation = gridQueryResult.Result1.FirstOrDefault();
            var transactionList = gridQueryResult.Result2;

            // ToList builds a List<Transaction> from the second result set and assigns it, so the
            // operation ends up holding a List rather than the raw result.
            if (operation != null)
                operation.TransactionList = transactionList.ToList();

            return operation;
        }
        /// <summary>
        /// Sends every configuration field except WorkOrderTitle on each call, whatever its value,
        /// including null or default. The object passed should therefore carry the whole
        /// configuration, not only the fields being changed.
        /// </summary>
        public void UpdateSyncCompanyConfiguration(CompanyConfiguration company)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("officialName", company.OfficialName);
            parameters.Add("alternativeName", company.AlternativeName);
            parameters.Add("cnpj", company.Cnpj);
            parameters.Add("ie", company.Ie);
            parameters.Add("im", company.Im);
            parameters.Add("email", company.Email);
            parameters.Add("phone", company.Phone);
            parameters.Add("whatsapp", company.Whatsapp);
            parameters.Add("deliveryTimePurchaseOrder", company.DeliveryTimePurchaseOrder);
            parameters.Add("deliveryTimeSaleOrder", company.DeliveryTimeSaleOrder);
            parameters.Add("deliveryTimePurchaseBudget", company.DeliveryTimePurchaseBudget);
            parameters.Add("deliveryTimeSaleBudget", company.DeliveryTimeSaleBudget);
            parameters.Add("validityPurchaseBudget", company.ValidityPurchaseBudget);
            parameters.Add("validitySaleBudget", company.ValiditySaleBudget);
            parameters.Add("useClientCreditLimit", company.UseClientCreditLimit);
            parameters.Add("clientCreditLimit", company.ClientCreditLimit);
            parameters.Add("maximumDiscountPDV", company.MaximumDiscountPDV);
            parameters.Add("maximumDiscountOrder", company.MaximumDiscountOrder);
            parameters.Add("blockSaleWithNegativeStock", company.BlockSaleWithNegativeStock);
            parameters.Add("importXmlInStockMoves", company.ImportXmlInStockMoves);
            parameters.Add("createItemFromPurchaseStockMoves", company.CreateItemFromPurchaseStockMoves);
            parameters.Add("createItemFromSaleStockMoves", company.CreateItemFromSaleStockMoves);
            parameters.Add("receiveStockExpirationNotifications", company.ReceiveStockExpirationNotifications);
            parameters.Add("useDaylightSaving", company.UseDaylightSaving);
            parameters.Add("timeZone", company.TimeZone);
            parameters.Add("useBillet", company.UseBillet);
            parameters.Add("billetAccount", company.BilletAccount);
            parameters.Add("billetWallet", company.BilletWallet);
            parameters.Add("billetTransferor", company.BilletTransferor);
            parameters.Add("billetInstructions", company.BilletInstructions);
            parameters.Add("useBartab", company.UseBartab);
            parameters.Add("useBartabServer", company.UseBartabServer);
            parameters.Add("useKitchenPrinter", company.UseKitchenPrinter);
            parameters.Add("defaultFatState", company.DefaultFatState);
            parameters.Add("pdvDeliveryMinimumTime", company.PdvDeliveryMinimumTime);
            parameters.Add("pdvDeliveryMaximumTime", company.PdvDeliveryMaximumTime);
            parameters.Add("usePdvDelivery", company.UsePdvDelivery);
            parameters.Add("isCnpjActive", company.IsCnpjActive);
            parameters.Add("useWaiterServiceTip", company.UseWaiterServiceTip);
            parameters.Add("useHiddenCloseOperation", company.UseHiddenCloseOperation);
            parameters.Add("stockValorizationMethod",company.StockValorizationMethod);
            // WorkOrderTitle is the one optional field: a null or empty title is left out of the
            // parameter set instead of being sent.
            if (!string.IsNullOrEmpty(company.WorkOrderTitle))
                parameters.Add("WorkOrderTitle", company.WorkOrderTitle);

            Database.Execute("CompanyConfigurationUpdate", parameters, this.logger, 180);
        }
        /// <summary>
        /// Sends the CRT id and the seven CFe settings with installID, each whatever its value,
        /// through the CompanyFiscalConfigurationUpdate command; nothing is returned.
        /// </summary>
        public void UpdateSyncCompanyCfe(FiscalCfe config)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("crtID", config.CrtID);
            parameters.Add("useCfe", config.UseCfe);
            parameters.Add("cfeDefaultCfopID", config.CfeDefaultCfopID);
            parameters.Add("cfeActivationCode", config.CfeActivationCode);
            parameters.Add("cfeSerialNumber", config.CfeSerialNumber);
            parameters.Add("cfeSignature", config.CfeSignature);
            parameters.Add("cfeBrand", config.CfeBrand);
            parameters.Add("cfeDefaultObservation", config.CfeDefaultObservation);

            Database.Execute("CompanyFiscalConfigurationUpdate", parameters, this.logger, 180);
        }
        /// <summary>
        /// This method, PriceListItemGet and ClientTypeListGet take no date, so they send only
        /// installID and return the lists their commands yield with no change filter.
        /// </summary>
        public List<PriceList> PriceListGet()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<PriceList>("PriceListGet", parameters, this.logger);
        }
        public List<PriceItem> PriceListItemGet()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<PriceItem>("PriceListItemGet", parameters, this.logger);
        }
        public List<ClientType> ClientTypeListGet()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<ClientType>("ClientTypeListGet", parameters, this.logger);
        }
    }
}
