/*
 * Converts sales between two shapes: the sync `Operation` models exchanged with the point of sale,
 * and the stored `Coupon`, `Invoice` and payment records. `SaveOperation` deserializes the
 * operation and client JSON and enriches the operation from the database. It then either converts
 * an operation that already points at a coupon, or saves a new coupon and queues Sales and
 * Cashback index entries. `ConvertCouponToOperation` goes the other way and hands items and
 * payments to two helpers that append to the operation's lists. Deliverymen are saved before
 * delivery operations are relinked to their stored IDs. Each method builds its own business or
 * data-access objects from the shared `installAttributes` and `logger`.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Pos;
using RalsaZo.Business.Security;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.AccumulatedIndex;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Sync;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using PersonType = RalsaZo.Models.Sync.PersonType;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        /// <summary>
        /// Looks up, for each sync item that has an NCM ID, the IBPT-enriched NCM entries and keeps
        /// the first hit. Items without an ID, or whose search finds nothing, add no entry. So the
        /// result can be shorter than `items`, and its positions do not line up with the input.
        /// </summary>
        public IList<RalsaZo.Models.Tax.Ncm> GetNCMAndIBPTFromSyncItems(IList<Models.Sync.Item> items)
        {
            // This value is passed as the `top` argument of the autocomplete search, so each
            // lookup returns at most 15 entries.
            int yearToSearch = 15;
            IList<RalsaZo.Models.Tax.Ncm> ibpt = new List<RalsaZo.Models.Tax.Ncm>();
            IList<RalsaZo.Models.Tax.Ncm> listResponse = new List<RalsaZo.Models.Tax.Ncm>();

            foreach (RalsaZo.Models.Sync.Item item in items)
            {
                if (item.TaxNcmCodeID != null)
                {
                    // The search term is the numeric NCM ID turned into text, and a new
                    // `NcmBusiness` is created for every item.
                    ibpt = new NcmBusiness(this.installAttributes, this.logger).AutocompleteWithIBPT(searchTerm: item.TaxNcmCodeID.ToString(), top: yearToSearch);
                }

                // ibpt is declared outside the loop, so an item whose TaxNcmCodeID is null would
                // still hold the previous item's result; such an item adds no entry.
                if (item.TaxNcmCodeID != null && ibpt.Any())
                {
                    // Only the first entry of the autocomplete result is used; any further matches
                    // are dropped.
                    RalsaZo.Models.Tax.Ncm ibptResponse = ibpt.FirstOrDefault();

                    listResponse.Add(item: ibptResponse);
                }
            }

            return listResponse;
        }

        /// <summary>
        /// Loads the sync items for a barcode together with their NCM data. It then overwrites each
        /// item's NCM number and exception with the NCM record found by its code.
        /// </summary>
        public List<Models.Sync.Item> GetRalsazoProduct(string barcode)
        {
            try
            {
                List<Models.Sync.Item> itens = new SyncDataAccess(this.installAttributes, this.logger).GetSyncItemWithNCMFromRalsaZoroduct(barcode).ToList();
                NcmBusiness ncmBusiness = new NcmBusiness(this.installAttributes, this.logger);

                foreach (Models.Sync.Item item in itens)
                {
                    // Items whose NCM ID is null or not positive keep the values read from the
                    // data access layer unchanged.
                    if (item.TaxNcmCodeID != null && item.TaxNcmCodeID > 0)
                    {
                        // The lookup uses the item's `TaxNcmCode` text, not its ID, and only the
                        // first record returned is applied.
                        RalsaZo.Models.Tax.Ncm ibpt = ncmBusiness.ListByCodeList(new List<string>() { item.TaxNcmCode }).FirstOrDefault();
                        if (ibpt != null)
                        {
                            item.TaxNcmCodeNumber = ibpt.NcmCode;
                            item.TaxNcmCodeException = ibpt.Exception;
                            // When an NCM record is found, the total tax is always set to the text
                            // "0", whatever that record holds.
                            item.TaxNcmCodeTotalTax = 0.ToString();
                        }
                    }
                }

                return itens;
            }
            catch (Exception ex)
            {
                // Only the message of the caught exception is carried into the new one, together
                // with the barcode; it is not attached as an inner exception.
                throw new Exception($"Falha ao executar getRalsazoProduct cadobar = {barcode} Erro {ex.Message}");
            }
        }

        /// <summary>
        /// Persists one sale sent by a POS. The POS must exist, and the operation JSON must
        /// deserialize. Client JSON is optional.
        /// </summary>
        public Coupon SaveOperation(int posID, string operationJson, string clientJson, bool sendSalesToPartners = false)
        {
            PosDataAccess posDataAccess = new PosDataAccess(installAttributes, logger);

            Models.Pos.Pos pos = posDataAccess.Get(posID: posID);

            // An unknown POS ID stops the call before any JSON is parsed.
            if (pos == null)
            {
                throw new InvalidOperationException(message: $"PDV ID={posID} não encontrado");
            }

            Models.Sync.Operation operation = null;
            try
            {
                operation = JsonHelper.DeserializeSync<Models.Sync.Operation>(operationJson);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(message: $"Erro ao converter o Json do Operation para um objeto -- {ex.Message}", innerException: ex);
            }

            Models.Sync.Client client = null;
            try
            {
                // A null or empty client JSON leaves `client` null, and that null is passed on to
                // `SaveOperationCoupon`.
                if (!string.IsNullOrEmpty(clientJson))
                {
                    client = JsonHelper.Deserialize<Models.Sync.Client>(clientJson);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(message: $"Erro ao converter o Json do Cliente para um objeto -- {ex.Message} -- {clientJson}", innerException: ex);
            }

            // Must run before the `CouponID` check, because the branch below depends on the
            // operation as filled from the database.
            FillOperationUsingDatabase(operation: operation);

            // An operation that already has a positive coupon ID returns the result of
            // `ConvertOperationToCoupon`. On that path no new coupon is saved and nothing is
            // queued.
            if (operation.CouponID != null)
            {
                if (operation.CouponID.Value > 0)
                {
                    return ConvertOperationToCoupon(operation: operation, posData: pos);
                }
            }

            Coupon coupon = SaveOperationCoupon(operation: operation, posData: pos, clientPDV: client);

            // A null result is reported as an operation without items, using the operation's ID in
            // the message.
            if (coupon == null)
            {
                throw new InvalidOperationException(message: $"Operation ID={operation.ID} não tem nenhum OperationItem");
            }

            //Enviar as vendas para parceiros
            DateTime currentDate = DateTime.Now;
            // Both queue entries share the same request time (now) and index date (the operation's
            // own date). A back-dated sale is therefore indexed on the day it happened.
            DateTime operationDate = operation.Date;
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(operation: QueueOperationsEnum.Sales, requestDate: currentDate, indexDate: operationDate, observation: $"SaveOperation PDV id_pdv={posID}, operationID={operation.OperatorID}");

            //Enviar as vendas para parceiros de cashback
            new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(operation: QueueOperationsEnum.Cashback, requestDate: currentDate, indexDate: operationDate, observation: $"SaveOperation PDV id_pdv={posID}, operationID={operation.OperatorID}");

            return coupon;
        }

        /// <summary>
        /// Copies item IDs from saved coupon items onto the items of an NFCe invoice. Nothing
        /// happens if either side or its item list is null.
        /// </summary>
        private void UpdateInvoiceItemIds(Invoice invoice, Coupon coupon)
        {
            if (invoice == null || invoice.Items == null || coupon == null || coupon.Items == null)
            {
                return;
            }

            // The filter tests only the invoice model, not the item. For an invoice whose model is
            // not NFCe, every item is skipped; for NFCe, all items are visited.
            foreach (InvoiceItem item in invoice.Items.Where(a => invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe))
            {
                // Items without a loaded `Item`, or with neither an internal code nor a barcode,
                // have nothing to match on and keep their IDs.
                if (item.Item != null && (item.InternalCode != null || item.Item.BarCode != null))
                {
                    // A match on either barcode or internal code is accepted; a code the
                    // invoice item lacks matches nothing.
                    CouponItem pdvItem = coupon.Items.FirstOrDefault(f => (item.Item.BarCode != null && f.Item.BarCode == item.Item.BarCode) || (item.InternalCode != null && f.Item.InternalCode == item.InternalCode));
                    if (pdvItem != null)
                    {
                        // The matched coupon item's ID is written both on the invoice item and on
                        // its nested `Item`, so the two stay equal.
                        item.ItemID = item.Item.ItemID = pdvItem.ItemID;
                    }
                }
            }
        }

        /// <summary>
        /// Saves every sync deliveryman and then relinks the delivery operations to the stored
        /// records. The order matters: saving writes each stored `DeliverymanID` back into the sync
        /// objects, and the relinking step reads those IDs.
        /// </summary>
        internal void SaveSyncDeliverymanList(List<RalsaZo.Models.Sync.Deliveryman> syncDeliverymanList, List<RalsaZo.Models.Sync.Operation> syncOperations)
        {
            // A null or empty list returns before relinking, so the operations keep their offline
            // deliveryman IDs.
            if (syncDeliverymanList == null || syncDeliverymanList.Count < 1) { return; }

            foreach (var kv in syncDeliverymanList)
            {
                this.SaveSyncDeliveryman(syncDeliveryman: kv);
            }

            SetOperationDeliveryman(syncOperations: syncOperations, syncDeliverymanList: syncDeliverymanList);
        }


        /// <summary>
        /// Stores one deliveryman as a new active record keyed by its offline ID. It records the
        /// resulting `DeliverymanID` on the sync object passed in, and logs the elapsed time.
        /// </summary>
        internal RalsaZo.Models.Pos.Deliveryman SaveSyncDeliveryman(Models.Sync.Deliveryman syncDeliveryman)
        {
            SyncDataAccess syncDataAccess = new SyncDataAccess(installAttributes, logger);
            Stopwatch stopWatch;
            DeliverymanBusiness deliverymanBusiness = new DeliverymanBusiness(installAttributes, logger);
            RalsaZo.Models.Pos.Deliveryman posDeliveryman = new Models.Pos.Deliveryman();

            try
            {
                //Inicia a contagem de tempo
                stopWatch = new Stopwatch();
                stopWatch.Start();
                posDeliveryman.Name = syncDeliveryman.Name;
                // The offline ID is kept on the stored record so the sync-side deliveryman can be
                // traced to it.
                posDeliveryman.OfflineID = syncDeliveryman.ID;
                posDeliveryman.IsActive = true;

                // The object returned by `Save` replaces the local one, so `DeliverymanID` below
                // is the value the save produced.
                posDeliveryman = deliverymanBusiness.Save(deliveryman: posDeliveryman);

                // This mutation of the caller's object is what `SetOperationDeliveryman` later
                // reads through the same list.
                syncDeliveryman.DeliverymanID = posDeliveryman.DeliverymanID;

                //Finaliza a contagem de tempo
                stopWatch.Stop();

                logger.WriteMessage(message: $"PdvBusiness.SaveSyncDeliveryman -- Atualiza cliente",
                    details: $"deliveryman: {JsonHelper.Serialize(posDeliveryman)} -- syncDeliveryman: {JsonHelper.Serialize(syncDeliveryman)}",
                    method: MethodBase.GetCurrentMethod(),
                    elapsedTime: stopWatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                // Failures are logged with whatever `posDeliveryman` held at the time, then
                // rethrown wrapped in an `InvalidOperationException`.
                logger.WriteError(exception: ex,
                       message: $"Erro ao atualizar deliveryman do ERP com informações alteradas no PDV -- {ex.Message}",
                       details: JsonHelper.Serialize(posDeliveryman),
                       method: MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message: $"Erro ao atualizar deliveryman do ERP com informações alteradas no PDV -- {ex.Message}", innerException: ex);
            };

            return posDeliveryman;
        }

        /// <summary>
        /// For each delivery-type operation, finds the sync deliveryman whose offline ID equals the
        /// operation's `DeliverymanID`. It then replaces that value with the stored ID as text and
        /// attaches the deliveryman object.
        /// </summary>
        internal void SetOperationDeliveryman(List<RalsaZo.Models.Sync.Operation> syncOperations, List<Models.Sync.Deliveryman> syncDeliverymanList)
        {
            foreach (RalsaZo.Models.Sync.Operation operation in syncOperations)
            {
                if (operation.OperationTypeID == (long)OperationTypesEnum.Delivery)
                {
                    // Operations of other types, and delivery operations with no match in the
                    // list, are left unchanged.
                    RalsaZo.Models.Sync.Deliveryman deliveryman = syncDeliverymanList.FirstOrDefault(a => a.ID == operation.DeliverymanID);
                    if (deliveryman != null)
                    {
                        // After this assignment the operation carries the stored ID, for example
                        // 42 becomes "42", instead of the offline ID it was matched by.
                        operation.DeliverymanID = deliveryman.DeliverymanID.ToString();
                        operation.Deliveryman = deliveryman;
                    }
                }
            }
        }

        /// <summary>
        /// Passes all filters unchanged to the data access layer; a null filter is forwarded as
        /// null.
        /// </summary>
        public PagedList<Models.Sync.Operation> SearchOperations(int page, int pageSize, string searchTerm = null, bool? inSale = null, bool? inOpen = null, bool? inClose = null, bool? inCashFree = null, bool? inCashIncrease = null, DateTime? searchDate = null)
        {
            return new SyncDataAccess(installAttributes, logger).SearchOperations(page, pageSize, searchTerm, inSale, inOpen, inClose, inCashFree, inCashIncrease, searchDate);
        }

        public Models.Sync.Operation GetOperation(string offlineID)
        {
            return new SyncDataAccess(installAttributes, logger).GetOperation(offlineID);
        }

        /// <summary>
        /// Loads a coupon and the NFCe invoice that originated from it, including its XMLs, and
        /// builds the sync operation from both. The coupon must exist: the conversion reads its
        /// fields without a null check.
        /// </summary>
        public Models.Sync.Operation SearchOperationDetails(int couponID)
        {
            Coupon coupon = new PosCouponDataAccess(installAttributes, logger).Get(couponID);
            Invoice invoice = new InvoiceBusiness(installAttributes, logger).GetWithXmls(InvoiceModelEnum.NFCe, InvoiceOriginEnum.Coupon, couponID);

            return ConvertCouponToOperation(coupon, invoice);
        }

        /// <summary>
        /// Builds a sync operation from a stored coupon. The invoice may be null, in which case the
        /// operation gets no invoice ID or invoice JSON.
        /// </summary>
        public Models.Sync.Operation ConvertCouponToOperation(Coupon coupon, Invoice invoice)
        {
            Models.Sync.Operation operation = new Models.Sync.Operation();

            if (invoice != null)
            {
                operation.InvoiceID = invoice.InvoiceID;
                // The whole invoice is serialized into the operation, so callers receive it as
                // JSON text instead of as an object.
                operation.InvoiceJson = JsonHelper.Serialize(invoice);
            }

            operation.ID = coupon.OfflineID;
            operation.Date = coupon.IssueDate;
            operation.CouponID = (int)coupon.CouponID;
            // A null operator stays null rather than becoming 0.
            operation.OperatorID = coupon.OperatorID == null ? default(long?) : coupon.OperatorID.GetValueOrDefault();
            // A seller ID of zero or less is not copied, and the operation keeps its default
            // seller value.
            if (coupon.SellerID > 0)
            {
                operation.SellerID = coupon.SellerID;
            }
            operation.DeliveryPartnerID = coupon.DeliveryPartnerID;
            operation.DeliveryStartDate = coupon.DeliveryStartDate;
            operation.DeliveryEndDate = coupon.DeliveryEndDate;
            operation.DeliveryPersonName = coupon.DeliveryPersonName;
            operation.IsDelivery = coupon.IsDelivery;
            operation.IsTakeOut = coupon.IsTakeOut;
            operation.IsScheduled = coupon.IsScheduled;
            operation.ScheduledDateTime = coupon.ScheduledDateTime;
            // Only two states come out of a coupon: canceled or active. Cancel date and user are
            // filled only in the canceled case.
            operation.Status = coupon.IsCanceled ? OperationStatus.Cancelado : OperationStatus.Active;

            if (coupon.IsCanceled)
            {
                operation.CancelDate = coupon.CancelDate;
                operation.CancelUserID = coupon.CancelUserID;
            }

            operation.Client = new Models.Sync.Client();
            // A client object is always created. Its person type is individual only when a client
            // exists and is marked individual; a missing client yields the legal-entity type.
            operation.Client.PersonType = coupon.Client != null && coupon.Client.PersonEntityType == Models.Person.PersonEntityTypesEnum.Individual ? PersonType.Fisica : PersonType.Juridica;
            operation.ClientIdCode = coupon.ClientIdCode;

            if (coupon.Client != null)
            {
                // Client data is copied only when at least one of name, CPF, CNPJ or email is
                // non-empty. Otherwise `ClientID` stays unset and the client object holds just the
                // person type.
                if (!string.IsNullOrEmpty(coupon.Client.Name) || !string.IsNullOrEmpty(coupon.Client.CPF) || !string.IsNullOrEmpty(coupon.Client.CNPJ) || !string.IsNullOrEmpty(coupon.Client.Email))
                {
                    operation.ClientID = coupon.Client.ClientID.ToString();

                    operation.Client.ClientID = coupon.Client.ClientID;
                    operation.Client.Name = coupon.Client.Name;
                    operation.Client.Name = coupon.Client.OfficialName;
                    operation.Client.CPF = coupon.Client.CPF;
                    operation.Client.CNPJ = coupon.Client.CNPJ;
                    operation.Client.Email = coupon.Client.Email;
                    operation.Client.PersonType = coupon.Client.PersonEntityType == Models.Person.PersonEntityTypesEnum.Individual ? PersonType.Fisica : PersonType.Juridica;
                }
            }

            //Buscar o endereço do cliente e preencher o endereco dentro do operationSync
            if (coupon.Client != null && coupon.Client.ClientAddressList != null && coupon.Client.ClientAddressList.Count > 0)
            {
                Models.Sync.ClientAddress clientAdress = new Models.Sync.ClientAddress();
                clientAdress.ClientAddressID = coupon.Client.ClientAddressList.FirstOrDefault().ClientAddressID == null ? 0 : coupon.Client.ClientAddressList.FirstOrDefault().ClientAddressID.Value;
                clientAdress.Address = coupon.Client.ClientAddressList.FirstOrDefault().Address;
                clientAdress.Number = coupon.Client.ClientAddressList.FirstOrDefault().Number;
                clientAdress.Complement = coupon.Client.ClientAddressList.FirstOrDefault().Complement;
                // The stored `District` fills the sync `Quarter` field.
                clientAdress.Quarter = coupon.Client.ClientAddressList.FirstOrDefault().District;
                clientAdress.ZipCode = coupon.Client.ClientAddressList.FirstOrDefault().Zipcode;
                clientAdress.CityName = coupon.Client.ClientAddressList.FirstOrDefault().City;
                clientAdress.StateName = coupon.Client.ClientAddressList.FirstOrDefault().State;
                clientAdress.CountryName = coupon.Client.ClientAddressList.FirstOrDefault().Country;
                operation.ClientAddress = clientAdress;
            }

            // Coupon amounts are converted to `double` here and in the item and payment helpers,
            // so the sync model carries binary floating-point values.
            operation.SubtotalValue = (double)coupon.Subtotal;
            operation.DiscountValue = (double)coupon.Discount;
            operation.TotalValue = (double)coupon.Total;
            operation.TotalTip = (double)coupon.TotalTip;
            operation.TotalDeliveryFee = (double)coupon.TotalDeliveryFee;
            operation.OperationItemList = new List<Models.Sync.OperationItem>();
            operation.TransactionList = new List<RalsaZo.Models.Sync.Transaction>();
            operation.COO = coupon.COO;
            operation.HasCourtesy = coupon.HasCourtesy;

            if (coupon.Deliveryman != null)
            {
                RalsaZo.Models.Sync.Deliveryman deliveryman = new RalsaZo.Models.Sync.Deliveryman();
                deliveryman.DeliverymanID = coupon.Deliveryman.DeliverymanID;
                deliveryman.Name = coupon.Deliveryman.Name;
                deliveryman.IsActive = coupon.Deliveryman.IsActive;
                deliveryman.ID = coupon.Deliveryman.OfflineID;
                operation.Deliveryman = deliveryman;
            }

            if (coupon.DeliveryType != null)
            {
                RalsaZo.Models.Sync.DeliveryType deliveryType = new RalsaZo.Models.Sync.DeliveryType();
                deliveryType.DeliveryTypeID = coupon.DeliveryType.DeliveryTypeID;
                deliveryType.IsActive = coupon.DeliveryType.IsActive;
                deliveryType.Name = coupon.DeliveryType.Name;
                operation.DeliveryType = deliveryType;
            }

            if (coupon.DeliverySequence != null)
            {
                operation.DeliverySequence = coupon.DeliverySequence.Value;
            }

            // Items and payments are appended through `ref` helpers. Items go first, and the
            // payment helper replaces the transaction list created above.
            FillOperationItemUsingCouponItemsList(ref operation, coupon.Items);
            FillOperationTransactionsUsingCouponPayments(ref operation, coupon.Payments);

            return operation;
        }

        /// <summary>
        /// Appends one sync operation item per coupon item that is not canceled, copying prices,
        /// tax codes, grid data and stock flags. Each coupon item must have its `Item` and
        /// `ItemUnit` loaded, since both are read without a null check.
        /// </summary>
        private void FillOperationItemUsingCouponItemsList(ref RalsaZo.Models.Sync.Operation operation, IList<RalsaZo.Models.Pos.CouponItem> listCouponItem)
        {
            int sequence = 0;

            foreach (var item in listCouponItem)
            {
                // Canceled items are skipped entirely, so they never appear in the operation's
                // item list.
                if (item.in_canceled) { continue; }
                sequence++;

                RalsaZo.Models.Sync.OperationItem operationItem = new RalsaZo.Models.Sync.OperationItem();
                operationItem.ID = item.OfflineID;
                operationItem.CouponItemID = item.CouponItemID;
                operationItem.OperationID = operation.ID;
                operationItem.Amount = (double)item.Amount;
                operationItem.Returned = (double)item.Returned;
                // Unit and sale value are the net price. For example, a value of 10.00 with a
                // discount of 1.50 gives 8.50 for both. The total, by contrast, is copied as
                // stored rather than recomputed.
                operationItem.UnitValue = operationItem.SaleValue = (double)item.Value - (double)item.Discount;
                operationItem.Cost = (double)item.Cost;
                operationItem.DiscountValue = (double)item.Discount;
                operationItem.DiscountPercent = (double)item.DiscountPercentage;
                operationItem.TotalValue = (double)item.Total;
                operationItem.Item = new RalsaZo.Models.Sync.Item();

                operationItem.Item.ID = item.ItemID.ToString();
                // `item.Item` is read here before any null test, so the later checks on it do not
                // protect this step.
                operationItem.ItemID = item.Item.ItemID;
                operationItem.ItemUnitID = item.Item.ItemUnitID.ToString();
                operationItem.GridID = item.ItemGridID;
                operationItem.Item.IsGrid = item.Item.InGrid;
                // Grid data is built only when the coupon item has a grid. Its color and size
                // objects must then be loaded.
                if (item.ItemGrid != null)
                {
                    operationItem.Grid = new Models.Sync.Grid();
                    operationItem.Grid.ItemID = item.ItemGrid.ItemID;
                    operationItem.Grid.ID = item.ItemGrid.ItemGridID.ToString();
                    operationItem.Grid.Color = item.ItemGrid.Color.Name;
                    operationItem.Grid.ColorCode = item.ItemGrid.Color.Name;
                    operationItem.Grid.Size = item.ItemGrid.Size.Name;
                }
                operationItem.Name = operationItem.Item.Name = item.Item.Name;
                operationItem.TaxNcmCodeID = operationItem.Item.TaxNcmCodeID = item.Item.NcmID;
                operationItem.CestID = operationItem.Item.CestID = item.Item.CestID;
                // Tax details are copied only when the item has a non-zero NCM ID. The `Ncm`
                // navigation must then be loaded, and a null CST becomes 0.
                if (item.Item != null && item.Item.NcmID != null && item.Item.NcmID != 0)
                {
                    operationItem.Item.TaxNcmCodeID = item.Item.Ncm.NcmID;
                    operationItem.Item.TaxNcmCode = item.Item.Ncm.Name;
                    operationItem.Item.CstId = item.Item.CstID == null ? 0 : item.Item.CstID.Value;
                    operationItem.Item.TaxNcmCodeNumber = item.Item.Ncm.NcmCode;
                    operationItem.Item.TaxNcmCodeTotalTax = item.Item.Ncm.TaxValue.ToString();
                    operationItem.Item.TaxNcmCodeException = item.Item.Ncm.Exception;

                    // CEST code and ID are set only when the CEST record is loaded; otherwise only
                    // the ID copied above remains.
                    if (item.Item.Cest != null)
                    {
                        operationItem.Item.CestCode = item.Item.Cest.CestCode;
                        operationItem.Item.CestID = item.Item.CestID;
                    }
                }
                if (item.Item != null && item.Item.ItemUnit != null)
                {
                    operationItem.Item.MeasureUnit = item.Item.ItemUnit.Code;
                    operationItem.Item.ItemUnitID = item.Item.ItemUnitID;
                    operationItem.Item.InMoveStockComposite = item.Item.InMoveStockComposite;
                }
                // The nested item's two stock flags both come from the product. The line-level
                // `MovesStock` comes from the coupon item itself and is set again below with the
                // same value.
                operationItem.Item.MovesStock = item.Item.InStock;
                operationItem.Item.InStock = item.Item.InStock;
                if (item.Item != null)
                {
                    operationItem.Item.FragmentationQuantity = item.Item.FragmentationQuantity;
                }
                operationItem.MovesStock = item.InStock;

                // The line-level unit comes from the coupon item, so it can differ from the
                // product's unit stored on the nested item.
                operationItem.ItemUnitID = item.ItemUnitID.ToString();
                operationItem.MeasureUnit = item.ItemUnit.Code;
                operationItem.MovesStock = item.InStock;

                operationItem.ID = item.OfflineID;
                // The ECF code wins when it is non-empty; otherwise the product barcode is used.
                operationItem.Barcode = string.IsNullOrEmpty(item.ECFCode) ? item?.Item.BarCode : item.ECFCode;
                operationItem.IsCourtesy = item.IsCourtesy;
                operationItem.IsTip = item.IsTip;

                // Links this line to its parent line by the parent's offline ID. Top-level lines
                // carry whatever the coupon holds for no parent.
                operationItem.ParentOperationItemID = item.ParentOfflineID;

                operation.OperationItemList.Add(operationItem);
            }
        }

        /// <summary>
        /// Rebuilds the operation's transaction list from the coupon payments, one transaction per
        /// payment. Each payment must have its `PaymentType` loaded.
        /// </summary>
        private void FillOperationTransactionsUsingCouponPayments(ref RalsaZo.Models.Sync.Operation operation, IList<RalsaZo.Models.Pos.CouponPayment> listPayments)
        {
            // Replacing the list discards any transactions already on the operation, so this
            // helper can be called on its own.
            operation.TransactionList = new List<RalsaZo.Models.Sync.Transaction>();

            foreach (CouponPayment item in listPayments)
            {
                RalsaZo.Models.Sync.Transaction transactionSync = new RalsaZo.Models.Sync.Transaction();
                transactionSync.PaymentType = new RalsaZo.Models.Sync.PaymentType();
                transactionSync.PaymentCondition = new RalsaZo.Models.Sync.PaymentCondition();
                RalsaZo.Models.Financial.PaymentType paymentType = item.PaymentType;
                RalsaZo.Models.Financial.PaymentCondition paymentCondition = item.PaymentCondition;

                // Both the value and the confirmed value are the stored payment value.
                transactionSync.Value = transactionSync.ConfirmValue = (double)item.PaymentValue;
                transactionSync.PaymentTypeID = paymentType.PaymentTypeID;
                transactionSync.PaymentType.ID = paymentType.PaymentTypeID.ToString();
                transactionSync.PaymentType.Name = paymentType.Name;
                transactionSync.PaymentConditionID = item.PaymentConditionID;
                // Only the condition's ID is filled; its name and other fields stay at their
                // defaults.
                transactionSync.PaymentCondition.ID = item.PaymentConditionID.ToString();
                // `IsDebit` is true only when `IsCredit` equals -1; any other value, such as 0 or
                // 1, gives false.
                transactionSync.IsDebit = item.IsCredit == -1;
                transactionSync.ID = item.OfflineID;
                transactionSync.TEFData = item.TEFData;
                transactionSync.IsTEF = item.IsTEF;

                operation.TransactionList.Add(transactionSync);
            }
        }

        /// <summary>
        /// Lists the invoice keys linked to a coupon and keeps only those with a non-blank return
        /// access key. The result is the set of return invoices already issued for that coupon.
        /// </summary>
        public List<OrderInvoiceKeysOnly> GetCouponExistingReturnInvoices(long couponID)
        {
            return new InvoiceDataAccess(installAttributes, logger).OrderInvoiceKeysOnlyList(origin: InvoiceOriginEnum.Coupon, originKey: couponID).Where(a => !String.IsNullOrWhiteSpace(a.ReturnAccessKey)).ToList();
        }

        /// <summary>
        /// Returns the first payment condition of a payment type as a sync model. If the type has
        /// none, it first creates and saves a single default condition.
        /// </summary>
        private RalsaZo.Models.Sync.PaymentCondition GetPaymentCondition(string paymentTypeID)
        {
            PaymentTypeBusiness paymentTypeBusiness = new PaymentTypeBusiness(installAttributes, logger);
            // The ID must be numeric text; otherwise `int.Parse` throws before anything is loaded.
            Models.Financial.PaymentType paymentType = paymentTypeBusiness.Get(int.Parse(paymentTypeID));

            if (paymentType.PaymentConditions == null || paymentType.PaymentConditions.Count < 1)
            {
                // The default condition is a sale-only, single-installment condition with zero
                // days. It is named "QR Code" when the type is named exactly "PIX", and after the
                // type otherwise.
                paymentType.PaymentConditions = new List<RalsaZo.Models.Financial.PaymentCondition>();

                paymentType.PaymentConditions.Add(new Models.Financial.PaymentCondition()
                {
                    Name = paymentType.Name == "PIX" ? "QR Code" : paymentType.Name,
                    IsActiveSale = true,
                    IsCashCondition = false,
                    IsPreDefined = true,
                    IsActivePurchase = false,
                    InstallmentsQuantity = 1,
                    IntervalFirstDay = 0,
                    ReceiveDays = 0
                });

                // The saved type replaces the local one, so the condition read next carries
                // whatever ID the save assigned.
                paymentType = paymentTypeBusiness.Save(paymentType: paymentType);
            }

            // This is either the type's existing first condition or the default just created.
            RalsaZo.Models.Financial.PaymentCondition paymentCondition = paymentType.PaymentConditions.First();

            if (paymentCondition == null) { return null; }

            return new RalsaZo.Models.Sync.PaymentCondition()
            {
                Name = paymentCondition.Name,
                ID = paymentCondition.PaymentConditionID.ToString(),
                PaymentTypeID = paymentCondition.PaymentTypeID,
                IsActive = paymentCondition.IsActiveSale
            };
        }

        private RalsaZo.Models.Sync.TaxCalculation ConvertTaxToTaxCalculation(RalsaZo.Models.Tax.TaxCalc taxCalc)
        {
            // Copies a tax calculation field by field into its sync form. `OmegaID` comes from the
            // install's client ID rather than from the tax record, and the two mode IDs get the
            // `Nf` prefix.
            return new RalsaZo.Models.Sync.TaxCalculation()
            {
                TaxCalcID = taxCalc.TaxCalcID,
                NfTaxIcmsModeID = taxCalc.TaxIcmsModeID,
                NfTaxIcmsSTModeID = taxCalc.TaxIcmsSTModeID,
                InvoiceModelID = taxCalc.InvoiceModelID,
                OmegaID = this.installAttributes.ClientId,
                StartDate = taxCalc.StartDate,
                EndDate = taxCalc.EndDate,
                Aliquote = taxCalc.Aliquote,
                AliquoteMode = taxCalc.AliquoteMode,
                FixedPrice = taxCalc.FixedPrice,
                AliquoteSubstitution = taxCalc.AliquoteSubstitution,
                Name = taxCalc.Name,
                ActivityCode = taxCalc.ActivityCode,
                TaxationCode = taxCalc.TaxationCode,
                Cnae = taxCalc.Cnae,
                TaxClassID = taxCalc.TaxClassID,
                ItemID = taxCalc.ItemID,
                ItemTypeID = taxCalc.ItemTypeID,
                StateID = taxCalc.StateID,
                StateName = taxCalc.StateName,
                TaxTributeID = taxCalc.TaxTributeID,
                TaxTributeName = taxCalc.TaxTributeName,
                TaxCstID = taxCalc.TaxCstID,
                TaxCstCode = taxCalc.TaxCstCode,
                TaxNcmCodeID = taxCalc.TaxNcmCodeID,
                TaxCfopID = taxCalc.TaxCfopID,
                LastChange = taxCalc.LastChange,
                EffectiveReductionPercentual = taxCalc.EffectiveReductionPercentual,
                EffectiveTaxAliquote = taxCalc.EffectiveTaxAliquote,
                SubstituteTax = taxCalc.SubstituteTax,
                ExemptionAliquote = taxCalc.ExemptionAliquote,
                TaxExemptionValue = taxCalc.TaxExemptionValue,
                ExemptionCode = taxCalc.ExemptionCode,
                SubstReductionPercentual = taxCalc.SubstReductionPercentual,
                DeferralAliquote = taxCalc.DeferralAliquote,
                PricePreviouslyRetained = taxCalc.PricePreviouslyRetained,
                BenefitCode = taxCalc.BenefitCode
            };
        }
    }


}
