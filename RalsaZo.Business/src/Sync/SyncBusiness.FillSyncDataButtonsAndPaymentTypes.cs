/*
 * Builds the button, grid, fragmentation, bar tab, bar tab printer, operation type, payment type
 * and payment condition sections of a shared SyncData for sending to the point of sale. Each
 * section is read through a new SyncDataAccess, a cache lookup or a fixed list, then written onto
 * that SyncData. When lastSync is set the sync is incremental: most sections first record the ids
 * of every current row in an IdsList and only then keep rows changed after lastSync, so the id
 * list and the row list differ. Buttons, grids and fragmentations read syncData.Items or
 * ItemsIdsList, and payment conditions read the payment types, so those must be filled beforehand.
 * Methods with a try block log a failure and rethrow it wrapped in InvalidOperationException.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        /// <summary>
        /// Fills Buttons and ButtonItems and drops any entry whose item is not current. An item
        /// counts as current when it is in ItemsIdsList if that list has entries, otherwise when it
        /// is in syncData.Items, so the item section must be filled before this runs.
        /// </summary>
        private void FillSyncDataButtonsAndButtonItems(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // New lists on every call, so a second call replaces the earlier result instead of
                // appending to it.
                syncData.Buttons = new List<Button>();
                syncData.ButtonItems = new List<ButtonItem>();

                var syncDataAccess = new SyncDataAccess(installAttributes, logger);

                // Sorting by OrderNumber here fixes the order in which buttons are added to
                // syncData.Buttons.
                var buttonsSync = syncDataAccess.ButtonSyncList()
                    .OrderBy(a => a.OrderNumber).ToList();

                // All button items are loaded once and matched to each button in memory; the match
                // parses button.ID on every comparison, so a non-numeric ID throws and ends in the
                // catch.
                var buttonItemsSync = syncDataAccess.ButtonItemSyncList();

                foreach (var button in buttonsSync)
                {
                    // A button with a null or empty Name is skipped along with all of its item
                    // rows.
                    if (string.IsNullOrEmpty(button.Name))
                        continue;

                    var buttonItems = buttonItemsSync.Where(a => a.ButtonID == long.Parse(button.ID)).ToList();

                    // A button with no item rows of its own is kept only when its ItemID is
                    // nonzero and that item is current, and one ButtonItem is then built for it
                    // from the button's own fields.
                    if (buttonItems.Count == 0)
                    {
                        if (button.ItemID == default(long))
                            continue;

                        if (syncData.ItemsIdsList != null && syncData.ItemsIdsList.Count > 0)
                        {
                            if (!syncData.ItemsIdsList.Contains(button.ItemID))
                                continue;
                        }
                        else
                        {
                            if (!syncData.Items.Exists(a => int.Parse(a.ID) == button.ItemID))
                                continue;
                        }

                        syncData.Buttons.Add(button);

                        // Builds the ID as the button ID times 1000, so button "12" gets item
                        // "12000", with an Amount of one and the button's LastChange.
                        syncData.ButtonItems.Add(new ButtonItem
                        {
                            ID = (long.Parse(button.ID) * 1000).ToString(),
                            ButtonID = long.Parse(button.ID),
                            ItemID = button.ItemID.ToString(),
                            Amount = decimal.One,
                            LastChange = button.LastChange
                        });
                    }
                    else
                    {
                        // A button that has item rows is added before its items are checked, so it
                        // stays in Buttons even if every one of its items is filtered out below.
                        syncData.Buttons.Add(button);

                        foreach (var buttonItem in buttonItems)
                        {
                            // Rows whose ItemID is the string "0" are skipped before any lookup,
                            // which also keeps long.Parse from running on them.
                            if (buttonItem.ItemID == "0")
                                continue;

                            if (syncData.ItemsIdsList != null && syncData.ItemsIdsList.Count > 0)
                            {
                                if (!syncData.ItemsIdsList.Contains(long.Parse(buttonItem.ItemID)))
                                    continue;
                            }
                            else
                            {
                                // This branch compares item IDs as strings, so "07" and "7" would
                                // not match.
                                if (!syncData.Items.Exists(a => a.ID.ToString() == buttonItem.ItemID))
                                    continue;
                            }

                            syncData.ButtonItems.Add(buttonItem);
                        }
                    }
                }

                // On an incremental sync the id lists name every button and button item kept
                // above; neither list nor the rows are filtered by lastSync in this method.
                if (lastSync != null)
                {
                    syncData.ButtonsIdsList = syncData.Buttons.Select(a => long.Parse(a.ID)).ToList();
                    syncData.ButtonItemsIdsList = syncData.ButtonItems.Select(a => long.Parse(a.ID)).ToList();
                }

            }
            catch (Exception ex)
            {
                // The message names the section and carries the original message, and the original
                // exception becomes InnerException of the rethrown one, so the caller's sync stops
                // here.
                string errorMessage = string.Format("Erro ao obter os dados de \"Buttons\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Fills Grids with grids whose item is current, restricted on an incremental sync to grids
        /// changed after lastSync.
        /// </summary>
        private void FillSyncDataGrids(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var gridsSync = (new SyncDataAccess(installAttributes, logger)).GridSyncList();

                if (lastSync != null)
                {
                    // Ids are taken from every grid before both the timestamp filter and the item
                    // filter below, so the list can name grids that are not sent.
                    syncData.GridsIdsList = gridsSync.Select(a => long.Parse(a.ID)).ToList();
                }

                if (lastSync != null)
                    gridsSync = gridsSync.Where(a => (a.LastChange).GetTimestamp() > lastSync.GetTimestamp()).ToList();

                syncData.Grids = new List<Grid>();

                foreach (var grid in gridsSync)
                {
                    // Grids whose item is not current are dropped; on an incremental sync the item
                    // id list is used, as Items may then hold only changed items.
                    if (syncData.ItemsIdsList != null && syncData.ItemsIdsList.Count > 0
                        ? syncData.ItemsIdsList.Contains(grid.ItemID)
                        : syncData.Items.Exists(a => long.Parse(a.ID) == grid.ItemID))
                    {
                        syncData.Grids.Add(grid);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"Grids\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Fills Fragmentations with every fragmentation whose item is current; there is no
        /// change-time filter and no id list for this section.
        /// </summary>
        private void FillSyncDataFragmentations(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var fragmentationsSync = (new SyncDataAccess(installAttributes, logger)).FragmentationSyncList();

                syncData.Fragmentations = new List<Fragmentation>();

                foreach (var fragmentation in fragmentationsSync)
                {
                    // With an item id list, ItemID is converted with Convert.ToInt64; without one,
                    // it is compared directly with each item's ItemID rather than its ID.
                    if (syncData.ItemsIdsList != null && syncData.ItemsIdsList.Count > 0
                        ? syncData.ItemsIdsList.Contains(Convert.ToInt64(fragmentation.ItemID))
                        : syncData.Items.Exists(x => x.ItemID == fragmentation.ItemID))
                    {
                        syncData.Fragmentations.Add(fragmentation);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"Fragmentations\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        private void FillSyncDataBarTabs(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var barTabsSync = (new SyncDataAccess(installAttributes, logger)).BarTabSyncList();
                // Inactive bar tabs are removed first, so they appear neither in the id list nor
                // in the rows.
                barTabsSync = barTabsSync.Where(a => a.IsActive).ToList();

                if (lastSync != null)
                {
                    syncData.BarTabsIdsList = barTabsSync.Select(a => long.Parse(a.ID)).ToList();
                    // The id -1 is added so the list also names the placeholder bar tab appended
                    // below.
                    syncData.BarTabsIdsList.Add(-1);
                }

                if (lastSync != null)
                    barTabsSync = barTabsSync.Where(a => (a.LastChange).GetTimestamp() > lastSync.GetTimestamp()).ToList();

                // BarTabs is the filtered list itself, so the Add below appends to it.
                syncData.BarTabs = barTabsSync;

                // A placeholder bar tab with ID "-1", Number 0 and IsBartab false is appended on
                // every sync, full or incremental; its LastChange is the current time, so it never
                // depends on the timestamp filter.
                syncData.BarTabs.Add(new BarTab()
                {
                    ID = (-1).ToString(),
                    Number = 0,
                    ConsumptionID = null,
                    LastChange = DateTime.Now,
                    IsBartab = false
                });
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"BarTabs\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Fills BarTabPrinters; the id list uses each printer's ID as it is, without parsing, and
        /// holds every printer before the timestamp filter.
        /// </summary>
        private void FillSyncDataBarTabPrinters(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var barTabPrinters = (new SyncDataAccess(installAttributes, logger)).BarTabPrinterSyncList();

                if (lastSync != null)
                {
                    syncData.BarTabPrintersIdsList = barTabPrinters.Select(a => a.ID).ToList();
                }

                if (lastSync != null)
                    barTabPrinters = barTabPrinters.Where(a => (a.LastChange).GetTimestamp() > lastSync.GetTimestamp()).ToList();

                syncData.BarTabPrinters = barTabPrinters;
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"BarTabPrinters\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Fills OperationTypes from eight types built in code rather than read through
        /// SyncDataAccess; each has a flag set for admin use, credit, debit, client, item and value
        /// confirmation.
        /// </summary>
        private void FillSyncDataOperationTypes(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var operationTypesSync = new List<OperationType>();

                operationTypesSync.Add(new OperationType
                {
                    ID = "1",
                    Name = "Abertura",
                    IsAdmin = true,
                    AllowCredit = true,
                    AllowDebit = false,
                    AllowClient = false,
                    AllowItem = false,
                    UseConfirmValue = false,
                    LastChange = new DateTime(2015, 05, 01)
                });

                operationTypesSync.Add(new OperationType
                {
                    ID = "2",
                    Name = "Sangria",
                    IsAdmin = true,
                    AllowCredit = false,
                    AllowDebit = true,
                    AllowClient = false,
                    AllowItem = false,
                    UseConfirmValue = false,
                    LastChange = new DateTime(2015, 05, 01)
                });

                operationTypesSync.Add(new OperationType
                {
                    ID = "3",
                    Name = "Reforço",
                    IsAdmin = true,
                    AllowCredit = true,
                    AllowDebit = false,
                    AllowClient = false,
                    AllowItem = false,
                    UseConfirmValue = false,
                    LastChange = new DateTime(2015, 05, 01)
                });

                operationTypesSync.Add(new OperationType
                {
                    ID = "4",
                    Name = "Fechamento",
                    IsAdmin = true,
                    AllowCredit = true,
                    AllowDebit = true,
                    AllowClient = false,
                    AllowItem = false,
                    UseConfirmValue = true,
                    LastChange = new DateTime(2015, 05, 01)
                });

                operationTypesSync.Add(new OperationType
                {
                    ID = "5",
                    Name = "Venda",
                    IsAdmin = false,
                    AllowCredit = true,
                    AllowDebit = true,
                    AllowClient = true,
                    AllowItem = true,
                    UseConfirmValue = false,
                    LastChange = new DateTime(2015, 05, 01)
                });

                operationTypesSync.Add(new OperationType
                {
                    ID = "6",
                    Name = "Comum",
                    IsAdmin = false,
                    AllowCredit = false,
                    AllowDebit = false,
                    AllowClient = false,
                    AllowItem = false,
                    UseConfirmValue = false,
                    LastChange = new DateTime(2015, 05, 01)
                });

                operationTypesSync.Add(new OperationType
                {
                    ID = "7",
                    Name = "Devolução",
                    IsAdmin = false,
                    AllowCredit = false,
                    AllowDebit = true,
                    AllowClient = true,
                    AllowItem = true,
                    UseConfirmValue = false,
                    LastChange = new DateTime(2015, 05, 01)
                });

                operationTypesSync.Add(new OperationType
                {
                    ID = "8",
                    Name = "Troca de Operador",
                    IsAdmin = true,
                    AllowCredit = true,
                    AllowDebit = true,
                    AllowClient = false,
                    AllowItem = false,
                    UseConfirmValue = true,
                    LastChange = new DateTime(2015, 05, 01)
                });

                if (lastSync != null)
                {
                    // The id list always names all eight types, whether or not any of them pass
                    // the filter below.
                    syncData.OperationTypesIdsList = operationTypesSync.Select(a => long.Parse(a.ID)).ToList();
                }

                if (lastSync != null)
                    operationTypesSync = operationTypesSync.Where(a => a.LastChange > lastSync).ToList();

                syncData.OperationTypes = operationTypesSync;
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"OperationTypes\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Fills PaymentTypes from the cached list: active and named types, adjusted by the
        /// platform when one is given, filtered by change time on an incremental sync, plus the
        /// chat payment type when the list lacked it.
        /// </summary>
        private void FillSyncDataPaymentTypes(ref SyncData syncData, DateTime? lastSync, Plataform plataform)
        {
            try
            {
                var paymentTypeList = ListPaymentTypesWithCache(false);

                // Checked on the unfiltered list, so an existing entry with that alias that is
                // inactive or unnamed still counts and stops the chat type from being added below.
                bool checkPaymentTypeWhatsapp = paymentTypeList.Any(x => x.ECFAlias == "FENNOVIO-WHATSAPP");

                paymentTypeList = paymentTypeList.Where(a => a.IsActive).ToList();
                paymentTypeList = paymentTypeList.Where(a => !string.IsNullOrWhiteSpace(a.Name)).ToList();

                if (plataform != null)
                {
                    // Platform changes are applied before the id list is taken, so the ids reflect
                    // the adjusted list.
                    FillSyncDataPlataformPaymentTypes(ref paymentTypeList, lastSync, plataform);
                }

                if (lastSync != null)
                {
                    syncData.PaymentTypesIdsList = paymentTypeList.Select(a => long.Parse(a.ID)).ToList();
                }

                if (lastSync != null)
                    paymentTypeList = paymentTypeList.Where(a => (a.LastChange).GetTimestamp() > lastSync.Value.GetTimestamp()).ToList();

                //Sync payment type whatsapp only if it does not exists
                if (!checkPaymentTypeWhatsapp)
                {
                    // Runs after the id list and the timestamp filter, so the added type is sent
                    // on every sync where the check above failed and its id is not in
                    // PaymentTypesIdsList.
                    FillSyncDataPaymentTypesWhatsapp(ref paymentTypeList);
                }

                syncData.PaymentTypes = paymentTypeList;
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"PaymentTypes\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Gets the chat payment type from WhatsappBusiness.SavePaymentType and appends it as an
        /// active PaymentType with its ID, name, online flag and alias; a null result adds nothing,
        /// and LastChange is left unset.
        /// </summary>
        private void FillSyncDataPaymentTypesWhatsapp(ref List<PaymentType> paymentTypeList)
        {
            var whatsappBusiness = new Partners.WhatsappBusiness(installAttributes, logger);

            Models.Financial.PaymentType whatsappPaymentType = whatsappBusiness.SavePaymentType();

            if (whatsappPaymentType != null)
            {
                paymentTypeList.Add(new PaymentType
                {
                    ID = whatsappPaymentType.PaymentTypeID.ToString(),
                    Name = whatsappPaymentType.Name,
                    IsOnline = whatsappPaymentType.IsOnline,
                    ECFAlias = whatsappPaymentType.EcfAlias,
                    IsActive = true
                });
            }
        }

        private void FillSyncDataPaymentConditionsWhatsapp(ref List<PaymentCondition> paymentConditionList)
        {

            var whatsappBusiness = new Partners.WhatsappBusiness(installAttributes, logger);

            // The type is fetched again here rather than reused from the payment type step.
            Models.Financial.PaymentType whatsappPaymentType = whatsappBusiness.SavePaymentType();

            if (whatsappPaymentType != null && whatsappPaymentType.PaymentConditions != null)
            {
                // If any condition already uses the chat type's id, nothing is added, so its
                // conditions are never listed twice.
                var alreadyExists = paymentConditionList.Where(x => x.PaymentTypeID == whatsappPaymentType.PaymentTypeID).ToList().Count > 0;
                if (alreadyExists)
                    return;

                // Each condition takes IsActive from the type's Active flag and the Where then
                // keeps only active ones, so an inactive type adds no conditions at all.
                paymentConditionList.AddRange(whatsappPaymentType.PaymentConditions
                    .Select(paymentCondition => new PaymentCondition
                    {
                        Name = paymentCondition.Name,
                        ID = paymentCondition.PaymentConditionID.ToString(),
                        PaymentTypeID = whatsappPaymentType.PaymentTypeID,
                        IsActive = whatsappPaymentType.Active,
                    }).Where(paymentCondition => paymentCondition.IsActive)
                    .ToList());
            }
        }

        /// <summary>
        /// Fills PaymentConditions from the cached list, limited to conditions whose payment type
        /// is current or being sent, then platform conditions, the change-time filter and the chat
        /// conditions, in that order.
        /// </summary>
        private void FillSyncDataPaymentConditions(ref SyncData syncData, DateTime? lastSync, Plataform plataform = null)
        {
            try
            {
                var paymentConditionList = ListPaymentConditionsWithCache(false);
                // Keeps only conditions whose payment type is current or being sent, so
                // FillSyncDataPaymentTypes must run first.
                var paymentTypesIds = syncData.PaymentTypesIdsList;
                var paymentTypesSent = syncData.PaymentTypes;
                // The second test covers types that are sent but are not in the id list, such as
                // the chat type appended after that list was built.
                if (lastSync != null && paymentTypesIds != null)
                    paymentConditionList = paymentConditionList.Where(c => paymentTypesIds.Contains(Convert.ToInt64(c.PaymentTypeID)) || paymentTypesSent.Any(p => p.ID == c.PaymentTypeID.ToString())).ToList();
                else
                    paymentConditionList = paymentConditionList.Join(syncData.PaymentTypes, c => c.PaymentTypeID.ToString(), p => p.ID, (c, p) => c).ToList();
                // Inactive and unnamed conditions are removed after the type match and before the
                // platform step.
                paymentConditionList = paymentConditionList.Where(a => a.IsActive).ToList();
                paymentConditionList = paymentConditionList.Where(a => !string.IsNullOrWhiteSpace(a.Name)).ToList();

                if (plataform != null)
                {
                    FillSyncDataPlataformPaymentConditions(ref paymentConditionList, lastSync, plataform);
                }

                if (lastSync != null)
                {
                    // Built after the platform conditions are merged in; the chat condition ids
                    // are added below.
                    syncData.PaymentConditionsIdsList = paymentConditionList.Select(a => long.Parse(a.ID)).ToList();
                }

                if (lastSync != null)
                    paymentConditionList = paymentConditionList.Where(a => (a.LastChange).GetTimestamp() > lastSync.Value.GetTimestamp()).ToList();

                // The chat conditions are added after the timestamp filter, so they are not
                // subject to it.
                FillSyncDataPaymentConditionsWhatsapp(ref paymentConditionList);

                if (lastSync != null)
                    syncData.PaymentConditionsIdsList = syncData.PaymentConditionsIdsList.Union(paymentConditionList.Select(a => long.Parse(a.ID))).ToList();

                syncData.PaymentConditions = paymentConditionList;
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"PaymentConditions\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }

        /// <summary>
        /// For each platform payment type with an ID, finds the entry in paymentTypeList with that
        /// parsed ID and overwrites its IsActive, Name and ECFAlias in place, so the caller sees
        /// the changes through the same objects.
        /// </summary>
        private void FillSyncDataPlataformPaymentTypes(ref List<PaymentType> paymentTypeList, DateTime? lastSync, Plataform platform)
        {
            if (platform == null)
                return;

            try
            {
                foreach (var platformPaymentType in platform.PaymentTypes)
                {
                    PaymentType paymentType = null;
                    if (platformPaymentType.PaymentTypeID != null)
                    {
                        // Every list ID goes through int.Parse, so a non-numeric ID throws into
                        // the catch; if two entries share the ID, FirstOrDefault picks the first.
                        paymentType = paymentTypeList.Where(x => int.Parse(x.ID) == platformPaymentType.PaymentTypeID.Value).FirstOrDefault();
                    }
                    if (paymentType == null)
                    {
                        paymentType = new PaymentType();
                    }

                    paymentType.IsActive = true;
                    paymentType.Name = platformPaymentType.Name;
                    paymentType.ECFAlias = platformPaymentType.EcfAlias;
                }
                
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Erro ao obter os dados de \"PlataformPaymentTypes\" para enviar para o PDV -- {0}", ex.Message);

                logger.WriteError(ex, errorMessage,
                    null, MethodBase.GetCurrentMethod());

                throw new InvalidOperationException(errorMessage, ex);
            }
        }
    }
}
