/*
 * Wraps the store's stored-procedure calls in one class: most methods fill a Dapper
 * DynamicParameters set, name a procedure, and hand both to the shared Database helper along with
 * the injected logger. Many calls are scoped to the current install by sending
 * installAttributes.ClientId, which is read on each call rather than copied at construction. Full
 * orders are assembled in one place, UpStoreOrderGet, which stitches nine result sets into a
 * single UpStoreOrder; order creation and the by-signature and by-store lookups return through it,
 * so a change there reaches all of them. Payment transactions from an UpStoreTransactionResult go
 * through one private helper that either inserts a row under a freshly generated ID or updates the
 * row whose ID it is given. Product and menu reads attach child rows, QR images and parsed
 * configuration in memory after the query returns.
 */
using TrackingLog = RalsaZo.Models.Partners.BoaVista.TrackingLog;
using EnumHelper = RalsaZo.Models.Utils.EnumHelper;
using UpstoreMenuItem = RalsaZo.Models.Partners.Tokeen.TokeenMenuItem;
namespace RalsaZo.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Dapper;

    using RalsaZo.Models.Partners.BCash;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.General;
    using RalsaZo.Models.Partners;
    using RalsaZo.Models.Partners.FreeTrial;
    using RalsaZo.Models.Partners.IziCredito;
    using RalsaZo.Models.UpStore;
    using RalsaZo.Models.UPStore;
    using RalsaZo.Utils;
    using RalsaZo.Library.Extensions;
    using RalsaZo.Erp.Interfaces.Logging;

    /// <summary>
    /// Holds no state of its own beyond the two injected dependencies, so concurrent calls share
    /// only installAttributes and logger.
    /// </summary>
    public class UpStoreDataAccess
    {
        /// <summary>
        /// Supplies ClientId, sent as InstallID, installID or UserID on the install-scoped calls;
        /// because it is read per call, a later change to ClientId affects the next call.
        /// </summary>
        private readonly InstallAttributes installAttributes;

        /// <summary>
        /// Passed to every Database call in this class.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Stores both dependencies without checks, so a null installAttributes fails only when a
        /// method first reads ClientId.
        /// </summary>
        public UpStoreDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Orders

        /// <summary>
        /// Reads two result sets in order: the store row first, then its BCash configuration.
        /// </summary>
        public UpStore UpStoreGet(int upstoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("UPStoreID", upstoreID);
            var resultTransaction = Database.QueryMultiple<UpStore, BcashConfiguration>("UPStoreGetUPStore", parameters, this.logger, 180);
            // SingleOrDefault gives null for no row and throws if the procedure returns more than
            // one store row.
            var upstore = resultTransaction.Result1.SingleOrDefault();
            // With no store row, null goes back and the configuration set is not read.
            if (upstore == null)
            {
                return upstore;
            }

            // The configuration set may also hold at most one row; with none, BCashConfiguration
            // is left null.
            upstore.BCashConfiguration = resultTransaction.Result2.SingleOrDefault();
            return upstore;
        }

        public UpStore UpStoreGetByLink(string link)
        {
            var parameters = new DynamicParameters();
            parameters.Add("link", link);

            // QueryFirstOrDefault yields null when no store matches the link and the first row
            // when several do.
            var upstore = Database.QueryFirstOrDefault<UpStore>("UPStoreGetByLink", parameters, this.logger);

            return upstore;
        }

        /// <summary>
        /// isSignature defaults to false, so a plain call still filters on it; only an explicit
        /// null leaves the filter off. isExpired defaults to null and is left off unless given. For
        /// example, UpstoreMenuItemGet() sends InstallID and IsSignature=false, while
        /// UpstoreMenuItemGet(null, true) sends InstallID and IsExpired=true.
        /// </summary>
        public List<UpstoreMenuItem> UpstoreMenuItemGet(bool? isSignature = false, bool? isExpired = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);

            // A filter left off is not sent as NULL; the procedure is called without that
            // parameter at all.
            if (isSignature.HasValue)
            {
                parameters.Add("IsSignature", isSignature);
            }

            if (isExpired.HasValue)
            {
                parameters.Add("IsExpired", isExpired);
            }

            // The procedure must return the items first and the categories second; the generic
            // arguments fix that order.
            var result = Database.QueryMultiple<UpstoreMenuItem, UpstoreMenuCategory>("UpstoreMenuItemGet", parameters, this.logger, 180);
            var upstoreMenuItem = result.Result1;

            // Each item is joined to its category in memory, so the categories result set is
            // scanned once per item.
            upstoreMenuItem.ForEach(item =>
            {
                // An item whose category ID has no match in the second set keeps a null
                // UpstoreMenuCategory.
                item.UpstoreMenuCategory = result.Result2.FirstOrDefault(x => x.UpstoreMenuCategoryID == item.UpstoreMenuCategoryID);

                // Items with no ConfigJson keep UpstoreConfig unset; return here leaves only this
                // item's lambda, and the loop goes on with the next item.
                if (string.IsNullOrEmpty(item.ConfigJson))
                {
                    return;
                }

                var config = JsonHelper.Deserialize<Models.UpStore.UpstoreConfig>(item.ConfigJson);

                // The deserialized object is rebuilt through the constructor, so only
                // InstallsIdsEnable, IsDevOrHomolog and UpstoreMenuItemConfig carry over into the
                // item's UpstoreConfig.
                item.UpstoreConfig = new Models.UpStore.UpstoreConfig(config.InstallsIdsEnable, config.IsDevOrHomolog, config.UpstoreMenuItemConfig);
            });

            return upstoreMenuItem;
        }

        /// <summary>
        /// The Tokeen menu of the install, one row per item.
        /// </summary>
        public List<Models.Partners.Tokeen.TokeenMenuItem> TokeenMenuItemGet()
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);

            // A single flat result set: unlike UpstoreMenuItemGet, no category or parsed config is
            // attached to the items.
            return Database.Query<Models.Partners.Tokeen.TokeenMenuItem>("TokeenMenuItemGet", parameters, this.logger);
        }

        /// <summary>
        /// Inserts through the FENNOVIOMarketMaster target, then reads the new order back by the scalar
        /// that the insert returns.
        /// </summary>
        public UpStoreOrder CreateIziCreditoSignature(UpStoreEnum upStoreID, int productID, decimal value = 0, DateTime? expire = null)
        {
            try
            {
                // The procedure's scalar is taken as the new order ID for the read-back below.
                var idSignature = 0;
                var parameters = new DynamicParameters();
                parameters.Add("InstallID", this.installAttributes.ClientId);
                parameters.Add("UpstoreID", upStoreID);
                parameters.Add("ProductID", productID);
                // Price defaults to 0, so a caller that omits value sends an explicit 0.
                parameters.Add("Price", value);
                // Unlike most optional values in this class, Expire is added even when null, so
                // the procedure receives an explicit NULL rather than no parameter.
                parameters.Add("Expire", expire);

                idSignature = Database.ExecuteScalar(DatabaseEnum.FENNOVIOMarketMaster, "IziCreditoSignatureInsert", parameters, this.logger, 180);

                // The read-back uses the UpStoreOrderGet overload without a DatabaseEnum; if no
                // order row matches the returned ID, null is returned.
                return this.UpStoreOrderGet(idSignature);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Dereferences order.Items, UpStore, User, Payment, ShippingOption and Address, so all
        /// must be set before the call. The order is written in one procedure call with its items
        /// as a table-valued parameter, then loaded again in full through UpStoreOrderGet.
        /// </summary>
        public UpStoreOrder UpStoreOrderCreate(UpStoreOrder order)
        {
            // The items table is built before any parameter is added, so a null Items list fails
            // before the database is reached.
            var orderItems = this.CreateUpStoreOrderItemsParameter(order.Items);

            var parameters = new DynamicParameters();
            parameters.Add("UPStoreID", order.UpStore.UpStoreID);
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("FullName", order.User.FullName);
            // CPF, CNPJ, Complement and District become empty strings when null; the other text
            // fields are sent as they are, nulls included.
            parameters.Add("CPF", order.User.CPF ?? string.Empty);
            parameters.Add("CNPJ", order.User.CNPJ ?? string.Empty);
            parameters.Add("PhoneNumber", order.User.PhoneNumber);
            parameters.Add("Email", order.User.Email);
            // Enum fields are cast to int here, so the procedure receives their numeric values.
            parameters.Add("PaymentMethod", (int)order.Payment.PaymentMethod);
            parameters.Add("Installments", order.Payment.Installments);
            parameters.Add("PaymentValue", order.Payment.Value);
            parameters.Add("PaymentLink", order.Payment.Link);
            parameters.Add("PaymentDate", order.Payment.Date);
            parameters.Add("PaymentProvider", (int)order.Payment.PaymentProvider);
            parameters.Add("ShippingMethod", (int)order.ShippingOption.Method);
            parameters.Add("ShippingValue", order.ShippingOption.Value);
            parameters.Add("ZipCode", order.Address.ZipCode);
            parameters.Add("Street", order.Address.Street);
            parameters.Add("Number", order.Address.Number);
            parameters.Add("Complement", order.Address.Complement ?? string.Empty);
            parameters.Add("District", order.Address.District ?? string.Empty);
            parameters.Add("City", order.Address.City);
            parameters.Add("State", order.Address.State);
            parameters.Add("Value", order.Value);
            parameters.Add("Total", order.Total);
            parameters.Add("Reference", order.Reference);
            parameters.Add("IsSignature", order.IsSignature);
            // With no plan, SignaturePlanID is left off entirely rather than sent as NULL.
            if (order.SignaturePlanID.HasValue)
            {
                parameters.Add("SignaturePlanID", order.SignaturePlanID.Value);
            }

            parameters.Add("SignatureID", order.SignatureID);

            // The coupon is sent only when both the ID and the code are present. For example,
            // CouponID 7 with an empty Coupon sends neither value.
            if (order.CouponID.HasValue && !string.IsNullOrEmpty(order.Coupon))
            {
                parameters.Add("CouponID", order.CouponID.Value);
                parameters.Add("Coupon", order.Coupon);
            }

            parameters.Add("IsReceivableAuthorizationDiscount", order.IsReceivableAuthorizationDiscount);
            // Table-valued parameter columns are matched by position, so the column order in
            // CreateUpStoreOrderItemsParameter must follow dbo.UpStoreOrderItemsTableType.
            parameters.Add("UpStoreOrderItems", Database.GetTableValueParameter(orderItems, "dbo.UpStoreOrderItemsTableType"));

            // The scalar is the new order's ID, which is then loaded with all its parts.
            var idOrder = Database.ExecuteScalar("UPStoreCreateOrder", parameters, this.logger);

            return this.UpStoreOrderGet(idOrder);
        }

        /// <summary>
        /// Sends the same customer, payment, shipping and address fields as UpStoreOrderCreate,
        /// plus OrderID, Status, QrCode and BilletUrl. No coupon, items or
        /// IsReceivableAuthorizationDiscount parameters are sent. The same non-null parts of order
        /// are required.
        /// </summary>
        public void UpStoreOrderUpdate(UpStoreOrder order)
        {
            var parameters = new DynamicParameters();
            parameters.Add("UPStoreID", order.UpStore.UpStoreID);
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("OrderID", order.OrderID);
            parameters.Add("FullName", order.User.FullName);
            parameters.Add("CPF", order.User.CPF ?? string.Empty);
            parameters.Add("CNPJ", order.User.CNPJ ?? string.Empty);
            parameters.Add("PhoneNumber", order.User.PhoneNumber);
            parameters.Add("Email", order.User.Email);
            parameters.Add("PaymentMethod", (int)order.Payment.PaymentMethod);
            parameters.Add("Installments", order.Payment.Installments);
            parameters.Add("PaymentValue", order.Payment.Value);
            parameters.Add("PaymentLink", order.Payment.Link);
            parameters.Add("PaymentDate", order.Payment.Date);
            parameters.Add("PaymentProvider", (int)order.Payment.PaymentProvider);
            parameters.Add("ShippingMethod", (int)order.ShippingOption.Method);
            parameters.Add("ShippingValue", order.ShippingOption.Value);
            parameters.Add("ZipCode", order.Address.ZipCode);
            parameters.Add("Street", order.Address.Street);
            parameters.Add("Number", order.Address.Number);
            parameters.Add("Complement", order.Address.Complement ?? string.Empty);
            parameters.Add("District", order.Address.District ?? string.Empty);
            parameters.Add("City", order.Address.City);
            parameters.Add("State", order.Address.State);
            parameters.Add("Value", order.Value);
            parameters.Add("Total", order.Total);
            // Status goes in without a cast to int, unlike PaymentMethod and the other enum fields
            // above.
            parameters.Add("Status", order.Status);
            parameters.Add("Reference", order.Reference);
            parameters.Add("IsSignature", order.IsSignature);
            if (order.SignaturePlanID.HasValue)
            {
                parameters.Add("SignaturePlanID", order.SignaturePlanID.Value);
            }

            parameters.Add("SignatureID", order.SignatureID);
            parameters.Add("QrCode", order.Payment.QrCode);
            parameters.Add("BilletUrl", order.Payment.BilletUrl);

            Database.Execute("UPStoreUpdateOrder", parameters, this.logger, 180);
        }

        /// <summary>
        /// Builds the rows for the order-items table type. The column order here is the order in
        /// which the table type receives values; an empty Items list gives a table with its columns
        /// but no rows.
        /// </summary>
        private DataTable CreateUpStoreOrderItemsParameter(List<UpStoreOrderItem> Items)
        {
            var orderItems = new DataTable();
            orderItems.Columns.Add("ProductID", typeof(int));
            orderItems.Columns.Add("UnitValue", typeof(float));
            orderItems.Columns.Add("TotalValue", typeof(float));
            orderItems.Columns.Add("Quantity", typeof(int));
            orderItems.Columns.Add("Volumes", typeof(int));
            foreach (var item in Items)
            {
                // Values are given positionally, so they must follow the column order declared
                // just above.
                orderItems.Rows.Add(
                    item.ProductID,
                    item.UnitValue,
                    item.TotalValue,
                    item.Quantity,
                    item.Volumes);
            }

            return orderItems;
        }

        /// <summary>
        /// Only OrderID and the status are always sent; the expire date and transaction reference
        /// are added only when supplied.
        /// </summary>
        public void UpStoreOrderStatusUpdate(int orderID, UpStoreOrderStatusEnum orderStatus, DateTime? signatureExpire = null, string transactionID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("OrderID", orderID);
            parameters.Add("Status", (int)orderStatus);

            if (signatureExpire.HasValue)
            {
                parameters.Add("SignatureExpire", signatureExpire.Value);
            }

            // An empty transactionID is treated like null and not sent.
            if (!string.IsNullOrEmpty(transactionID))
            {
                parameters.Add("Transaction", transactionID);
            }

            Database.Execute("UPStoreUpdateOrderStatus", parameters, this.logger, 180);
        }

        /// <summary>
        /// Returns the procedure's scalar unchanged for the current install and the given store.
        /// </summary>
        public int CheckExists(int UpStoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("UpStoreID", UpStoreID);

            return Database.ExecuteScalar("UpStoreOrderCheckExists", parameters, this.logger);
        }

        /// <summary>
        /// Dapper maps only the flat columns of this single result set, so nested parts such as
        /// UpStore, User, Payment and Items are not filled here as they are in UpStoreOrderGet.
        /// </summary>
        public List<UpStoreOrder> CheckSignature()
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);

            return Database.Query<UpStoreOrder>("UpStoreOrderCheckSignature", parameters, this.logger);
        }

        /// <summary>
        /// Loads an order together with its parts. The procedure's result sets must come in exactly
        /// the order of the generic arguments below, because each ResultN is assigned by position.
        /// </summary>
        public UpStoreOrder UpStoreOrderGet(int orderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("OrderID", orderID);

            var result = Database.QueryMultiple<
                                    UpStoreOrder,
                                    UpStore,
                                    UpStoreUser,
                                    UpStoreOrderPayment,
                                    UpStoreAddress,
                                    UpStoreShippingOption,
                                    UpStoreOrderItem,
                                    UpStoreProduct,
                                    UpStorePaymentTransaction>("UPStoreGetOrder", parameters, this.logger, 180);

            // At most one order row is allowed; more than one makes SingleOrDefault throw.
            var order = result.Result1.SingleOrDefault();

            // With no order row, null is returned and the remaining eight result sets are ignored.
            if (order == null)
            {
                return order;
            }

            order.UpStore = result.Result2.SingleOrDefault();
            order.User = result.Result3.SingleOrDefault();
            order.Payment = result.Result4.SingleOrDefault();
            // QrCodeBase64 is derived from QrCode through the GetBase64QRcode extension, or set to
            // an empty string when there is no code.
            order.Payment.QrCodeBase64 = !string.IsNullOrEmpty(order.Payment.QrCode) ? order.Payment.QrCode.GetBase64QRcode() : string.Empty;
            order.Address = result.Result5.SingleOrDefault();
            order.ShippingOption = result.Result6.SingleOrDefault();
            // ToList copies the items into a List so that ForEach can attach their products below.
            order.Items = result.Result7.ToList();

            if (order.Items == null)
            {
                return order;
            }

            // Products are returned as a separate set and matched to items by ProductID in memory.
            var products = result.Result8.ToList();

            order.Items.ForEach(it =>
            {
                // An item takes the first product with its ProductID, or null when the set has
                // none.
                it.Product = products.FirstOrDefault(p => p.ProductID == it.ProductID);
            });

            // At most one transaction row is expected here; none leaves LastTransaction null.
            order.LastTransaction = result.Result9.SingleOrDefault();

            return order;
        }

        /// <summary>
        /// First resolves the order ID for the signature, then loads the full order. Returns null
        /// when no ID is found, unlike UpStoreOrderGetSignature, which returns an empty order.
        /// </summary>
        public UpStoreOrder UpStoreOrderGetBySignatureID(int signatureID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("SignatureID", signatureID);

            // Reading into int? makes a missing row come back as null rather than 0.
            var orderID = Database.QueryFirstOrDefault<int?>("UpStoreOrderGetBySignatureID", parameters, this.logger);

            if (orderID.HasValue)
            {
                return this.UpStoreOrderGet(orderID.Value);
            }

            return null;
        }

        /// <summary>
        /// The ID returned is later used as an order ID by UpStoreOrderGetSignature; null means the
        /// procedure returned no row.
        /// </summary>
        public int? UpStoreOrderGetSignatureID(int upStoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("UpStoreID", upStoreID);

            return Database.QueryFirstOrDefault<int?>("UPStoreGetSignatureOrderID", parameters, this.logger);
        }

        /// <summary>
        /// Same lookup shape as UpStoreOrderGetSignatureID, through a different procedure; the
        /// result feeds UpStoreOrderGetTransaction.
        /// </summary>
        public int? UpStoreOrderGetTransactionID(int upStoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("UpStoreID", upStoreID);

            return Database.QueryFirstOrDefault<int?>("UPStoreGetTransactionOrderID", parameters, this.logger);
        }

        /// <summary>
        /// When no ID is found, a new empty UpStoreOrder is returned instead of null. If an ID is
        /// found but UpStoreOrderGet finds no row, the result is null, so callers may meet either
        /// case.
        /// </summary>
        public UpStoreOrder UpStoreOrderGetSignature(int upStoreID)
        {
            var signatureID = this.UpStoreOrderGetSignatureID(upStoreID);

            if (!signatureID.HasValue)
            {
                return new UpStoreOrder();
            }

            return this.UpStoreOrderGet(signatureID.Value);
        }

        /// <summary>
        /// Same pattern as UpStoreOrderGetSignature: an empty order when no ID is found, otherwise
        /// whatever UpStoreOrderGet returns.
        /// </summary>
        public UpStoreOrder UpStoreOrderGetTransaction(int upStoreID)
        {
            var transactionID = this.UpStoreOrderGetTransactionID(upStoreID);

            if (!transactionID.HasValue)
            {
                return new UpStoreOrder();
            }

            return this.UpStoreOrderGet(transactionID.Value);
        }

        /// <summary>
        /// All answer fields are sent as they are; only CancelDate is left off when it has no
        /// value.
        /// </summary>
        public void UPStoreCreateCancelDetails(UpStoreCancelDetails cancelDetais)
        {
            var parameters = new DynamicParameters();
            parameters.Add("OrderID", cancelDetais.OrderID);
            parameters.Add("Satisfaction", cancelDetais.Satisfaction);
            parameters.Add("Use", cancelDetais.Use);
            parameters.Add("Financial", cancelDetais.Financial);
            parameters.Add("Obs", cancelDetais.Obs);
            parameters.Add("Agree", cancelDetais.Agree);

            if (cancelDetais.CancelDate.HasValue)
            {
                parameters.Add("CancelDate", cancelDetais.CancelDate.Value);
            }

            Database.Execute("UPStoreCreateCancelDetails", parameters, this.logger, 180);
        }

        #endregion Orders

        #region Transactions

        /// <summary>
        /// Insere uma transação
        /// </summary>
        /// <param name="transactionResult"></param>
        /// <returns>GuidString da Transação</returns>
        public string UpStorePaymentTransactionCreateSingle(UpStoreTransactionResult transactionResult)
        {
            // Writes only the first entry of Transactions as a new row and returns its generated
            // ID. An empty string comes back when transactionResult or its Transactions list is
            // null.
            var transactionId = string.Empty;

            if (transactionResult != null && transactionResult.Transactions != null)
            {
                transactionId = this.UpStorePaymentTransactionCreate(transactionResult, transactionResult.Transactions.FirstOrDefault());
            }

            return transactionId;
        }

        /// <summary>
        /// Inserts each entry as its own new row with its own generated ID; the IDs are not
        /// returned.
        /// </summary>
        public void UpStorePaymentTransactionCreate(UpStoreTransactionResult transactionResult)
        {
            if (transactionResult != null && transactionResult.Transactions != null)
            {
                transactionResult.Transactions.ForEach(t =>
                {
                    this.UpStorePaymentTransactionCreate(transactionResult, t);
                });
            }
        }

        /// <summary>
        /// Passes each entry's Transaction as the ID. An entry with a Transaction value updates
        /// that row, while an entry whose Transaction is null is inserted under a new ID.
        /// </summary>
        public void UpStorePaymentTransactionUpdate(UpStoreTransactionResult transactionResult)
        {
            if (transactionResult != null && transactionResult.Transactions != null)
            {
                transactionResult.Transactions.ForEach(t =>
                {
                    this.UpStorePaymentTransactionCreate(transactionResult, t, t.Transaction);
                });
            }
        }

        /// <summary>
        /// Builds one transaction row from the order-level fields of transactionResult and the
        /// per-transaction fields of transaction. The id argument chooses between update and
        /// insert. Optional values are left off when null or empty, so the procedures receive only
        /// what is set.
        /// </summary>
        private string UpStorePaymentTransactionCreate(UpStoreTransactionResult transactionResult, UpStorePaymentTransaction transaction, string id = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("OrderID", transactionResult.OrderID);
            // The install's ClientId is stored as UserID.
            parameters.Add("UserID", this.installAttributes.ClientId);
            parameters.Add("PaymentProvider", transactionResult.PaymentProvider);
            parameters.Add("PaymentMethod", transactionResult.PaymentMethod);
            parameters.Add("Token", transactionResult.Token ?? string.Empty);
            parameters.Add("Request", transactionResult.Request ?? string.Empty);
            parameters.Add("OrderStatus", transactionResult.OrderStatus);

            if (transactionResult.SignatureID.HasValue)
            {
                parameters.Add("SignatureID", transactionResult.SignatureID.Value);
            }

            if (!string.IsNullOrEmpty(transactionResult.SignatureStatus))
            {
                parameters.Add("SignatureStatus", transactionResult.SignatureStatus);
            }

            if (transactionResult.SignatureExpire.HasValue)
            {
                parameters.Add("SignatureExpire", transactionResult.SignatureExpire.Value);
            }

            if (!string.IsNullOrEmpty(transactionResult.SignatureNotificationID))
            {
                parameters.Add("SignatureNotificationID", transactionResult.SignatureNotificationID);
            }

            // Status is cast to UpStoreTransactionStatusEnum only to look up its description text;
            // the raw Status value is sent separately below.
            var status = EnumHelper.GetEnumDescription((UpStoreTransactionStatusEnum)transaction.Status);

            // A missing description is stored as an empty string.
            parameters.Add("Description", status ?? string.Empty);
            parameters.Add("Status", transaction.Status);
            parameters.Add("Date", transaction.Date);
            parameters.Add("Installments", transaction.Installments);
            parameters.Add("PaymentLink", transaction.PaymentLink);
            parameters.Add("GatewayTransactionID", transaction.GatewayTransactionID);

            if (!string.IsNullOrEmpty(transaction.SignaturePlanID))
            {
                parameters.Add("SignaturePlanID", transaction.SignaturePlanID);
            }

            if (!string.IsNullOrEmpty(transaction.PaymentBarcode))
            {
                parameters.Add("PaymentBarcode", transaction.PaymentBarcode);
            }

            if (transaction.PaymentExpirationDate.HasValue)
            {
                parameters.Add("PaymentExpirationDate", transaction.PaymentExpirationDate.Value);
            }

            parameters.Add("PaymentValue", transaction.PaymentValue);

            if (!string.IsNullOrEmpty(transaction.CardBrand))
            {
                parameters.Add("CardBrand", transaction.CardBrand);
            }

            if (!string.IsNullOrEmpty(transaction.CreditdCardHash))
            {
                parameters.Add("CreditdCardHash", transaction.CreditdCardHash);
            }

            if (!string.IsNullOrEmpty(transaction.CardLastFour))
            {
                parameters.Add("CardLastFour", transaction.CardLastFour);
            }

            if (!string.IsNullOrEmpty(transaction.CardExpiration))
            {
                parameters.Add("CardExpiration", transaction.CardExpiration);
            }

            if (transaction.GatewayTransactionDate.HasValue)
            {
                parameters.Add("GatewayTransactionDate", transaction.GatewayTransactionDate.Value);
            }

            if (!string.IsNullOrEmpty(transaction.GatewayTransactionStatusID))
            {
                parameters.Add("GatewayTransactionStatusID", transaction.GatewayTransactionStatusID);
            }

            if (!string.IsNullOrEmpty(transaction.GatewaySignatureID))
            {
                parameters.Add("GatewaySignatureID", transaction.GatewaySignatureID);
            }

            if (!string.IsNullOrEmpty(transaction.GatewaySignatureStatusID))
            {
                parameters.Add("GatewaySignatureStatusID", transaction.GatewaySignatureStatusID);
            }

            if (transaction.GatewaySignatureCurrentPeriodStart.HasValue)
            {
                parameters.Add("GatewaySignatureCurrentPeriodStart", transaction.GatewaySignatureCurrentPeriodStart.Value);
            }

            if (transaction.GatewaySignatureCurrentPeriodEnd.HasValue)
            {
                parameters.Add("GatewaySignatureCurrentPeriodEnd", transaction.GatewaySignatureCurrentPeriodEnd.Value);
            }

            // A non-null id means the row already exists and is updated under that ID.
            if (id != null)
            {
                parameters.Add("ID", id);

                Database.Execute("UPStoreUpdatePaymentTransaction", parameters, this.logger, 180);
            }
            else
            {
                // New rows get a GUID in its default hyphenated 36-character form, upper-cased,
                // and that string is returned to the caller as the transaction ID.
                id = System.Guid.NewGuid().ToString().ToUpper();
                parameters.Add("ID", id);

                Database.Execute("UPStoreCreatePaymentTransaction", parameters, this.logger, 180);
            }

            return id;
        }

        /// <summary>
        /// Updates one row described entirely by the Ex object. UserID comes from
        /// transaction.UserId rather than from the install, and the row ID from
        /// transaction.Transaction. Unlike the private helper, there is no insert fallback when
        /// that ID is null.
        /// </summary>
        public void UpStorePaymentTransactionUpdate(UpStorePaymentTransactionEx transaction)
        {
            var parameters = new DynamicParameters();
            parameters.Add("OrderID", transaction.OrderID);
            parameters.Add("UserID", transaction.UserId);
            parameters.Add("PaymentProvider", transaction.PaymentProvider);
            parameters.Add("PaymentMethod", transaction.PaymentMethod);
            parameters.Add("Token", transaction.Token ?? string.Empty);
            parameters.Add("Request", transaction.Request ?? string.Empty);
            // The description is taken from the Status value directly, and a null description
            // becomes an empty string.
            parameters.Add("Description", EnumHelper.GetEnumDescription(transaction.Status) ?? string.Empty);
            parameters.Add("Status", transaction.Status);
            parameters.Add("Date", transaction.Date);
            parameters.Add("Installments", transaction.Installments);
            parameters.Add("PaymentLink", transaction.PaymentLink);
            parameters.Add("GatewayTransactionID", transaction.GatewayTransactionID);
            parameters.Add("PaymentValue", transaction.PaymentValue);

            if (transaction.SignatureID.HasValue)
            {
                parameters.Add("SignatureID", transaction.SignatureID.Value);
            }

            if (!string.IsNullOrEmpty(transaction.SignatureStatus))
            {
                parameters.Add("SignatureStatus", transaction.SignatureStatus);
            }

            if (transaction.SignatureExpire.HasValue)
            {
                parameters.Add("SignatureExpire", transaction.SignatureExpire.Value);
            }

            if (!string.IsNullOrEmpty(transaction.SignatureNotificationID))
            {
                parameters.Add("SignatureNotificationID", transaction.SignatureNotificationID);
            }

            if (!string.IsNullOrEmpty(transaction.SignaturePlanID))
            {
                parameters.Add("SignaturePlanID", transaction.SignaturePlanID);
            }

            if (!string.IsNullOrEmpty(transaction.PaymentBarcode))
            {
                parameters.Add("PaymentBarcode", transaction.PaymentBarcode);
            }

            if (transaction.PaymentExpirationDate.HasValue)
            {
                parameters.Add("PaymentExpirationDate", transaction.PaymentExpirationDate.Value);
            }

            if (!string.IsNullOrEmpty(transaction.CardBrand))
            {
                parameters.Add("CardBrand", transaction.CardBrand);
            }

            if (!string.IsNullOrEmpty(transaction.CreditdCardHash))
            {
                parameters.Add("CreditdCardHash", transaction.CreditdCardHash);
            }

            if (!string.IsNullOrEmpty(transaction.CardLastFour))
            {
                parameters.Add("CardLastFour", transaction.CardLastFour);
            }

            if (!string.IsNullOrEmpty(transaction.CardExpiration))
            {
                parameters.Add("CardExpiration", transaction.CardExpiration);
            }

            if (transaction.GatewayTransactionDate.HasValue)
            {
                parameters.Add("GatewayTransactionDate", transaction.GatewayTransactionDate.Value);
            }

            if (!string.IsNullOrEmpty(transaction.GatewayTransactionStatusID))
            {
                parameters.Add("GatewayTransactionStatusID", transaction.GatewayTransactionStatusID);
            }

            if (!string.IsNullOrEmpty(transaction.GatewaySignatureID))
            {
                parameters.Add("GatewaySignatureID", transaction.GatewaySignatureID);
            }

            if (!string.IsNullOrEmpty(transaction.GatewaySignatureStatusID))
            {
                parameters.Add("GatewaySignatureStatusID", transaction.GatewaySignatureStatusID);
            }

            if (transaction.GatewaySignatureCurrentPeriodStart.HasValue)
            {
                parameters.Add("GatewaySignatureCurrentPeriodStart", transaction.GatewaySignatureCurrentPeriodStart.Value);
            }

            if (transaction.GatewaySignatureCurrentPeriodEnd.HasValue)
            {
                parameters.Add("GatewaySignatureCurrentPeriodEnd", transaction.GatewaySignatureCurrentPeriodEnd.Value);
            }

            parameters.Add("ID", transaction.Transaction);
            Database.Execute("UPStoreUpdatePaymentTransaction", parameters, this.logger, 180);
        }

        /// <summary>
        /// Updates the row matched by gateway transaction ID and provider. The procedure's
        /// TransactionID parameter carries the gateway's ID, not the internal GUID. The two gateway
        /// status IDs are added even when null.
        /// </summary>
        public void UpStorePaymentTransactionStatusUpdate(string gatewayTransactionID, UpStoreTransactionStatusEnum status, UpStorePaymentProvidersEnum paymentProvider,
                                                            string gatewayTransactionStatusID = null, string gatewaySignatureStatusID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("TransactionID", gatewayTransactionID);
            parameters.Add("Status", status);
            parameters.Add("PaymentProvider", paymentProvider);
            // Description comes from the GetDescription extension on the status.
            parameters.Add("Description", status.GetDescription());
            parameters.Add("GatewayTransactionStatusID", gatewayTransactionStatusID);
            parameters.Add("GatewaySignatureStatusID", gatewaySignatureStatusID);

            Database.Execute("UPStoreUpdateTransactionStatus", parameters, this.logger, 180);
        }

        /// <summary>
        /// Only transactions of the current install are listed for the order.
        /// </summary>
        public List<UpStorePaymentTransaction> UpStorePaymentTransactionListByOrderID(int orderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("OrderID", orderID);

            return Database.Query<UpStorePaymentTransaction>("UpStoreListTransactionsByOrder", parameters, this.logger);
        }

        public UpStorePaymentTransaction UpStorePaymentTransactionGetByGatewayTransactionID(string gatewayTransactionID, UpStorePaymentProvidersEnum paymentProvider)
        {
            var parameters = new DynamicParameters();
            // A ClientId of 0 or below is sent as NULL. For example, ClientId 0 gives InstallID =
            // NULL instead of 0, so lookups can run without an install context.
            parameters.Add("InstallID", this.installAttributes.ClientId > 0 ? (int?)this.installAttributes.ClientId : null);
            parameters.Add("GatewayTransactionID", gatewayTransactionID);
            parameters.Add("PaymentProvider", paymentProvider);
            return Database.QueryFirstOrDefault<UpStorePaymentTransaction>("UpStorePaymentTransactionGetByGatewayTransactionID", parameters, this.logger);
        }

        public UpStorePaymentTransaction UpStorePaymentTransactionGetByGatewayTransactionIDText(string gatewayTransactionID, UpStorePaymentProvidersEnum paymentProvider)
        {
            var parameters = new DynamicParameters();
            // Same InstallID rule as UpStorePaymentTransactionGetByGatewayTransactionID; only the
            // procedure differs.
            parameters.Add("InstallID", this.installAttributes.ClientId > 0 ? (int?)this.installAttributes.ClientId : null);
            parameters.Add("GatewayTransactionID", gatewayTransactionID);
            parameters.Add("PaymentProvider", paymentProvider);
            return Database.QueryFirstOrDefault<UpStorePaymentTransaction>("UpStorePaymentTransactionGetByGatewayTransactionIDText", parameters, this.logger);
        }

        public UpStorePaymentTransaction UpStorePaymentTransactionGetByGatewaySignatureID(string gatewaySignatureID, UpStorePaymentProvidersEnum paymentProvider)
        {
            var parameters = new DynamicParameters();
            // Unlike the two lookups above, ClientId is sent as it is, even when it is 0.
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("GatewaySignatureID", gatewaySignatureID);
            parameters.Add("PaymentProvider", paymentProvider);
            return Database.QueryFirstOrDefault<UpStorePaymentTransaction>("UpStorePaymentTransactionGetByGatewaySignatureID", parameters, this.logger);
        }

        /// <summary>
        /// nthBusinessDay defaults to -5 and is passed through unchanged; the status filter is
        /// fixed to OnGoing.
        /// </summary>
        public List<UpStorePaymentTransactionEx> GetPendingPaymentTrnsactions(int nthBusinessDay = -5)
        {
            var parameters = new DynamicParameters();
            parameters.Add("NthBusinessDay", nthBusinessDay);
            parameters.Add("Status", UpStoreTransactionStatusEnum.OnGoing);
            return Database.Query<UpStorePaymentTransactionEx>("UpstoreOrderGetPendingPayments", parameters, this.logger);
        }

        #endregion Transactions

        #region Products

        /// <summary>
        /// Coupon and installments are sent only when given. QuerySingleOrDefault returns null for
        /// no row and throws if more than one row comes back.
        /// </summary>
        public UpStoreProduct UpStoreProductGet(int productID, int? couponID = null, int? installments = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("ProductID", productID);
            if (couponID.HasValue)
            {
                parameters.Add("CouponID", couponID);
            }

            if (installments.HasValue)
            {
                parameters.Add("Installments", installments);
            }

            // Payment conditions and the QR image are not filled here, unlike the by-store product
            // reads below.
            return Database.QuerySingleOrDefault<UpStoreProduct>("UpStoreProductGet", parameters, this.logger);
        }

        /// <summary>
        /// Reads products and payment conditions in two result sets but keeps only the first
        /// product.
        /// </summary>
        public UpStoreProduct UpStoreComboProductGetByUpStore(int upStoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("UpStoreID", upStoreID);

            var results = Database.QueryMultiple<UpStoreProduct, UpStorePaymentCondition>("UpStoreComboProductGetByUpStore", parameters, this.logger, 180);
            var comboProduct = results.Result1.FirstOrDefault();
            // No product row means null, and neither the QR image nor the conditions are computed.
            if (comboProduct == null)
            {
                return comboProduct;
            }

            // The QR image is derived from PaymentQrCode, or set to an empty string when there is
            // none.
            comboProduct.PaymentBase64QrCode = !string.IsNullOrEmpty(comboProduct.PaymentQrCode) ? comboProduct.PaymentQrCode.GetBase64QRcode() : string.Empty;

            if (results.Result2 != null)
            {
                // Only conditions whose ProductID matches the kept product are attached.
                comboProduct.UpStorePaymentConditions = results.Result2.Where(x => x.ProductID == comboProduct.ProductID).ToList();
            }

            return comboProduct;
        }

        /// <summary>
        /// showHiddenOffer defaults to false and is sent unless the caller passes null explicitly.
        /// couponID and discountPercentage are sent only when given.
        /// </summary>
        public List<UpStoreProduct> UpStoreProductListByUpStoreID(int upStoreID, int? couponID = null, decimal? discountPercentage = null, bool? showHiddenOffer = false)
        {
            var parameters = new DynamicParameters();
            parameters.Add("UPStoreID", upStoreID);
            if (couponID.HasValue)
            {
                parameters.Add("CouponID", couponID.Value);
            }

            if (discountPercentage.HasValue)
            {
                parameters.Add("DiscountPercentage", discountPercentage.Value);
            }

            if (showHiddenOffer.HasValue)
            {
                parameters.Add("ShowHiddenOffer", showHiddenOffer.Value);
            }

            var results = Database.QueryMultiple<UpStoreProduct, UpStorePaymentCondition>("UpStoreProductGetByUpStore", parameters, this.logger, 180);
            var products = results.Result1;

            // Every product gets a PaymentBase64QrCode, an empty string when PaymentQrCode is null
            // or empty.
            products.ForEach(p =>
            {
                p.PaymentBase64QrCode = !string.IsNullOrEmpty(p.PaymentQrCode) ? p.PaymentQrCode.GetBase64QRcode() : string.Empty;
            });

            if (results.Result2 != null)
            {
                // Each product filters the whole conditions set by its ProductID, so a product
                // with no conditions gets an empty list, not null.
                products.ForEach(p =>
                {
                    p.UpStorePaymentConditions = results.Result2.Where(x => x.ProductID == p.ProductID).ToList();
                });
            }

            return products;
        }

        /// <summary>
        /// Keyed by store only; no install ID is sent.
        /// </summary>
        public int UPStoreGetCurrentSignatures(int upStoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("UPStoreID", upStoreID);

            return Database.ExecuteScalar("UPStoreGetCurrentSignatures", parameters, this.logger);
        }

        #endregion Products

        #region Partners

        public List<IziCreditoMonthProfit> UPStoreGetMonthProfit()
        {
            var parameters = new DynamicParameters();
            // The parameter name is lower-case installID here, unlike the InstallID used
            // elsewhere.
            parameters.Add("installID", this.installAttributes.ClientId);

            return Database.Query<IziCreditoMonthProfit>("GetMonthProfitIzi", parameters, this.logger);
        }

        #endregion Partners

        #region Lead
        /// <summary>
        /// Returns true only when the insert's scalar is greater than 0.
        /// </summary>
        public bool SaveUpStoreLead(PartnersEnum partnerID, string contentJson)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("PartnerID", partnerID);
            parameters.Add("contentJson", contentJson);

            return Database.ExecuteScalar("UPStoreLeadInsert", parameters, this.logger) > 0;
        }
        #endregion

        /// <summary>
        /// Returns the procedure's scalar for the code, store and install; the store enum is cast
        /// to int.
        /// </summary>
        public int UPStoreGetValidCoupon(string coupon, UpStoreEnum upStore)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("Coupon", coupon);
            parameters.Add("UpStoreID", (int)upStore);

            return Database.ExecuteScalar("UPStoreGetValidCoupon", parameters, this.logger);
        }

        /// <summary>
        /// Sends no parameters; null means the procedure returned no row.
        /// </summary>
        public int? UPStoreSignatureInvoiceCheckTaxCalc()
        {
            var parameters = new DynamicParameters();

            return Database.QueryFirstOrDefault<int?>("UPStoreSupportPremiumCheckTaxCalc", parameters, this.logger);
        }

        /// <summary>
        /// InvoiceID is left off when null, while ID and OrderID are always sent.
        /// </summary>
        public void UPStoreSignatureInvoiceUpdate(string id, int orderId, long? invoiceId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("ID", id);
            parameters.Add("OrderID", orderId);

            if (invoiceId.HasValue)
            {
                parameters.Add("InvoiceID", invoiceId.Value);
            }

            Database.Execute("UPStoreSignatureInvoiceUpdate", parameters, this.logger, 180);
        }

        /// <summary>
        /// Takes the first pending request, or null when none is returned.
        /// </summary>
        public UpStoreSignatureInvoiceRequest UPStoreSignatureIssueGetPending()
        {
            var parameters = new DynamicParameters();

            return Database.QueryFirstOrDefault<UpStoreSignatureInvoiceRequest>("UPStoreSignatureGetInvoicesToIssue", parameters, this.logger);
        }

        public int InviteFriend(InviteFriend inviteFriend)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("Name", inviteFriend.Name);
            parameters.Add("Email", inviteFriend.Email);

            // Returns the insert's scalar as it is.
            return Database.ExecuteScalar("InvitedFriendInsert", parameters, this.logger);
        }

        /// <summary>
        /// Not scoped to the install: a matching email under any install counts, and the result is
        /// true when the scalar is above 0.
        /// </summary>
        public bool InviteFriendCheckExists(string email)
        {
            var parameters = new DynamicParameters();
            parameters.Add("Email", email);

            return Database.ExecuteScalar("InviteFriendCheckExists", parameters, this.logger) > 0;
        }

        public InviteFriendStatus InviteFriendStatus()
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);

            // Three result sets in order: the invite list, then two single integers.
            var result = Database.QueryMultiple<InviteFriend, int, int>("InviteFriendStatus", parameters, this.logger, 180);

            // An empty integer set gives 0 through FirstOrDefault, so a missing amount reads as 0,
            // not null.
            return new InviteFriendStatus
            {
                InviteFriendList = result.Result1.ToList(),
                RecurrentAmount = result.Result2.FirstOrDefault(),
                CertificateAmount = result.Result3.FirstOrDefault()
            };
        }

        /// <summary>
        /// Sends no parameters; rows are mapped straight to the list.
        /// </summary>
        public List<Models.UPStore.SignatureImportData> SignatureImportData()
        {
            var parameters = new DynamicParameters();

            var results = Database.Query<Models.UPStore.SignatureImportData>("SignatureImportData", parameters, this.logger);

            return results;
        }

        public bool UPStoreGetSignatureActive(int upstoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("UpStoreID", upstoreID);

            // A missing row reads as false, the default of bool.
            return Database.QueryFirstOrDefault<bool>("UPStoreGetSignatureActive", parameters, this.logger);
        }

        public List<UpStoreProduct> UPStoreGetSignatureProductIDList()
        {
            var parameters = new DynamicParameters();

            // Sends no parameters.
            var results = Database.Query<UpStoreProduct>("UPStoreGetSignatureProductIDList", parameters, this.logger);

            return results;
        }

        /// <summary>
        /// Keyed by order only.
        /// </summary>
        public void UPStoreOrderSetSignature(int orderId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("OrderID", orderId);

            Database.Execute("UPStoreOrderSetSignature", parameters, this.logger, 180);
        }

        /// <summary>
        /// The three day counts default to 5, 5 and 10 and isFennovioMais to true, so a plain call
        /// sends all four; each one is left off only when the caller passes null explicitly.
        /// </summary>
        public List<int> UpStoreExpiredInstalls(UpStoreEnum upStore, int? daysRefundPeriod = 5, int? daysExpiredAfter = 5, int? daysExpiredBefore = 10, bool? isFennovioMais = true)
        {
            var parameters = new DynamicParameters();
            parameters.Add("UpStoreID", (int)upStore);

            if (daysRefundPeriod.HasValue)
            {
                parameters.Add("DaysRefundPeriod", daysRefundPeriod.Value);
            }

            if (daysExpiredAfter.HasValue)
            {
                parameters.Add("DaysExpiredAfter", daysExpiredAfter.Value);
            }

            if (daysExpiredBefore.HasValue)
            {
                parameters.Add("DaysExpiredBefore", daysExpiredBefore.Value);
            }

            if (isFennovioMais.HasValue)
            {
                parameters.Add("IsFennovioMais", isFennovioMais.Value);
            }

            // Returns one int per row of the procedure's single column.
            return Database.Query<int>("UpStoreExpiredInstalls", parameters, this.logger);
        }

        public void DeleteExpiredCoupons()
        {
            var parameters = new DynamicParameters();

            // Sends no parameters.
            Database.Execute("DeleteExpiredCoupons", parameters, this.logger, 180);
        }

        public string LastOrderTransactionIDGet(int upStoreID)
        {
            var parameters = new DynamicParameters();
            // Lower-case parameter names, as the procedure is called with here.
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("upStoreID", upStoreID);

            // Uses the generic ExecuteScalar to read a string result.
            return Database.ExecuteScalar<string>("LastOrderTransactionIDGet", parameters, this.logger);
        }
        /// <summary>
        /// Enums are cast to int. QueryFirstOrDefault returns null when no row comes back.
        /// </summary>
        public UpStoreAppOrder UpStoreAppOrder(string reference, long purchaseTime, string appSubscriptionPlan, UpStorePaymentProvidersEnum paymentProvider, UpStoreOrderStatusEnum status, UpStoreEnum upStore)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("Reference", reference);
            parameters.Add("PurchaseTime", purchaseTime);
            parameters.Add("AppSubscriptionPlan", appSubscriptionPlan);
            parameters.Add("PaymentProvider", (int)paymentProvider);
            parameters.Add("Status", (int)status);
            parameters.Add("UpStoreID", (int)upStore);

            return Database.QueryFirstOrDefault<UpStoreAppOrder>("UpStoreAppOrder", parameters, this.logger);
        }

        public void LegacyAppOrder(
            string companyId,
            string reference,
            long timestamp,
            string subscriptionPlanId,
            int paymentProvider,
            int status)
        {
            // Identifies the install by Domain, taken from companyId, rather than by ClientId.
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("Domain", companyId);
                parameters.Add("Reference", reference);
                parameters.Add("PurchaseTime", timestamp);
                parameters.Add("AppSubscriptionPlan", subscriptionPlanId);
                parameters.Add("PaymentProvider", paymentProvider);
                parameters.Add("Status", status);
                // UpstoreID is a fixed literal, so every call targets the same store whatever the
                // caller passes.
                parameters.Add("UpstoreID", 74);

                Database.Execute(
                    "UpStoreAppOrderFromDomain",
                    parameters,
                    this.logger,
                    180);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Not scoped to the install; the purchase is identified by package, plan and purchase
        /// token.
        /// </summary>
        public void UpStoreAppTransaction(
            UpStorePaymentProvidersEnum paymentProvider,
            string packageName,
            string appSubscriptionPlan,
            string purchaseToken,
            long purchaseTimestamp,
            string notificationType,
            string notificationName,
            UpStoreEnum upstore,
            UpStoreTransactionStatusEnum status)
        {
            // Every enum is cast to int before being sent.
            var parameters = new DynamicParameters();
            parameters.Add("PaymentProvider", (int)paymentProvider);
            parameters.Add("PackageName", packageName);
            parameters.Add("AppSubscriptionPlan", appSubscriptionPlan);
            parameters.Add("PurchaseToken", purchaseToken);
            parameters.Add("PurchaseTimestamp", purchaseTimestamp);
            parameters.Add("NotificationType", notificationType);
            parameters.Add("NotificationName", notificationName);
            parameters.Add("UpstoreID", (int)upstore);
            parameters.Add("StatusID", (int)status);

            Database.Execute("UpStoreAppTransaction", parameters, this.logger, 180);
        }

        /// <summary>
        /// productId and value are sent only when given; the scalar result is returned unchanged.
        /// </summary>
        public int UpStoreOneClickBuyOrder(int upStoreID, int? productId = null, decimal? value = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("upStoreID", upStoreID);
            if (productId.HasValue)
            {
                parameters.Add("productID", productId.Value);
            }

            if (value.HasValue)
            {
                parameters.Add("value", value.Value);
            }

            return Database.ExecuteScalar("UpStoreOneClickBuyOrder", parameters, this.logger);
        }

        /// <summary>
        /// Sends no parameters and reads the scalar as int.
        /// </summary>
        public int CertificateSeedGet()
        {
            var parameters = new DynamicParameters();

            return Database.ExecuteScalar<int>("CertificateSeedGet", parameters, this.logger);
        }

        /// <summary>
        /// Reads the result through an output parameter rather than a result set; the paid status
        /// is fixed to Success.
        /// </summary>
        public DateTime? GetMaxExpireByPayment(int orderId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("OrderId", orderId);
            parameters.Add("PaidTransactionStatus", UpStoreTransactionStatusEnum.Success);
            // Declared as DbType.Date, so the value comes back without a time of day.
            parameters.Add("ExpireDate", null, DbType.Date, ParameterDirection.Output);
            Database.Execute("UPStoreOrderGetMaxExpireByPayment", parameters, logger, 180);

            // Read only after Execute returns; null when the procedure leaves the output parameter
            // NULL.
            var expireDate = parameters.Get<DateTime?>("ExpireDate");

            return expireDate;
        }

        public string GetSubscriptionRenewInfo()
        {
            var parameters = new DynamicParameters();
            // Lower-case installID, as with the other install-scoped string reads.
            parameters.Add("installID", this.installAttributes.ClientId);

            return Database.ExecuteScalar<string>("GetSubscriptionRenewInfo", parameters, this.logger);
        }

        /// <summary>
        /// Keyed by store only; null when no row.
        /// </summary>
        public FreeTrial FreeTrialActiveGet(int upstoreID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("upstoreID", upstoreID);

            return Database.QueryFirstOrDefault<FreeTrial>("FreeTrialActiveGet", parameters, this.logger);
        }

        /// <summary>
        /// Returns the procedure's scalar for the install, the store and the given date range.
        /// </summary>
        public int FreeTrialSignatureCheckExists(int UpStoreID, DateTime startDate, DateTime endDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("UpStoreID", UpStoreID);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);

            return Database.ExecuteScalar("FreeTrialSignatureCheckExists", parameters, this.logger);
        }
        /// <summary>
        /// Runs against FENNOVIOMarketMaster. The scalar result is discarded.
        /// </summary>
        public void CreateGiftSignature(int upStoreID, int productID, decimal value = 0)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("UpstoreID", upStoreID);
            parameters.Add("ProductID", productID);
            // Price defaults to 0, so a caller that omits value sends an explicit 0.
            parameters.Add("Price", value);

            Database.ExecuteScalar(DatabaseEnum.FENNOVIOMarketMaster, "GiftSignatureInsert", parameters, this.logger, 180);
        }

        /// <summary>
        /// Every tracking field is sent as it is, nulls included, together with the install's
        /// ClientId.
        /// </summary>
        public void TrackingLogInsert(TrackingLog trackingLog)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("Cnpj", trackingLog.Cnpj);
            parameters.Add("OfficialName", trackingLog.OfficialName);
            parameters.Add("SourceDevice", trackingLog.SourceDevice);
            parameters.Add("SourceIP", trackingLog.SourceIP);
            parameters.Add("SourceIPLocation", trackingLog.SourceIPLocation);
            parameters.Add("TrackingLogDate", trackingLog.TrackingLogDate);
            parameters.Add("OperationalSystem", trackingLog.OperationalSystem);
            parameters.Add("Log", trackingLog.Log);
            parameters.Add("Type", trackingLog.Type);
            parameters.Add("Message", trackingLog.Message);

            Database.Execute("TrackingLogInsert", parameters, this.logger, 180);
        }

        /// <summary>
        /// Not scoped to the install; every argument is passed through as a parameter, and null
        /// comes back when no row is found.
        /// </summary>
        public UpStoreVoucher UpStoreVoucherGet(int signatureID, DateTime signatureDate, DateTime expire, string company, string email, string paymentCode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("SignatureID", signatureID);
            parameters.Add("SignatureDate", signatureDate);
            parameters.Add("Expire", expire);
            parameters.Add("Company", company);
            parameters.Add("Email", email);
            parameters.Add("PaymentCode", paymentCode);

            return Database.QueryFirstOrDefault<UpStoreVoucher>("WelvanorExternalVoucher", parameters, this.logger);
        }

        public List<UpStoreSubscriberPhone> UpStoreSubscriberPhoneList()
        {
            var parameters = new DynamicParameters();

            // Sends no parameters.
            return Database.Query<UpStoreSubscriberPhone>("UpStoreSubscriberPhoneList", parameters, this.logger);
        }
    }
}
