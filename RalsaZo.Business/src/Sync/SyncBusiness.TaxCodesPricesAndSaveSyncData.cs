/*
 * Builds the fiscal, pricing, promotion, client-type and delivery-item parts of the SyncData sent
 * to a PDV, and saves the data a PDV sends back. Each fill method sets one or two SyncData lists.
 * The fiscal ones return empty lists when fiscal documents are off; on an incremental sync
 * (lastSync set) they keep only records changed after lastSync, while a separate IDs list names
 * every current record. The fill methods log a failure and rethrow it as
 * InvalidOperationException, so one failing part stops the whole build. SaveSyncData first
 * attaches transactions and items to every operation, then runs the save steps, and finally
 * notifies the accumulated-index queue and active partners.
 */
#region Using

using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;
using RalsaZo.Business;
using RalsaZo.Utils;
using RalsaZo.Business.Fiscal;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.AccumulatedIndex;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.Models.Financial;

using RalsaZo.Models.Stock;
using RalsaZo.Models.Person;
using System.Data.Sql;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Partners;

using RalsaZo.Business.Partners;
using RalsaZo.Business.Person;
using RalsaZo.Models.Partners.FidelityProgram.Partners.ScannTech;
using RalsaZo.Business.Partners.ScannTech;
using RalsaZo.Models.Partners.ScannTech.Api;
using RalsaZo.Business.Financial;
using System.Diagnostics;
using RalsaZo.Authorization;
using StackExchange.Redis;
using RalsaZo.Erp.Interfaces;

using PaymentType = RalsaZo.Models.Sync.PaymentType;
using PaymentCondition = RalsaZo.Models.Sync.PaymentCondition;
using User = RalsaZo.Models.Sync.User;

#endregion Using

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        #region Private Methods

        /// <summary>
        /// Copies to each condition in the list the Alias of the first platform payment condition
        /// with the same Name; conditions with no name match keep their alias. A null platform
        /// leaves the list untouched; any error, including a null platform condition list, is
        /// logged and rethrown wrapped.
        /// </summary>
        private void FillSyncDataPlataformPaymentConditions(ref List<PaymentCondition> paymentConditionList, DateTime? lastSync, Plataform platform)
        {
            if (platform == null)
            {
                return;
            }

            try
            {
                foreach (var paymentCondition in paymentConditionList)
                {
                    var plataformPaymentCondition = platform.PaymentConditions.Where(x => x.Name == paymentCondition.Name).FirstOrDefault();

                    if (plataformPaymentCondition != null)
                    {
                        paymentCondition.Alias = plataformPaymentCondition.Alias;
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is embedded in the wrapping message, so callers
                // that only show Message still see the cause, and the original exception stays
                // available as InnerException.
                string message = string.Format("Erro ao obter os dados de \"PlataformPaymentConditions\" para enviar para o PDV -- {0}", ex.Message);
                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// With fiscal documents off, both TaxesNCM and TaxesNCMIdsList become empty lists, so the
        /// PDV receives no NCM data. Otherwise the cached list is used; on a full sync (lastSync
        /// null) every kept code is sent and TaxesNCMIdsList is not assigned here.
        /// </summary>
        private void FillSyncDataTaxNCMCodes(ref SyncData syncData, DateTime? lastSync, bool useFiscalDocument)
        {
            try
            {
                if (useFiscalDocument == false)
                {
                    syncData.TaxesNCM = new List<TaxNCM>();
                    syncData.TaxesNCMIdsList = new List<long>();
                    return;
                }

                List<TaxNCM> taxesNCM = ListTaxNCMCodesWithCacheFilterByItems();

                // Codes with a null, empty or whitespace Name are dropped before the ID list is
                // built, so they appear neither in TaxesNCM nor in TaxesNCMIdsList.
                taxesNCM = taxesNCM.Where(a => string.IsNullOrWhiteSpace(a.Name) == false).ToList();

                if (lastSync != null)
                {
                    // Captured before the date filter, so on an incremental sync this list keeps
                    // all valid IDs while TaxesNCM shrinks to the changed ones.
                    syncData.TaxesNCMIdsList = taxesNCM.Select(a => a.ID).ToList();
                }

                if (lastSync != null)
                {
                    // The comparison is strictly greater: with lastSync at 10:00, a code changed
                    // at 10:00 is not resent and one changed at 10:01 is. Both sides go through
                    // GetTimestamp before comparing.
                    taxesNCM = taxesNCM.Where(a => a.LastChange.GetTimestamp() > lastSync.Value.GetTimestamp()).ToList();
                }

                syncData.TaxesNCM = taxesNCM;
            }
            catch (Exception ex)
            {
                string message = string.Format("Erro ao obter os dados de \"TaxesNCM\" para enviar para o PDV -- {0}", ex.Message);
                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Same shape as the NCM method, but without the blank-name filter, so every cached CEST
        /// code is kept.
        /// </summary>
        private void FillSyncDataCESTCodes(ref SyncData syncData, DateTime? lastSync, bool useFiscalDocument)
        {
            try
            {
                if (useFiscalDocument == false)
                {
                    syncData.CESTCodes = new List<CEST>();
                    syncData.CESTCodesIdsList = new List<long>();
                    return;
                }

                List<CEST> cestCodes = ListCESTCodesWithCacheFilterByItems();

                // As with the NCM codes, the ID list is taken before the date filter, so it names
                // every valid code and not only the changed ones.
                if (lastSync != null)
                {
                    syncData.CESTCodesIdsList = cestCodes.Select(a => a.ID).ToList();
                }

                if (lastSync != null)
                {
                    cestCodes = cestCodes.Where(a => a.LastChange.GetTimestamp() > lastSync.Value.GetTimestamp()).ToList();
                }

                syncData.CESTCodes = cestCodes;
            }
            catch (Exception ex)
            {
                string message = string.Format("Erro ao obter os dados de \"CESTCodes\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        private void FillSyncDataTaxIBPT(SyncData syncData, string state, DateTime? lastSync, bool useFiscalDocument)
        {
            try
            {
                if (useFiscalDocument == false)
                {
                    syncData.TaxesIBPT = new List<TaxIBPT>();
                    syncData.TaxesIBPTIdsList = new List<long>();
                    return;
                }

                // Records come from the cache filtered by the given state. The ID list below holds
                // each record's NCM value rather than an ID field.
                List<TaxIBPT> taxesIBPT = ListTaxIBPTWithCacheFilterByItems(state);

                if (lastSync != null)
                {
                    syncData.TaxesIBPTIdsList = taxesIBPT.Select(a => a.NCM).ToList();
                }

                if (lastSync != null)
                {
                    // Compares LastChange with lastSync directly as DateTime values, not through
                    // GetTimestamp as the NCM and CEST filters do; it is still strictly greater.
                    taxesIBPT = taxesIBPT.Where(a => a.LastChange > lastSync.Value).ToList();
                }

                syncData.TaxesIBPT = taxesIBPT;
            }
            catch (Exception ex)
            {
                string message = string.Format("Erro ao obter os dados de \"TaxesIBPT\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        private void FillSyncDataPromotions(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                SyncDataAccess syncDataAccess = new SyncDataAccess(installAttributes, logger);
                // The list from SyncDataAccess is assigned as returned, with no date filter, and
                // replaces whatever Promotions held.
                syncData.Promotions = syncDataAccess.PromotionsSyncList();
            }
            catch (Exception ex)
            {
                string message = string.Format("Erro ao obter os dados de \"Promotions\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Like the promotions loader, each of these three methods builds a new SyncDataAccess and
        /// assigns its result unfiltered. A failure aborts the sync with the part's name in the
        /// message.
        /// </summary>
        private void FillSyncDataPriceList(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                SyncDataAccess syncDataAccess = new SyncDataAccess(installAttributes, logger);

                syncData.PriceLists = syncDataAccess.PriceListGet();
            }
            catch (Exception ex)
            {
                string message = string.Format("Erro ao obter os dados de \"PriceList\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        private void FillSyncDataPriceListItem(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                SyncDataAccess syncDataAccess = new SyncDataAccess(installAttributes, logger);

                syncData.PriceItemLists = syncDataAccess.PriceListItemGet();
            }
            catch (Exception ex)
            {
                string message = string.Format("Erro ao obter os dados de \"PriceListItem\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        private void FillSyncDataClientTypeList(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                SyncDataAccess syncDataAccess = new SyncDataAccess(installAttributes, logger);

                syncData.ClientTypes = syncDataAccess.ClientTypeListGet();
            }
            catch (Exception ex)
            {
                string message = string.Format("Erro ao obter os dados de \"ClientTypeList\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Plain lookup of the platform record, without the payment-type reconciliation that
        /// CheckPlataform performs.
        /// </summary>
        private Plataform GetPlatform(int platformId)
        {
            SyncDataAccess syncDataAccess = new SyncDataAccess(installAttributes, logger);

            return syncDataAccess.GetPlataform(platformId);
        }

        /// <summary>
        /// Loads the platform and makes sure each of its payment types, with their payment
        /// conditions, exists in the ERP, creating what is missing. Returns the platform, or null
        /// when not found. Nothing is saved when the platform or its PaymentTypes is null.
        /// </summary>
        private Plataform CheckPlataform(int plataformId)
        {
            SyncDataAccess syncDataAccess = new SyncDataAccess(installAttributes, logger);

            Plataform plataform = syncDataAccess.GetPlataform(plataformId);

            PaymentTypeBusiness paymentTypeBusiness = new PaymentTypeBusiness(installAttributes, logger);

            if (plataform != null && plataform.PaymentTypes != null)
            {
                List<RalsaZo.Models.Financial.PaymentType> originalPaymentTypes = paymentTypeBusiness.ListAll();

                foreach (PlataformPaymentType plataformPaymentType in plataform.PaymentTypes)
                {
                    RalsaZo.Models.Financial.PaymentType paymentType = null;

                    // Matching order matters: a match by EcfAlias is tried first, but when
                    // PaymentTypeID has a value the ID lookup replaces it, even if that lookup
                    // finds nothing. Example: the alias matches type 3 but ID 7 has no ERP record,
                    // so a new type is created.
                    if (string.IsNullOrEmpty(plataformPaymentType.EcfAlias) == false)
                    {
                        paymentType = originalPaymentTypes.Where(a => a.EcfAlias == plataformPaymentType.EcfAlias).FirstOrDefault();
                    }

                    if (plataformPaymentType.PaymentTypeID.HasValue == true)
                    {
                        paymentType = originalPaymentTypes.Where(a => a.PaymentTypeID == (int)plataformPaymentType.PaymentTypeID).FirstOrDefault();
                    }

                    if (paymentType == null)
                    {
                        // New types are active, shown on the PDV, predefined and ordered 999. They
                        // start with an empty condition list so the loop below can add to it.
                        paymentType = new RalsaZo.Models.Financial.PaymentType();
                        paymentType.Active = true;
                        paymentType.IsPdv = true;
                        paymentType.Order = 999;
                        paymentType.IsPreDefined = true;
                        paymentType.Name = plataformPaymentType.Name;
                        paymentType.EcfAlias = plataformPaymentType.EcfAlias;
                        paymentType.PaymentConditions = new List<RalsaZo.Models.Financial.PaymentCondition>();
                    }

                    // Only platform conditions whose PaymentTypeID equals this platform type's ID
                    // are considered.
                    foreach (PlataformPaymentCondition plataformPaymentCondition in plataform.PaymentConditions.Where(a => a.PaymentTypeID == plataformPaymentType.PaymentTypeID))
                    {
                        RalsaZo.Models.Financial.PaymentCondition newPaymentCondition = null;

                        // As with types, an interval match (IntervalDays and IntervalFirstDay both
                        // equal) is replaced by the PaymentConditionID lookup when that ID is set.
                        // Matched conditions are left unchanged; only unmatched ones are created.
                        newPaymentCondition = paymentType.PaymentConditions.Where(a => a.IntervalDays == plataformPaymentCondition.IntervalDays && a.IntervalFirstDay == plataformPaymentCondition.IntervalFirstDay).FirstOrDefault();

                        if (plataformPaymentCondition.PaymentConditionID.HasValue == true)
                        {
                            newPaymentCondition = paymentType.PaymentConditions.Where(a => a.PaymentConditionID == plataformPaymentCondition.PaymentConditionID).FirstOrDefault();
                        }

                        if (newPaymentCondition == null)
                        {
                            newPaymentCondition = new RalsaZo.Models.Financial.PaymentCondition();

                            newPaymentCondition.Name = plataformPaymentCondition.Name;
                            // The condition takes the PaymentTypeID of the type it is added to;
                            // for a type created above, this is whatever the new object holds
                            // before Save.
                            newPaymentCondition.PaymentTypeID = paymentType.PaymentTypeID;

                            newPaymentCondition.InstallmentsQuantity = plataformPaymentCondition.InstallmentsQuantity;
                            newPaymentCondition.IntervalDays = plataformPaymentCondition.IntervalDays;
                            newPaymentCondition.IntervalFirstDay = plataformPaymentCondition.IntervalFirstDay;
                            newPaymentCondition.ReceiveDays = plataformPaymentCondition.ReceiveDays;
                            newPaymentCondition.IsPreDefined = true;

                            newPaymentCondition.IsActiveSale = true;

                            paymentType.PaymentConditions.Add(newPaymentCondition);
                        }
                    }

                    // Each type is saved even when no condition was added, so an existing type is
                    // written back as it was loaded.
                    paymentTypeBusiness.Save(paymentType);
                }

                // Both cache methods are called with true once, after all saves, and only when the
                // platform had payment types.
                ListPaymentTypesWithCache(true);
                ListPaymentConditionsWithCache(true);
            }

            return plataform;
        }

        /// <summary>
        /// For the TisolutionPDV platform only, sets the ECF alias of the credit and debit card
        /// types to fixed strings; other types and platforms are left as they are. Each ID must
        /// parse as an int, or int.Parse throws.
        /// </summary>
        private void ApplyPlataformPaymentTypeModifications(PlataformEnum plataform, ref List<PaymentType> paymentTypes)
        {
            if (plataform == PlataformEnum.TisolutionPDV)
            {
                foreach (PaymentType paymentType in paymentTypes)
                {
                    switch ((PaymentTypesEnum)int.Parse(paymentType.ID))
                    {
                        case PaymentTypesEnum.CartaoCredito:
                            paymentType.ECFAlias = "CREDITO";
                            break;

                        case PaymentTypesEnum.CartaoDebito:
                            paymentType.ECFAlias = "DEBITO";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the cache loaded with true and, on an incremental sync, keeps only items changed
        /// strictly after lastSync. No ID list is produced for delivery items.
        /// </summary>
        private void FillSyncDataDeliveryAppsItems(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                List<DeliveryAppsMinimalItem> deliveryItems = ListDeliveryAppsItemsWithCache(true);

                if (lastSync != null)
                {
                    deliveryItems = deliveryItems.Where(a => a.LastChange.GetTimestamp() > lastSync.Value.GetTimestamp()).ToList();
                }

                syncData.DeliveryAppsMinimalItemList = deliveryItems;
            }
            catch (Exception ex)
            {
                // Unlike the other loaders, the message embeds ex.ToString(), so it carries the
                // stack trace as well as the message text.
                string message = string.Format("Erro ao obter os dados de \"Delivery Items\" para enviar para o PDV -- {0}", ex.ToString());

                logger.WriteError(ex, message, default(string), MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException(message, ex);
            }
        }
        #endregion Private Methods

        #region Save Methods

        /// <summary>
        /// Persists what a PDV sent. The PDV must exist; otherwise InvalidOperationException is
        /// thrown before anything is saved. Calls below that write installAttributes without this.
        /// use the parameter, while this.installAttributes is the class field.
        /// </summary>
        internal ResultSyncStepSave SaveSyncData(InstallAttributes installAttributes, SyncData syncData)
        {
            ResultSyncStepSave resultSyncStepSave = new ResultSyncStepSave();

            Models.Pos.Pos pDV = new PosDataAccess(this.installAttributes, logger).Get(syncData.id_pdv);

            if (pDV == null)
            {
                throw new InvalidOperationException(string.Format("PDV ID={0} não encontrado", syncData.id_pdv));
            }

            // Payment types, conditions and users are loaded once from cache and shared by every
            // operation in the loop and by SaveSyncMovements.
            List<PaymentType> paymentTypeList = ListPaymentTypesWithCache();
            List<PaymentCondition> paymentConditionList = ListPaymentConditionsWithCache();
            List<User> userList = ListUsersWithCache();

            // Every operation gets its transactions and items attached before any save step
            // receives syncData.Operations.
            for (int i = 0; i < syncData.Operations.Count; i++)
            {
                Operation operation = syncData.Operations[i];

                FillOperationUsingSyncData(operation, syncData, paymentTypeList, paymentConditionList, userList);
            }

            // The steps run in this order: clients, deliverymen, buttons, sellers, movements,
            // companies. Sellers are saved before movements, which receive the same seller list
            // with any IDs assigned during the seller save.
            SaveSyncClients(syncData.Clients, syncData.ClientAddresses, syncData.Operations);
            SaveSyncDeliverymanList(syncData.DeliverymanList, syncData.Operations);
            SaveSyncButtons(syncData.Buttons, syncData.ButtonGroups, syncData.ButtonItems, syncData.Items);
            SaveSyncSellers(syncData.Sellers);
            SaveSyncMovements(syncData.Operations, syncData.Sellers, pDV, userList);
            SaveSyncCompanies(syncData.Companies, syncData.Operations);

            // The post-save notifications run only when at least one operation arrived.
            if (syncData.Operations != null && syncData.Operations.Count > 0)
            {
                #region [Atualiza a tabela de Indices Acumulados]
                DateTime tempoAgora = DateTime.Now;
                // The queue window runs from the earliest operation date to now. Example:
                // operations dated 08:15 and 09:40, with now at 10:00, give the range 08:15 to
                // 10:00.
                DateTime tempoMin = syncData.Operations.Min(a => a.Date);
                new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.Partner, tempoAgora, tempoMin, $"Sync de pdv id_pdv={syncData.id_pdv}");
                new AccumulatedIndexBusiness(installAttributes, logger).SendToQueue(QueueOperationsEnum.OperationSync, tempoAgora, tempoMin, $"Sync de pdv id_pdv={syncData.id_pdv}");
                #endregion [Atualiza a tabela de Indices Acumulados]

                #region [FourReal]

                // Partner configs are checked independently. FourReal receives the operations when
                // any active FourReal config exists. Scanntech gets daily totals when its first
                // active config has a positive ActivationCode.
                List<CompanyPartnerConfig> list = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigList();
                if (list != null && list.Count > 0)
                {
                    if (list.FirstOrDefault(x => x.Active && x.PartnerID == PartnersEnum.FourReal) != null)
                    {
                        new FourRealBusiness(installAttributes, logger).SendOperationSyncToPartner(syncData.Operations);
                    }

                    CompanyPartnerConfig config = list.FirstOrDefault(x => x.Active && x.PartnerID == PartnersEnum.Scanntech);
                    if (config != null)
                    {
                        ScanntechAccount scanntechAccount = JsonHelper.Deserialize<ScanntechAccount>(config.ConfigJson);

                        if (scanntechAccount.ActivationCode > 0)
                        {
                            // Only operations with a COO count, and cancelled ones (CancelDate
                            // set) go to the cancellation totals. Example: COO operations worth
                            // 10, 20 and 5, with the 5 cancelled, give montoVenta 30, cantidad 2,
                            // montoCancelacion 5 and cancelacion 1. Sum skips null TotalValue
                            // entries, and GetValueOrDefault turns the nullable total into a
                            // double.
                            double montoVenta = syncData.Operations.Where(x => !x.CancelDate.HasValue && x.COO.HasValue == true).ToList().Sum(x => x.TotalValue).GetValueOrDefault();
                            double montoCancelacion = syncData.Operations.Where(x => x.CancelDate.HasValue && x.COO.HasValue == true).ToList().Sum(x => x.TotalValue).GetValueOrDefault();
                            int cantidad = syncData.Operations.Where(x => !x.CancelDate.HasValue && x.COO.HasValue == true).ToList().Count();
                            int cancelacion = syncData.Operations.Where(x => x.CancelDate.HasValue && x.COO.HasValue == true).ToList().Count();

                            // The sales date is today's date from installAttributes.GetNow,
                            // formatted yyyy-MM-dd, not the operations' own dates.
                            CierresDiarios cierresDiarios = new CierresDiarios()
                            {
                                montoVentaLiquida = montoVenta,
                                montoCancelaciones = montoCancelacion,
                                cantidadMovimientos = cantidad,
                                fechaVentas = this.installAttributes.GetNow().ToString("yyyy-MM-dd"),
                                cantidadCancelaciones = cancelacion
                            };

                            SendDailyResultsRequestApi sendDailyResultsRequestApi = new SendDailyResultsRequestApi()
                            {
                                cierresDiarios = cierresDiarios
                            };

                            new ScannTechBusiness(this.installAttributes, logger).SendDailyResultsRequest(scanntechAccount.ActivationCode, sendDailyResultsRequestApi);
                        }
                    }
                }
                #endregion [FourReal]
            }
            return resultSyncStepSave;
        }

        /// <summary>
        /// Saves each seller in turn; a null or empty list does nothing, and the first failure
        /// stops the loop by throwing.
        /// </summary>
        internal void SaveSyncSellers(IList<Seller> syncSellers)
        {
            if (syncSellers == null || syncSellers.Count < 1)
            {
                return;
            }

            foreach (Seller syncSeller in syncSellers)
            {
                SaveSyncSeller(syncSeller);
            }
        }

        private Seller SaveSyncSeller(Seller syncSeller)
        {
            // A positive ID means the seller already exists in the ERP, so it is returned as is;
            // only zero or negative IDs create an employee. The ID must be numeric, or int.Parse
            // throws.
            if (int.Parse(syncSeller.ID) > 0)
            {
                return syncSeller;
            }

            Stopwatch timer;
            var employeeBusiness = new EmployeeBusiness(installAttributes, logger);

            // The new employee keeps the PDV's ID, takes the seller's Name, is an individual, and
            // gets an active seller user.
            var employee = new Employee
            {
                EmployeeID = int.Parse(syncSeller.ID),
                OfficialName = syncSeller.Name,
                PersonEntityType = PersonEntityTypesEnum.Individual,
                User = new RalsaZo.Models.Person.User
                {
                    IsActive = true,
                    IsSeller = true
                }
            };

            try
            {
                timer = Stopwatch.StartNew();

                var pdvSeller = employeeBusiness.Save(employee);

                // The ERP's EmployeeID is written back into the sync seller object, so the seller
                // list later passed to SaveSyncMovements carries the saved ID.
                syncSeller.ID = pdvSeller.EmployeeID.ToString();

                timer.Stop();

                // Logs both the employee sent and the one returned, together with the elapsed
                // milliseconds of the save.
                logger.WriteMessage(
                    "SyncBusiness.SaveSyncSaller -- Atualiza vendedor",
                    $"Seller: {JsonHelper.Serialize(employee, false, false, false)} -- pdvSeller: {JsonHelper.Serialize(pdvSeller, false, false, false)}",
                    MethodInfo.GetCurrentMethod(),
                    timer.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                logger.WriteError(
                    ex,
                    $"Erro ao atualizar vendedor do ERP com informações alteradas no PDV -- {ex.Message}",
                    JsonHelper.Serialize(syncSeller),
                    MethodInfo.GetCurrentMethod());

                throw new InvalidOperationException($"Erro ao salvar vendedor do ERP com informações alteradas/inseridas no PDV -- {ex.Message}", ex);
            }

            return syncSeller;
        }

        /// <summary>
        /// Attaches the transactions and items whose OperationID equals the operation's ID,
        /// appending to any lists it already has, then completes it from the database using the
        /// passed lists. Items are added in OrderDate order. syncData.Transactions and
        /// syncData.OperationItems must not be null, or Where throws.
        /// </summary>
        private void FillOperationUsingSyncData(Operation operation, SyncData syncData, List<PaymentType> paymentTypeList = null, List<PaymentCondition> paymentConditionList = null, List<User> userList = null)
        {
            string operationID = operation.ID;

            if (operation.TransactionList == null)
            {
                operation.TransactionList = new List<Transaction>();
            }

            operation.TransactionList.AddRange(syncData.Transactions.Where(a => a.OperationID == operationID).ToList());

            if (operation.OperationItemList == null)
            {
                operation.OperationItemList = new List<OperationItem>();
            }

            operation.OperationItemList.AddRange(syncData.OperationItems.Where(a => a.OperationID == operationID).OrderBy(a => a.OrderDate).ToList());

            FillOperationUsingDatabase(operation, paymentTypeList, paymentConditionList, userList);
        }

        #endregion Save Methods
    }
}
