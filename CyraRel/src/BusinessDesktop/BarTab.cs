/*
 * Runs table and tab service operations against a local database: reading catalog and tab data,
 * opening or adding to a tab's consumption, moving items between tabs, cancelling, requesting and
 * reopening bills, marking a consumption as in payment, and closing it. Each public method,
 * directly or through TransferConsumptionItems, first checks that the database file exists and
 * answers with SyncRequired when it does not. It then validates the request, opens one
 * DatabaseTransaction, loads the records it needs through the DataAccess classes and commits at
 * the end; an early return inside the using block skips Commit. A tab is in use while its
 * ConsumptionID points at a consumption, a non-null OperationID marks that consumption as in
 * payment, and a BillPrintDate marks its bill as printed. Most mutating methods refuse a
 * consumption in either of those states, and printing is handed to PrinterBusiness.
 */
using RalsaZo.Library;
using RalsaZo.Models.Sync;
using RalsaZo.Utils;
using CyraRel.Models;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Web;

namespace CyraRel.BusinessDesktop
{
    /// <summary>
    /// Keeps no per-call state: every method builds fresh DataAccess objects on the transaction it
    /// opens, so the only shared data are the two fields below, both fixed when the instance is
    /// created.
    /// </summary>
    public class BarTab
    {
        /// <summary>
        /// Connection settings handed to DatabaseFile for the existence check and to every
        /// DatabaseTransaction; assigned once in the constructor and never replaced.
        /// </summary>
        private DatabaseConfig databaseConfig;
        /// <summary>
        /// Loaded once per BarTab instance when the field initializer runs; in this class only its
        /// ERROR_SYNC_FULL_REQUIRED text is read, as the message of every SyncRequired response.
        /// </summary>
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        public BarTab(DatabaseConfig databaseConfig)
        {
            this.databaseConfig = databaseConfig;
        }


        /// <summary>
        /// Builds the bulk data set a client needs to take orders: companies, item catalog and
        /// category notes, button layout with its printer mappings, change reasons, tab printers,
        /// grids and the tab list, all read through one transaction.
        /// </summary>
        public GetBarTabDataResponse GetBarTabData(GetBarTabDataRequest request)
        {

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            // When the local database file is missing, the caller gets SyncRequired with
            // BadRequest and no transaction is opened; every public method repeats this guard
            // before touching the database.
            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new GetBarTabDataResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED

                };
            }



            // Starts as success; the lists are filled in below, and the only later way out is an
            // exception from a data call, since no branch after this point returns a failure.
            var response = new GetBarTabDataResponse
            {
                 success = true,
                 message = "OK"
            };


            // Every list is read through the same transaction, and Commit is called after the last
            // read even though nothing is written.
            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                response.Companies = new DataAccess.Company(transaction).ListCompanies();
                response.ItemCategories = new DataAccess.ItemCategory(transaction).ListItemCategories();
                response.ItemCategoryNotes = new DataAccess.ItemCategoryNote(transaction).ListItemCategoryNotes();
                response.Items = new DataAccess.Item(transaction).ListItems();

                response.ButtonGroups = new DataAccess.ButtonGroup(transaction).ListButtonGroups();
                response.Buttons = new DataAccess.Button(transaction).ListButtons();
                response.ButtonItems = new DataAccess.ButtonItem(transaction).ListButtonItems();
                response.ButtonGroupPrinters = new DataAccess.ButtonGroupPrinter(transaction).ListButtonGroupPrinters();
                response.ButtonItemComboPrinters = new DataAccess.ButtonItemComboPrinter(transaction).ListButtonItemComboPrinters();

                response.ButtonComboItemPrinters = new DataAccess.ButtonComboItemPrinter(transaction).ListButtonComboItemPrinters();

                // GetTableStructure is used as a schema probe: a null result means the
                // BarTabChangeReasonList table is absent from this database, and listing it would
                // need a table that does not exist.
                var barTabChangeReasonTableStructure = new DataAccess.Database(transaction).GetTableStructure("BarTabChangeReasonList");
                if (barTabChangeReasonTableStructure != null)
                {
                    response.BarTabChangeReason = new DataAccess.BarTabChangeReason(transaction).ListBarTabChangeReason();
                }
                else
                {
                    // Null rather than an empty list tells the caller that this database has no
                    // such table, which an empty list would not.
                    response.BarTabChangeReason = null;
                }

                // Same schema probe for BarTabPrinters, so databases without that table still
                // return the rest of the data with BarTabPrinters set to null.
                var barTabPrintersTableStructure = new DataAccess.Database(transaction).GetTableStructure("BarTabPrinters");
                if (barTabPrintersTableStructure != null)
                {
                    response.BarTabPrinters = new DataAccess.BarTabPrinter(transaction).ListBarTabPrinters();
                }
                else
                {
                    response.BarTabPrinters = null;
                }


                response.Grids = new DataAccess.Grid(transaction).ListGrids();

                response.BarTabs = new DataAccess.BarTab(transaction).ListBarTabs();

                // Clears the in-payment marker only on the objects placed in the response;
                // UpdateBarTab is not called, so the stored bar tab rows keep their value.
                response.BarTabs.ForEach(a => a.ConsumptionOperationID = null); //Nem passar isso para os operadores

                transaction.Commit();
            }

            return response;

        }



        /// <summary>
        /// Resolves an attendant by user number and a tab by tab number, returning their IDs plus
        /// the open consumption's key fields; the attendant is checked first, so when both are
        /// wrong only the attendant error is reported.
        /// </summary>
        public CheckBarTabNumberAndAttendantUserNumberResponse CheckBarTabNumberAndAttendantUserNumber(CheckBarTabNumberAndAttendantUserNumberRequest request)
        {

            var response = new CheckBarTabNumberAndAttendantUserNumberResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new CheckBarTabNumberAndAttendantUserNumberResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                // Lookup is by the user's number, not by its ID; the ID used in later requests
                // comes from the found record.
                var attendantUser = new DataAccess.User(transaction).GetUserByNumber(request.AttendantUserNumber);
                if (attendantUser == null)
                {
                    return new CheckBarTabNumberAndAttendantUserNumberResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorAttendantUserInvalid = true,
                        message = String.Format("Garçom/Atendente {0} não encontrado.", request.AttendantUserNumber)
                    };
                }

                // User.ID is a string here, so long.Parse converts it; a non-numeric ID would
                // throw FormatException and escape the method.
                response.AttendantUserID = long.Parse(attendantUser.ID);
                response.AttendantUserNumber = attendantUser.Number;
                response.AttendantUserName = attendantUser.Name;



                var barTab = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumber);
                if (barTab == null)
                {
                    return new CheckBarTabNumberAndAttendantUserNumberResponse
                    {
                         success = false,
                         HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                         ErrorBarTabInvalid = true,
                         message = String.Format("Mesa/Comanda {0} não encontrada", request.BarTabNumber)
                    };
                }

                // Zero stands for no open consumption; for example a free tab yields ConsumptionID
                // 0 and the block below is skipped.
                var consumptionID = barTab.ConsumptionID ?? 0;

                response.BarTabID = long.Parse(barTab.ID);
                response.BarTabNumber = barTab.Number;
                response.ConsumptionID = consumptionID; //Esse é o ID do consumo

                // Left null unless an open consumption is actually loaded below, so a free tab
                // never reports an operation ID.
                response.ConsumptionOperationID = null; //Esse só é enviado daqui para frente se tiver consumo aberto

                // When the tab points at a consumption whose row cannot be loaded, the response
                // still carries the tab's ConsumptionID but no OperationID, bill dates, Block or
                // ClientAlias; for example tab ConsumptionID 57 with no row 57 returns 57 and
                // nothing else from the consumption.
                if (consumptionID != 0)
                {
                    var consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(consumptionID);
                    if (consumption != null)
                    {
                        response.ConsumptionID = consumption.ID;
                        response.ConsumptionOperationID = consumption.OperationID;

                        response.BillRequestDate = consumption.BillRequestDate;
                        response.BillPrintDate = consumption.BillPrintDate;
                        response.Block = consumption.Block;
                        response.ClientAlias = consumption.ClientAlias;

                    }


                }


                // Commit follows read-only work here; nothing in this method writes.
                transaction.Commit();


            }

            return response;
           
        }



       
        /// <summary>
        /// Identifies an attendant by short password alone and returns that user's ID, number and
        /// name, so the caller can continue with the ID-based methods.
        /// </summary>
        public CheckAttendantShortPasswordResponse CheckAttendantShortPassword(CheckAttendantShortPasswordRequest request)
        {
            var response = new CheckAttendantShortPasswordResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new CheckAttendantShortPasswordResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                // No user number accompanies the password, so which user is returned depends
                // entirely on GetUserByShortPassword.
                var attendantUser = new DataAccess.User(transaction).GetUserByShortPassword(request.ShortPassword);
                if (attendantUser == null)
                {
                    return new CheckAttendantShortPasswordResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorAttendantUserInvalid = true,
                        message = "Nenhum Garçom/Atendente encontrado com a senha informada. Se o usuário foi criado recentemente ou a senha foi alterada é necessário sincronizar o PDV que tem o CyraRel instalado"
                    };
                }

                response.AttendantUserID = long.Parse(attendantUser.ID);
                response.AttendantUserNumber = attendantUser.Number;
                response.AttendantUserName = attendantUser.Name;
                // Read-only path; Commit just closes the transaction normally before the response
                // is returned.
                transaction.Commit();
            }

            return response;
        }
   

        /// <summary>
        /// Loads one consumption by ID and fills in display data that the stored items lack: names
        /// of the users involved and the catalog name and barcode of each item.
        /// </summary>
        public GetConsumptionResponse GetConsumption(GetConsumptionRequest request)
        {

            var response = new GetConsumptionResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new GetConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }



            // IDs below 1 are rejected before any transaction is opened, with the same flag and
            // message as a missing row, so callers cannot tell the two cases apart.
            if (request.ConsumptionID < 1)
            {
                return new GetConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidConsumption = true,
                    message = String.Format("Consumo não encontrado (ID={0})", request.ConsumptionID)
                };

            }



            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                

                var consumption  = new DataAccess.Consumption(transaction).GetConsumptionByID(request.ConsumptionID);
                if (consumption  == null)
                {
                    return new GetConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Consumo não encontrado (ID={0})", request.ConsumptionID)
                    };
                }

                //Adiciona o nome dos usuarios
                List<long> itemIDs = consumption.Items.Select(a => long.Parse(a.ItemID)).Distinct().ToList();
                // Items are fetched in one batched query using the distinct item IDs; ItemID is
                // held as a string and parsed with long.Parse, so a non-numeric value throws.
                List<Item> items = new DataAccess.Item(transaction).ListItems(itemIDs);


                // Gathers every user ID a name may be needed for: who entered, who attended, who
                // moved and who cancelled each item, plus the consumption's starter. For example
                // items with UserID 3, AttendantUserID 3 and 7 and StartUserID 3 reduce to {3, 7}
                // after the Distinct below.
                List<long> userIDs = consumption.Items.Select(a => a.UserID).ToList();
                userIDs.AddRange(consumption.Items.Select(a => a.AttendantUserID).Distinct().ToList());
                userIDs.AddRange(consumption.Items.Where(a => a.MovedUserID.HasValue).Select(a => a.MovedUserID.Value).Distinct().ToList());
                userIDs.AddRange(consumption.Items.Where(a => a.CanceledUserID.HasValue).Select(a => a.CanceledUserID.Value).Distinct().ToList());
                userIDs.Add(consumption.StartUserID);
                userIDs = userIDs.Distinct().ToList();

                // One query fetches all needed users, and the loop below resolves names from this
                // in-memory list instead of querying per item.
                List<User> users = new DataAccess.User(transaction).ListUsers(userIDs);


                // StartUserName stays null when the starting user is not in the returned list; IDs
                // are matched as strings because User.ID is a string.
                consumption.StartUserName = users.FirstOrDefault(a => a.ID == consumption.StartUserID.ToString())?.Name;

                foreach (var consumptionItem in consumption.Items)
                {
                    // Unlike the attendant, moved and cancelled names below, UserName gets no
                    // fallback text and is left as loaded when the user is not found.
                    User user = users.FirstOrDefault(a => a.ID == consumptionItem.UserID.ToString());
                    if (user != null)
                        consumptionItem.UserName = user.Name;

                    // Missing attendants get a placeholder built from the ID, for example
                    // AttendantUserID 42 becomes "Usuário: 42", so the field is never left empty.
                    User userAttendant = users.FirstOrDefault(a => a.ID == consumptionItem.AttendantUserID.ToString());
                    if (userAttendant != null)
                        consumptionItem.AttendantUserName = userAttendant.Name;
                    else
                        consumptionItem.AttendantUserName = String.Format("Usuário: {0}", consumptionItem.AttendantUserID);

                    // Only moved items carry MovedUserID; the same ID-based placeholder is used
                    // when that user is not found.
                    if (consumptionItem.MovedUserID.HasValue)
                    {
                        User userMoved = users.FirstOrDefault(a => a.ID == consumptionItem.MovedUserID.Value.ToString());
                        if (userMoved != null)
                            consumptionItem.MovedUserName = userMoved.Name;
                        else
                            consumptionItem.MovedUserName = String.Format("Usuário: {0}", consumptionItem.MovedUserID.Value);
                    }

                    // Only cancelled items carry CanceledUserID; the name falls back to the ID
                    // text in the same way.
                    if (consumptionItem.CanceledUserID.HasValue)
                    {

                        User userCanceled = users.FirstOrDefault(a => a.ID == consumptionItem.CanceledUserID.Value.ToString());
                        if (userCanceled != null)
                            consumptionItem.CanceledUserName = userCanceled.Name;
                        else
                            consumptionItem.CanceledUserName = String.Format("Usuário: {0}", consumptionItem.CanceledUserID.Value);

                    }



                    //Adiciona o nome do item
                    Item item = items.FirstOrDefault(a => a.ID == consumptionItem.ItemID.ToString());
                    // Catalog name and barcode replace the stored values only when the item still
                    // exists in the catalog; otherwise the consumption item keeps what it had.
                    if (item != null)
                    {
                        consumptionItem.ItemBarcode = item.Barcode;
                        consumptionItem.ItemName = item.Name;
                    }

                }



                response.Consumption  = consumption ;

                // Read-only; the filled-in names live only in the returned object and are not
                // written back.
                transaction.Commit();
            }

            return response;
        }


        /// <summary>
        /// Returns every tab with its open consumption attached plus occupancy counts; the
        /// consumption is loaded with one GetConsumptionByID call per occupied tab.
        /// </summary>
        public ListBarTabResponse ListBarTab(ListBarTabRequest request)
        {

            var response = new ListBarTabResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new ListBarTabResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }

            

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {

                var barTabs = new DataAccess.BarTab(transaction).ListBarTabs();
                foreach (var barTab in barTabs)
                {
                    // Free tabs have no ConsumptionID and keep Consumption unset.
                    if(barTab.ConsumptionID.HasValue)
                        barTab.Consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(barTab.ConsumptionID.Value);

                }

                // Counts are based on ConsumptionID, not on whether the consumption loaded; for
                // example 10 tabs of which 3 hold a ConsumptionID give Total 10, Available 7 and
                // InUse 3, even if one of those 3 rows is missing.
                response.TotalQuantity = barTabs.Count;
                response.AvailableQuantity = barTabs.Where(a => !a.ConsumptionID.HasValue).Count();
                response.InUseQuantity = barTabs.Where(a => a.ConsumptionID.HasValue).Count();
                response.BarTabs = barTabs;

               
                transaction.Commit();
            }

            return response;
        }


        /// <summary>
        /// Returns one tab by number and, when it is in use, its consumption with the starter's
        /// name resolved.
        /// </summary>
        public GetBarTabResponse GetBarTab(GetBarTabRequest request)
        {

            var response = new GetBarTabResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new GetBarTabResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            // Only negative numbers are rejected here, so tab number 0 goes on to the lookup and
            // gets the not-registered error there if no such tab exists.
            if (request.BarTabNumber < 0)
            {
                return new GetBarTabResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = String.Format("Comanda/Mesa {0} não cadastrada", request.BarTabNumber)
                };
            }

     

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {

              

                var barTab = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new GetBarTabResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = String.Format("Comanda/Mesa {0} não cadastrada", request.BarTabNumber)
                    };
                }


                // Set before the consumption is loaded, but the error return below builds a fresh
                // response, so a tab with a dangling ConsumptionID is not returned at all.
                response.BarTab = barTab;

                //Carrega o consumo caso esteja inserido
                if (barTab.ConsumptionID.HasValue)
                {

                    var consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(barTab.ConsumptionID.Value);
                    // A ConsumptionID that points at no row is reported with no error flag set,
                    // only the message.
                    if (consumption == null)
                    {
                        return new GetBarTabResponse
                        {
                            success = false,
                            HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                            message = String.Format("Consumo ID {0} na Mesa/Comanda {1} não encontrado", barTab.ConsumptionID.Value, request.BarTabNumber)
                        };
                    }



                    // A starter ID of 0 or less skips the name lookup and leaves StartUserID as
                    // stored.
                    if (consumption.StartUserID > 0)
                    {

                        List<long> userIDs = new List<long>();
                        userIDs.Add(consumption.StartUserID);

                        List<User> users = new DataAccess.User(transaction).ListUsers(userIDs);

                        User user = users.FirstOrDefault(a => a.ID == consumption.StartUserID.ToString());
                        if (user != null)
                        {
                            consumption.StartUserName = user.Name;
                            // After this line StartUserID no longer holds the user's ID: user 12
                            // with OperatorID 5 is returned as 5, and a user without OperatorID as
                            // 1; callers must not match it against user IDs.
                            consumption.StartUserID = user.OperatorID.HasValue ? user.OperatorID.Value : 1; //Coloca o operador ID pq nao é possivel acessar o dev com esse usuario no desktop
                        }

                    }



                    response.Consumption = consumption;
                }



                transaction.Commit();
            }


            return response;
        }



       


        /// <summary>
        /// Opens a consumption on a tab or adds to the open one, saving new and changed items,
        /// their child items and new events, then prints the touched items grouped by printer.
        /// Validation happens before the transaction; printing happens after Commit, so a printer
        /// failure cannot undo the saved order.
        /// </summary>
        public SendConsumptionResponse SendConsumption(SendConsumptionRequest request)
        {
           var response = new SendConsumptionResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new SendConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }

            // Tab 0 passes this check and is resolved by the lookup below; only negative numbers
            // fail here.
            if (request.BarTabNumber < 0)
            {
                return new SendConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = String.Format("Mesa/Comanda Número={0} não encontrada", request.BarTabNumber)
                };
            }

            // User and attendant IDs must be at least 1 before any lookup; existence is checked
            // later inside the transaction.
            if (request.UserID < 1)
            {
                return new SendConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = String.Format("Usuário ID={0} não encontrada", request.UserID)
                };
            }

            if (request.AttendantUserID < 1)
            {
                return new SendConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidAttendant = true,
                    message = String.Format("Atendente ID={0} não encontrada", request.AttendantUserID)
                };
            }


            // Collects the request items saved in this call for the printing stage that follows
            // Commit.
            var printerConsumptionItems = new List<ConsumptionItem>();
            var itemCategoryNotes = new List<ItemCategoryNote>();
            // One timestamp shared by the new consumption's StartDate, each new item's Date and
            // the print jobs, so they all show the same time.
            var orderDate = DateTime.Now;

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var barTab = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new SendConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = String.Format("Mesa/Comanda Número={0} não encontrada", request.BarTabNumber)
                    };
                }

               

                var user = new DataAccess.User(transaction).GetUser(request.UserID);
                if (user == null)
                {
                    return new SendConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = String.Format("Usuário ID={0} não encontrada", request.UserID)
                    };
                }

                var attendantUser = new DataAccess.User(transaction).GetUser(request.AttendantUserID);
                if (attendantUser == null)
                {
                    return new SendConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidAttendant = true,
                        message = String.Format("Atendente ID={0} não encontrada", request.AttendantUserID)
                    };
                }

                // Category notes are read inside the transaction but used only when building print
                // jobs after Commit.
                itemCategoryNotes = new DataAccess.ItemCategoryNote(transaction).ListItemCategoryNotes();

                // Null means no printer filter later, so every printer referenced by the items
                // prints; when PrintConsumptionItems is set, only the tab's configured printers
                // are allowed, and an empty list again means no filter.
                List<int> allPrinterNumbers = null;
                if (request.PrintConsumptionItems)
                    allPrinterNumbers = new DataAccess.BarTabPrinter(transaction).ListBarTabPrintersOfBarTab(request.BarTabNumber).Select(x => x.PrinterNumber).ToList();

                Consumption consumption = null;

                // A free tab gets a new consumption built from the request; its ID starts at 0 and
                // is read back after InsertComsumption to link the tab.
                if (barTab.ConsumptionID == null)
                {
                    consumption = new Consumption();
                    consumption.ID = 0;
                    consumption.StartDate = orderDate;
                    consumption.StartUserID = request.AttendantUserID;
                    consumption.IsCanceled = false;
                    // At least one client is recorded: ClientQuantity 0 or negative becomes 1,
                    // while 4 stays 4.
                    consumption.ClientQuantity = request.ClientQuantity > 0 ? request.ClientQuantity : 1;
                    // The request's item list becomes the consumption's item list, so the loop
                    // below works on the same objects that consumption.Items holds.
                    consumption.Items = request.Items;
                    consumption.IsCourtesy = request.IsCourtesy;
                    consumption.DeliveryTypeID = request.DeliveryTypeID;
                    consumption.Block = request.Block;
                    consumption.Events = request.Events;


                    consumption.ClientCpf = request.ClientCpf;
                    consumption.ClientCnpj = request.ClientCnpj;
                    consumption.ClientName = request.ClientName;
                    consumption.ClientAlias = request.ClientAlias;
                    consumption.ClientEmail = request.ClientEmail;

                    // A full Client record overrides the loose CPF, CNPJ, name and email fields
                    // set just above; ClientAlias is kept from the request either way.
                    if(request.Client != null)
                    {
                        consumption.Client = request.Client;

                        consumption.ClientCpf = consumption.Client.CPF;
                        consumption.ClientCnpj = consumption.Client.CNPJ;
                        consumption.ClientName = consumption.Client.Name;
                        consumption.ClientEmail = consumption.Client.Email;
                    }

                    if (request.CourtesyLimit.HasValue)
                        consumption.CourtesyLimit = request.CourtesyLimit.Value;

                    if (request.BillRequestDate.HasValue)
                        consumption.BillRequestDate = request.BillRequestDate.Value;
                    consumption.CourtesyUserID = request.CourtesyUserID;
                    consumption.ConsumptionLimit = request.ConsumptionLimit;
                    // Stored as text, for example tab 12 becomes "12".
                    consumption.BarTabNumber = request.BarTabNumber.ToString();

                    new DataAccess.Consumption(transaction).InsertComsumption(consumption);


                    // Links the tab to the consumption using the ID as it stands after the insert;
                    // the updated tab row is what marks the tab as in use.
                    barTab.ConsumptionID = consumption.ID;
                    new DataAccess.BarTab(transaction).UpdateBarTab(barTab);
                }
                else
                {
                    consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(barTab.ConsumptionID.Value);

                    // When the request carries no OperationID, the loaded OperationID is cleared
                    // on this object before the in-payment check at 720, so that check only blocks
                    // requests that send an OperationID; the cleared value is also what
                    // UpdateComsumption later saves.
                    if (request.OperationID == null && consumption != null)
                        consumption.OperationID = null;


                    // A tab pointing at a missing consumption row is reported without an error
                    // flag.
                    if (consumption == null)
                    {
                        return new SendConsumptionResponse
                        {
                            success = false,
                            HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                            message = String.Format("Consumo (ConsumptionID={0}) da Mesa/Comanda {1} não encontrado", barTab.ConsumptionID.Value, request.BarTabNumber)
                        };
                    }


                    // A consumption in payment cannot receive items, given the clearing rule
                    // above.
                    if (consumption.OperationID != null)
                    {
                        return new SendConsumptionResponse
                        {
                            success = false,
                            HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                            message = String.Format("A conta da Mesa/Comanda {0} está em pagamento, não é possível adicionar mais itens", request.BarTabNumber)
                        };
                    }

                    // Once the bill is printed, no more items are accepted, whatever the request
                    // holds.
                    if (consumption.BillPrintDate.HasValue)
                    {
                        return new SendConsumptionResponse
                        {
                            success = false,
                            HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                            message = String.Format("A conta da Mesa/Comanda {0} já foi impressa, não é possível adicionar mais itens", request.BarTabNumber)
                        };
                    }

                    if(request.Client != null)
                        consumption.Client = request.Client;


                    // Client fields are replaced on every call, so a request that leaves them
                    // empty clears what was stored; a full Client record below overrides CPF,
                    // CNPJ, name and email again.
                    consumption.ClientCpf = request.ClientCpf;
                    consumption.ClientCnpj = request.ClientCnpj;
                    consumption.ClientName = request.ClientName;
                    consumption.ClientAlias = request.ClientAlias;
                    consumption.ClientEmail = request.ClientEmail;


                    // Zero or negative keeps the stored count: stored 3 with request 0 stays 3,
                    // while request 5 sets 5.
                    consumption.ClientQuantity = request.ClientQuantity > 0 ? request.ClientQuantity : consumption.ClientQuantity;

                    if (request.Client != null)
                    {
                        consumption.Client = request.Client;

                        consumption.ClientCpf = consumption.Client.CPF;
                        consumption.ClientCnpj = consumption.Client.CNPJ;
                        consumption.ClientName = consumption.Client.Name;
                        consumption.ClientEmail = consumption.Client.Email;
                    }

                    // Schema probe on the Consumptions table, which this line expects to exist;
                    // Block is only copied when the column does, so databases without it never
                    // receive a value they cannot store.
                    bool existsColBlock = new DataAccess.Database(transaction).GetTableStructure("Consumptions").ColumnDefitions.Any(x => x.Name == "Block");

                    
                    if (existsColBlock)
                    {
                        consumption.Block = request.Block;
                    }

                    // Events are attached only when the ConsumptionEvents table exists; otherwise
                    // the consumption's loaded Events stay as they are.
                    var defEvents = new DataAccess.Database(transaction).GetTableStructure("ConsumptionEvents");
                    if(defEvents != null)
                    {
                        consumption.Events = request.Events;
                    }

                    // A bill request switches the printer filter from the tab printers loaded
                    // earlier to the consumption printers configured for this tab, and records the
                    // request date.
                    if (request.BillRequestDate.HasValue)
                    {

                        allPrinterNumbers = new DataAccess.ConsumptionPrinter(transaction).ListConsumptionPrintersOfBarTab(request.BarTabNumber).Select(x => x.PrinterNumber).ToList();
                        consumption.BillRequestDate = request.BillRequestDate.Value;
                    } else
                    {
                        consumption.BillRequestDate = null; //Sempre que mexer em um item ele retira a conta.
                    }


                   // CourtesyLimit changes only when the request supplies one; null keeps the
                   // stored limit.
                   if(request.CourtesyLimit.HasValue)
                        consumption.CourtesyLimit = request.CourtesyLimit.Value;

                    // CancelBill wins over a BillRequestDate in the same request, since it runs
                    // after and clears the date again.
                    if (request.CancelBill.HasValue && request.CancelBill.Value)
                    {
                        consumption.BillRequestDate = null;
                    }


                    // A plain order replaces the item list; an update request keeps the items and
                    // changes only the consumption limit and courtesy flag, and the item loop
                    // below is skipped for it.
                    if (!request.IsConsumptionUpdate)
                    {
                        consumption.Items  = request.Items;
                    }
                    else
                    {
                        consumption.ConsumptionLimit = request.ConsumptionLimit;
                        consumption.IsCourtesy = request.IsCourtesy;
                    }

                    new DataAccess.Consumption(transaction).UpdateComsumption(consumption);

                }

                // Null Items or an update request skips item saving entirely, and then nothing is
                // collected for printing.
                if (request.Items != null && !request.IsConsumptionUpdate)
                {
                    foreach (var consumptionItem in request.Items)
                    {

                        // Throwing here leaves the using block before Commit, so no item of this
                        // request is committed; the exception reaches the caller instead of a
                        // response.
                        if (consumptionItem.ItemAmount <= 0)
                            throw new InvalidOperationException(String.Format("O Item ID={0} foi incluido no consumo, mas está com quantidade Zero", consumptionItem.ItemID));



                        consumptionItem.ItemID = consumptionItem.ItemID;
                        consumptionItem.ItemName = consumptionItem.ItemName;
                        consumptionItem.ItemBarcode = consumptionItem.ItemBarcode;
                        consumptionItem.ItemUnitValue = consumptionItem.ItemUnitValue;
                        // Total is amount times unit value rounded to two places, for example 1.5
                        // × 3.25 = 4.875 stored as 4.88.
                        consumptionItem.ItemTotalValue = Math.Round(consumptionItem.ItemAmount * consumptionItem.ItemUnitValue, 2);

                        // ID 0 marks a new item: it is tied to this consumption, stamped with the
                        // validated user, attendant and orderDate, flagged IsNew and inserted.
                        if (consumptionItem.ID == 0)
                        {
                            consumptionItem.ConsumptionID = consumption.ID;
                            consumptionItem.UserID = long.Parse(user.ID);
                            consumptionItem.UserName = user.Name;
                            consumptionItem.AttendantUserID = long.Parse(attendantUser.ID);
                            consumptionItem.AttendantUserName = attendantUser.Name;
                            consumptionItem.IsNew = true;
                            consumptionItem.Date = orderDate;
                            new DataAccess.ConsumptionItem(transaction).InsertConsumptionItem(consumptionItem);
                        }
                        else
                        {
                            // Existing items are updated as sent, and their cancellation flag is
                            // copied onto the first consumption item with the same ItemID, so two
                            // lines of the same product share that lookup.
                            new DataAccess.ConsumptionItem(transaction).UpdateConsumptionItem(consumptionItem);
                            consumption.Items.FindAll(a => a.ItemID == consumptionItem.ItemID).FirstOrDefault().IsCanceled = consumptionItem.IsCanceled;
                        }


                        //Se tem os itens filhos, salva os itens filhos
                        if (consumptionItem.ChildrenConsumptionItems != null && consumptionItem.ChildrenConsumptionItems.Count > 0)
                            InsertChildrenConsumptionItems(transaction, consumptionItem, consumptionItem.ChildrenConsumptionItems);

                        // Both new and updated items are queued for printing, so a changed item is
                        // printed again.
                        printerConsumptionItems.Add(consumptionItem);


                    }
                }


                // Events need the ConsumptionEvents table; only events without an ID are inserted,
                // so events already saved are not duplicated when the client resends them.
                var defConsumptionEvents = new DataAccess.Database(transaction).GetTableStructure("ConsumptionEvents");
                if (defConsumptionEvents != null)
                {
                    if(request.Events != null)
                    {
                        foreach (var item in request.Events)
                        {
                            item.ConsumptionID = consumption.ID;
                            if (item.ID == 0 || item.ID == null)
                            {
                                new DataAccess.ConsumptionEvent(transaction).InsertConsumptionEvent(item);
                            }
                        }
                    }
                }


                // Commit happens before any printing, so the order stays saved even if a print job
                // fails afterwards.
                response.success = true;
                response.Consumption = consumption;
                transaction.Commit();


                // Printing happens only when item printing is requested or a bill request date is
                // present; with neither, the saved response is returned at once.
                if (!request.PrintConsumptionItems && request.BillRequestDate == null)
                    return response;

                // Nothing was saved as an item in this call, for example a consumption update, so
                // there is nothing to print.
                if(printerConsumptionItems.Count < 1)
                    return response;



                // Groups items by printer number: an item with PrinterNumbers "2,3,2" is split,
                // deduplicated to 2 and 3, and added to both lists, while an item with no printer
                // numbers is not printed.
                Dictionary<int, List<ConsumptionItem>> printerIdConsumptionItem = new Dictionary<int, List<ConsumptionItem>>();
                foreach (var consumptionItem in printerConsumptionItems)
                {
                    if (String.IsNullOrEmpty(consumptionItem.PrinterNumbers))
                       continue;

                    string[] printerNumbers = consumptionItem.PrinterNumbers.Split(',');
                    //Pode ter impressora repetida por exemplo um Item que é igual para dois grupos diferentes que possuem as mesmas impressoras elas viram repetidas vamos eliminar isso aqui
                    printerNumbers = printerNumbers.Distinct().ToArray();

                    foreach (var printerNumber in printerNumbers)
                    {
                        // Each comma-separated entry must be a plain integer for int.Parse; any
                        // other text throws before anything is printed.
                        if (!printerIdConsumptionItem.ContainsKey(int.Parse(printerNumber)))
                            printerIdConsumptionItem.Add(int.Parse(printerNumber), new List<ConsumptionItem>());

                        printerIdConsumptionItem[int.Parse(printerNumber)].Add(consumptionItem);
                    }
                }

                foreach (var item in printerIdConsumptionItem)
                {
                    //Se foi passado uma lista das impressoras a imprimir e o item está na lista ele vai ser impresso
                    if (allPrinterNumbers == null || allPrinterNumbers.Count() == 0 || allPrinterNumbers.Contains(item.Key))
                    {

                        // CurrentPrinterCount is pre-incremented on the request, so starting from
                        // 0 two printed groups are numbered 1 and 2 against the caller's
                        // TotalPrinterCount.
                        var print = new ConsumptionPrintItem
                        {
                            Consumption = consumption,
                            PrinterNumber = item.Key,
                            BarTabNumber = request.BarTabNumber,
                            OrderDate = orderDate,
                            ListItems = item.Value,
                            ListItemCategoryNotes = itemCategoryNotes,
                            CurrentPrinterCount = ++request.CurrentPrinterCount,
                            TotalPrinterCount = request.TotalPrinterCount
                        };

                        var printerBusiness = new PrinterBusiness();
                        printerBusiness.PrintConsumptionItems(print);

                    }
                }

                return response;

            }

        }


        
        /// <summary>
        /// Moves a whole tab by calling TransferConsumptionItems with an empty item ID list and
        /// copying back only the status text, sync flag and error flags; the consumptions in the
        /// inner response are not returned.
        /// </summary>
        public TransferConsumptionResponse TransferConsumption(TransferConsumptionRequest request)
        {

            var requestItems = new TransferConsumptionItemsRequest();
            requestItems.UserID = request.UserID;
            requestItems.BarTabNumberFrom = request.BarTabNumberFrom;
            requestItems.BarTabNumberTo = request.BarTabNumberTo;
            // An empty ID list is what selects every item of the source tab in
            // TransferConsumptionItems.
            requestItems.ConsumptionItemIDs = new long[] { };

            requestItems.Name = request.Name;
            requestItems.ReasonID = request.ReasonID;
            requestItems.Date = request.Date;

            var transferConsumptionItensRequest = TransferConsumptionItems(requestItems);

            var transferConsumptionReponse = new TransferConsumptionResponse();
            transferConsumptionReponse.success = transferConsumptionItensRequest.success;
            transferConsumptionReponse.message = transferConsumptionItensRequest.message;
            transferConsumptionReponse.SyncRequired = transferConsumptionItensRequest.SyncRequired;
            transferConsumptionReponse.ErrorInvalidApprovalUser = transferConsumptionItensRequest.ErrorInvalidApprovalUser;
            transferConsumptionReponse.ErrorInvalidBarTabFrom = transferConsumptionItensRequest.ErrorInvalidBarTabFrom;
            transferConsumptionReponse.ErrorInvalidBarTabTo = transferConsumptionItensRequest.ErrorInvalidBarTabTo;

            return transferConsumptionReponse;
        }

        /// <summary>
        /// Moves items, or all items when no IDs are given, from one tab's open consumption to
        /// another's, opening a consumption on the destination if it is free. Each moved item is
        /// copied as a new row on the destination and its source row is marked moved and cancelled;
        /// a source left with no active items is ended and its tab freed.
        /// </summary>
        public TransferConsumptionItemsResponse TransferConsumptionItems(TransferConsumptionItemsRequest request)
        {

            var response = new TransferConsumptionItemsResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new TransferConsumptionItemsResponse
                {
                    success = false,
                   HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            // Null IDs are treated as an empty list, which means every item is transferred.
            if (request.ConsumptionItemIDs == null)
                request.ConsumptionItemIDs = new long[] { };


            // Unlike the other methods, tab numbers here must be at least 1, so tab 0 cannot be a
            // transfer source or destination.
            if (request.BarTabNumberFrom < 1)
            {
                return new TransferConsumptionItemsResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidBarTabFrom = true,
                    message = String.Format("Mesa/Comanda de origem ({0}) inválido", request.BarTabNumberFrom)
                };
            }

            if (request.BarTabNumberTo < 1)
            {
                return new TransferConsumptionItemsResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidBarTabTo = true,
                    message = String.Format("Mesa/Comanda de destino ({0}) inválido", request.BarTabNumberTo)
                };
            }

          

            if (request.UserID < 1)
            {
                return new TransferConsumptionItemsResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidApprovalUser = true,
                   message = String.Format("Usuário de aprovação ({0}) inválido", request.UserID)
                };

            }



           

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                // Same-number transfers are refused with both error flags set, before any record
                // is read.
                if(request.BarTabNumberFrom == request.BarTabNumberTo)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom =  true,
                        ErrorInvalidBarTabTo = true,
                        message = String.Format("Mesa/Comanda de origem e destino ({0}) não podem ser iguais", request.BarTabNumberFrom)
                    };

                }

                var barTabFrom = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumberFrom);
                
                if (barTabFrom == null)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = String.Format("Mesa/Comanda de origem ({0}) não cadastrada", request.BarTabNumberFrom)
                    };
                }

                // The source must be in use; a free source tab has nothing to move.
                if (barTabFrom.ConsumptionID == null)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = String.Format("Mesa/Comanda de origem ({0}) não tem consumo aberto", request.BarTabNumberFrom)
                    };
                }

                Consumption consumptionFrom = new DataAccess.Consumption(transaction).GetConsumptionByID(barTabFrom.ConsumptionID.Value);
                if (consumptionFrom  == null)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = String.Format("Consumo ({0}) da Mesa/Comanda de origem ({1}) não encontrado", barTabFrom.ConsumptionID.Value, request.BarTabNumberFrom)
                    };
                }

                // A source in payment cannot give up items; the destination is checked the same
                // way below.
                if (consumptionFrom.OperationID != null)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom =  true,
                        message = String.Format("Mesa/Comanda de origem ({0}) está em pagamento", request.BarTabNumberFrom)
                    };
                        
                }

                // An empty source consumption is refused before any destination consumption is
                // created.
                if (consumptionFrom.Items.Count == 0)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = String.Format("Mesa/Comanda de origem ({0}) não tem nenhum item", request.BarTabNumberFrom)
                    };
                }

                if (consumptionFrom.OperationID != null)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda de origem ({0}) está em pagamento, não é possível transferir itens", request.BarTabNumberFrom)
                    };
                }

                // A source whose bill is already printed cannot give up items, since the printed
                // bill would no longer match.
                if (consumptionFrom.BillPrintDate.HasValue)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda de origem ({0}) já foi impressa, não é possível transferir itens", request.BarTabNumberFrom)
                    };
                }

               




                var barTabTo = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumberTo);
                if (barTabTo == null)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabTo = true,
                        message = String.Format("Mesa/Comanda de destino ({0}) não cadastrada", request.BarTabNumberTo)
                    };
                }

               
                Consumption consumptionTo = null;
                // A destination that is in use must have a loadable consumption that is neither in
                // payment nor printed; a free destination is handled after the approval user is
                // confirmed.
                if(barTabTo.ConsumptionID != null)
                {
                    consumptionTo = new DataAccess.Consumption(transaction).GetConsumptionByID(barTabTo.ConsumptionID.Value);
                    if(consumptionTo == null)
                    {
                        return new TransferConsumptionItemsResponse
                        {
                            success = false,
                            HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                            ErrorInvalidBarTabTo = true,
                            message = String.Format("Mesa/Comanda de destino ({0}) não tem consumo aberto", request.BarTabNumberTo)
                        };
                    }
                    if (consumptionTo.OperationID != null)
                    {
                        return new TransferConsumptionItemsResponse
                        {
                            success = false,
                            HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                            message = String.Format("A conta da Mesa/Comanda de destino ({0}) está em pagamento, não é possível transferir itens", request.BarTabNumberTo)
                        };
                    }

                    if (consumptionTo.BillPrintDate.HasValue)
                    {
                        return new TransferConsumptionItemsResponse
                        {
                            success = false,
                            HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                            message = String.Format("A conta da Mesa/Comanda de destino ({0}) já foi impressa, não é possível transferir itens", request.BarTabNumberTo)
                        };
                    }
                    
                }

               

                // The approval user is looked up after both tabs are checked; that user is
                // recorded as starter of a new destination consumption and as mover and canceller
                // of each source item.
                var userApproval = new DataAccess.User(transaction).GetUser(request.UserID);
                if (userApproval == null)
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidApprovalUser = true,
                        message = String.Format("Usuário de aprovação ({0}) inválido", request.UserID)
                    };
                }

                // A free destination gets a new consumption started now by the approval user,
                // inheriting the source's client count and courtesy approver.
                if (consumptionTo == null)
                {
                    consumptionTo = new Consumption();
                    consumptionTo.ID = 0;
                    consumptionTo.StartDate = DateTime.Now;
                    consumptionTo.StartUserID = long.Parse(userApproval.ID);
                    consumptionTo.ClientQuantity = consumptionFrom.ClientQuantity;
                    consumptionTo.CourtesyUserID = consumptionFrom.CourtesyUserID; //Copia o usuario liberador da companhia
                    

                    // Courtesy flag and limits go with the consumption only on whole-tab
                    // transfers; for example moving 2 of 5 items leaves the new destination
                    // without the source's limits.
                    if (request.ConsumptionItemIDs.Count() == 0) //Se é a transferencia da mesa inteira copia o limite da companhia tbm
                    {
                        consumptionTo.IsCourtesy = consumptionFrom.IsCourtesy;
                        consumptionTo.CourtesyLimit = consumptionFrom.CourtesyLimit;
                        consumptionTo.ConsumptionLimit = consumptionFrom.ConsumptionLimit;
                    }

                    new DataAccess.Consumption(transaction).InsertComsumption(consumptionTo);

                    // Links the destination tab to the new consumption by the ID read back after
                    // the insert, marking that tab as in use.
                    barTabTo.ConsumptionID = consumptionTo.ID;
                    new DataAccess.BarTab(transaction).UpdateBarTab(barTabTo);
                }

               if (consumptionTo.OperationID != null)
               {
                    return new TransferConsumptionItemsResponse
                    {
                       success = false,
                       HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                       ErrorInvalidBarTabTo =  true,
                        message = String.Format("Mesa/Comanda de destino ({0}) está em pagamento", request.BarTabNumberTo)
                    };
                }


                // Flattened list of the source's top-level items and all nested children, so a
                // child ID can also be requested directly.
                List<ConsumptionItem> allItems = GetConsumptionItemsWithChildren(consumptionFrom);
                int quantityItemsMoved = 0;
                foreach (var consumptionItem in allItems)
                {

                    // With an ID list, items not on it are skipped and not counted; with an empty
                    // list every item in the flattened list is processed.
                    if (request.ConsumptionItemIDs.Count() > 0 && !request.ConsumptionItemIDs.Contains(consumptionItem.ID))
                        continue;


                    // Counted before the skip below, so children that already went along with
                    // their parent still count toward the total checked at 1303.
                    quantityItemsMoved++;
                    // Children are repointed at 1285 on the same objects held in allItems, so when
                    // the loop later reaches them their ConsumptionID already equals the
                    // destination's and no second copy is made.
                    if (consumptionItem.ConsumptionID == consumptionTo.ID) //Filho já levado junto com o item pai
                        continue;
                    long consumptionItemFromID = consumptionItem.ID;

                    // A JSON round trip gives a deep copy, so the changes below do not alter the
                    // source item that is updated at the end of this iteration.
                    var itemTo = JsonHelper.Deserialize<ConsumptionItem>(JsonHelper.Serialize(consumptionItem));

                    // ID 0 makes InsertConsumptionItem create a new row instead of overwriting the
                    // source row.
                    itemTo.ID = 0;



                    // The copy keeps its cancelled state, but who cancelled it is cleared, so the
                    // destination shows no canceller.
                    itemTo.IsCanceled = consumptionItem.IsCanceled;
                    itemTo.CanceledUserID = null;
                    itemTo.CanceledUserName = null;



                    // The copy belongs to the destination and starts with no move history of its
                    // own.
                    itemTo.ConsumptionID = consumptionTo.ID;
                    itemTo.MovedToConsumptionID = null;
                    itemTo.MovedUserID = null;
                    itemTo.MovedUserName = null;
                    
                    if(itemTo.ItemEvents == null)
                    {
                        itemTo.ItemEvents = new List<ItemEvent>
                        {
                        };
                    }
                    // Records the transfer on the copy as an item event with both tab numbers, the
                    // reason and the approval user.
                    ItemEvent itemEvent = new ItemEvent();
                    // Convert.ToInt32 throws OverflowException for values above int.MaxValue, so
                    // tab numbers, user ID and reason ID must fit in an int here.
                    itemEvent.BarTabNumberFrom = Convert.ToInt32(request.BarTabNumberFrom);
                    itemEvent.BarTabNumberTo = Convert.ToInt32(request.BarTabNumberTo);
                    itemEvent.Name = request.Name;
                    itemEvent.Date = DateTime.Now;

                    itemEvent.UserID = Convert.ToInt32(request.UserID);
                    itemEvent.ReasonID = Convert.ToInt32(request.ReasonID);
                    

                    itemTo.ItemEvents.Add(itemEvent);



                    new DataAccess.ConsumptionItem(transaction).InsertConsumptionItem(itemTo);
                    // Direct children of the source row are moved to the destination and pointed
                    // at the new copy's ID, as set by the insert above, instead of being copied.
                    List<ConsumptionItem> thisChildrenConsumptionItems = allItems.Where(childConsumptionItem => childConsumptionItem.ParentConsumptionItemID == consumptionItemFromID).ToList();
                    foreach (var childConsumptionItem in thisChildrenConsumptionItems)
                    {
                        childConsumptionItem.ConsumptionID = consumptionTo.ID;
                        childConsumptionItem.ParentConsumptionItemID = itemTo.ID;
                        new DataAccess.ConsumptionItem(transaction).UpdateConsumptionItem(childConsumptionItem);

                    }




                    // The source row stays in place as a moved and cancelled record pointing at
                    // the destination consumption; since it is cancelled it no longer counts as an
                    // active item of the source.
                    consumptionItem.MovedToConsumptionID = consumptionTo.ID;
                    consumptionItem.MovedUserID = long.Parse(userApproval.ID);
                    consumptionItem.IsCanceled = true;
                    consumptionItem.CanceledUserID = long.Parse(userApproval.ID);
                    consumptionItem.CanceledUserName = null;
                    new DataAccess.ConsumptionItem(transaction).UpdateConsumptionItem(consumptionItem);

                }

                // Any requested ID not found in the source fails the transfer: IDs {10, 11, 99}
                // with only 10 and 11 present give 2 against 3, and this return leaves before
                // Commit is reached.
                if (request.ConsumptionItemIDs.Count() > 0 &&  request.ConsumptionItemIDs.Count() != quantityItemsMoved )
                {
                    return new TransferConsumptionItemsResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabTo = true,
                        message = String.Format("Foi solicitado mover {0} itens ({1}), no entando foram encontrados somente {2} itens dessa lista no Consumo de Origem", request.ConsumptionItemIDs.Count(), string.Join(",", request.ConsumptionItemIDs), quantityItemsMoved)
                    };
                }




                // Reloaded so that Items reflect the cancellations just written, which the
                // counting check below depends on.
                consumptionFrom = new DataAccess.Consumption(transaction).GetConsumptionByID(barTabFrom.ConsumptionID.Value);                

                consumptionFrom.BarTabNumber = request.BarTabNumberFrom.ToString();

                //Se ficar sem nenhum item, finaliza o consumo
                if(consumptionFrom.Items.Where(a => !a.IsCanceled).Count() == 0)
                {
                    // With every item cancelled, as after a whole-tab transfer, the source
                    // consumption is ended as cancelled by the approval user and its tab is freed
                    // for new orders.
                    consumptionFrom.EndDate = DateTime.Now;
                    consumptionFrom.EndUserID = long.Parse(userApproval.ID);
                    consumptionFrom.IsCanceled = true;
                    new DataAccess.Consumption(transaction).UpdateComsumption(consumptionFrom);

                    barTabFrom.ConsumptionID = null;
                    new DataAccess.BarTab(transaction).UpdateBarTab(barTabFrom);

                }

                // Commit covers the destination consumption, all copies, repointed children,
                // source updates and the possible closing of the source.
                transaction.Commit();

                response.success = true;
                response.ConsumptionFrom = consumptionFrom;
                response.ConsumptionTo = consumptionTo;

                return response;
            }

        }


        /// <summary>
        /// Cancels a tab's open consumption as a whole, refusing when it is in payment or its bill
        /// is printed, and frees the tab; the items themselves are left untouched.
        /// </summary>
        public CancelConsumptionResponse CancelConsumption(CancelConsumptionRequest request)
        {
            var response = new CancelConsumptionResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new CancelConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            if (request.BarTabNumber < 0)
            {
                return new CancelConsumptionResponse
                {
                    success = false,
                   HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                   ErrorInvalidBarTab = true,
                   message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                };

            }

            // Only an ApprovalUserID of exactly 0 is rejected here; other values are checked by
            // the GetUser lookup inside the transaction.
            if (request.ApprovalUserID == 0)
            {
                return new CancelConsumptionResponse
                {
                    success = false,
                   HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                   ErrorInvalidApprovalUser = true,
                   message = String.Format("Usuário de aprovação ({0}) inválido", request.ApprovalUserID)
                };

            }

            

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var barTab = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumber);
                if (barTab == null)
                {
                    return new CancelConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                    };

                }


                var userApproval = new DataAccess.User(transaction).GetUser(request.ApprovalUserID);
                if (userApproval == null)
                {
                    return new CancelConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidApprovalUser = true,
                        message = String.Format("Usuário de aprovação ({0}) inválido", request.ApprovalUserID)
                    };
                }


                // A ConsumptionID of 0 is treated the same as no consumption.
                if (barTab.ConsumptionID == null || barTab.ConsumptionID == 0)
                {
                    return new CancelConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Mesa/Comanda ({0}) não possui consumo", request.BarTabNumber)
                    };

                }

                var consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(barTab.ConsumptionID.Value);
                if (consumption == null)
                {
                    return new CancelConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Consumo {0} não encontrado", barTab.ConsumptionID.Value)
                    };

                }

                if (consumption.OperationID != null)
                {
                    return new CancelConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda {0} está em pagamento, não é possível cancelar", request.BarTabNumber)
                    };
                }

                if (consumption.BillPrintDate.HasValue)
                {
                    return new CancelConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda {0} já foi impressa, não é possível cancelar", request.BarTabNumber)
                    };
                }

                var orderDate = DateTime.Now;

                // The consumption is closed as cancelled, with end date and approver recorded, and
                // the tab number stored as text on it.
                consumption.IsCanceled = true;
                consumption.EndDate = orderDate;
                consumption.EndUserID = long.Parse(userApproval.ID);
                consumption.BarTabNumber = barTab.Number.ToString();
                new DataAccess.Consumption(transaction).UpdateComsumption(consumption);

                // Clearing the link is what frees the tab, and both writes are committed together.
                barTab.ConsumptionID = null;
                new DataAccess.BarTab(transaction).UpdateBarTab(barTab);

                transaction.Commit();

                response.success = true;
                response.BarTab = barTab;
                response.Consumption  = consumption;
            }

            return response;
        }


        /// <summary>
        /// Toggles the bill request on a tab's open consumption, updates client details and prints
        /// the bill to the consumption printers configured for the tab, or to printer 1 when none
        /// are configured.
        /// </summary>
        public RequestConsumptionBillResponse RequestConsumptionBill(RequestConsumptionBillRequest request)
        {
            var response = new RequestConsumptionBillResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new RequestConsumptionBillResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            if (request.BarTabNumber < 0)
            {
                return new RequestConsumptionBillResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                };

            }

            if (request.UserID == 0)
            {
                return new RequestConsumptionBillResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                };

            }


            // The CPF is reduced to its digits before validation, and the digits-only form is what
            // gets stored later on the consumption.
            if (!string.IsNullOrEmpty(request.ClientCpf)) {

                request.ClientCpf = Text.GetNumericCharacters(request.ClientCpf);
                if (!Validation.IsCpf(request.ClientCpf))
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidCpf = true,
                        message = String.Format("CPF ({0}) inválido", request.ClientCpf)
                    };
                }
            }

            // Same normalization for CNPJ: only digits are kept, then validated.
            if (!string.IsNullOrEmpty(request.ClientCnpj))
            {
                request.ClientCnpj = Text.GetNumericCharacters(request.ClientCnpj);
                if (!Validation.IsCnpj(request.ClientCnpj))
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidCnpj = true,
                        message = String.Format("CNPJ ({0}) inválido", request.ClientCnpj)
                    };
                }
            }


            
            // The email is trimmed before validation, so surrounding spaces do not cause a
            // rejection and are not stored.
            if (!string.IsNullOrEmpty(request.ClientEmail))
            {
                request.ClientEmail = request.ClientEmail.Trim();
                if (!Validation.IsValidEmail(request.ClientEmail))
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidEmail = true,
                        message = String.Format("E-mail ({0}) inválido", request.ClientEmail)
                    };
                }
            }






            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var barTab = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumber);
                if (barTab == null)
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                    };

                }


                var user = new DataAccess.User(transaction).GetUser(request.UserID);
                if (user == null)
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                    };
                }


                if (barTab.ConsumptionID == null || barTab.ConsumptionID == 0)
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Mesa/Comanda ({0}) não possui consumo", request.BarTabNumber)
                    };

                }

                var consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(barTab.ConsumptionID.Value);
                if (consumption == null)
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Consumo {0} não encontrado", barTab.ConsumptionID.Value)
                    };

                }

             

                // Requesting the bill is refused while the consumption is in payment or its bill
                // is printed.
                if (consumption.OperationID != null)
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda {0} está em pagamento, não é possível solicitar o fechamento novamente", request.BarTabNumber)
                    };
                }

                if (consumption.BillPrintDate.HasValue)
                {
                    return new RequestConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda {0} já foi impressa, não é possível solicitar o fechamento novamente", request.BarTabNumber)
                    };
                }

                var orderDate = DateTime.Now;

                // A second call removes the request instead of repeating it: null becomes now, and
                // a set date becomes null.
                if (consumption.BillRequestDate == null)
                {
                    consumption.BillRequestDate = orderDate;
                }
                else
                {
                    //Quando a conta já foi solicitada, remove a BillRequestDate
                    consumption.BillRequestDate = null;
                }
                
                List<int>  allPrinterNumbers = null;
                // Printer selection: the tab's consumption printers when configured; an empty
                // result falls back to printer 1 so the bill is always sent somewhere.
                allPrinterNumbers = new DataAccess.ConsumptionPrinter(transaction).ListConsumptionPrintersOfBarTab(request.BarTabNumber).Select(x => x.PrinterNumber).ToList();
                if (allPrinterNumbers == null)
                    allPrinterNumbers = new List<int>();

                if (allPrinterNumbers.Count() == 0)
                {
                    allPrinterNumbers.Add(1);
                }

                consumption.BillPrintDate = null;

                // Client fields are overwritten from the request, so fields left empty clear
                // stored values; ClientQuantity 0 or less keeps the stored count.
                consumption.ClientQuantity = request.ClientQuantity > 0 ? request.ClientQuantity : consumption.ClientQuantity;
                consumption.ClientName = request.ClientName;
                consumption.ClientCpf = request.ClientCpf;
                consumption.ClientCnpj = request.ClientCnpj;
                consumption.ClientEmail = request.ClientEmail;
                consumption.ClientAlias = request.ClientAlias;
                new DataAccess.Consumption(transaction).UpdateComsumption(consumption);

                // One print object is reused for every printer, with only PrinterNumber changed
                // per iteration; attendant carries the requesting user's name.
                var print = new BarTabConsumptionPrint
                {
                    Companies = new DataAccess.Company(transaction).ListCompanies(),
                    Consumption = consumption,
                    BarTabNumber = request.BarTabNumber,
                    OrderDate = orderDate,
                    ListItems = consumption.Items,
                    attendant = user.Name
                };

                // Bills are printed while the transaction is still open, and the bill prints
                // whether the request date was just set or just cleared; an exception from
                // PrintBarTab leaves before Commit.
                foreach (var printerNumber in allPrinterNumbers)
                {
                    print.PrinterNumber = printerNumber;
                    new PrinterBusiness().PrintBarTab(print);
                }

                transaction.Commit();

                response.success = true;
            }

            return response;
        }




        /// <summary>
        /// Clears the bill request of a tab's open consumption without printing, under the same
        /// in-payment and printed guards as requesting the bill.
        /// </summary>
        public ReopenConsumptionBillResponse ReopenConsumptionBill(ReopenConsumptionBillRequest request)
        {
            var response = new ReopenConsumptionBillResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new ReopenConsumptionBillResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            if (request.BarTabNumber < 0)
            {
                return new ReopenConsumptionBillResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                };

            }

            if (request.UserID == 0)
            {
                return new ReopenConsumptionBillResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                };

            }


            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var barTab = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumber);
                if (barTab == null)
                {
                    return new ReopenConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                    };

                }


                var user = new DataAccess.User(transaction).GetUser(request.UserID);
                if (user == null)
                {
                    return new ReopenConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                    };
                }


                if (barTab.ConsumptionID == null || barTab.ConsumptionID == 0)
                {
                    return new ReopenConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Mesa/Comanda ({0}) não possui consumo", request.BarTabNumber)
                    };

                }

                var consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(barTab.ConsumptionID.Value);
                if (consumption == null)
                {
                    return new ReopenConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Consumo {0} não encontrado", barTab.ConsumptionID.Value)
                    };
                }



                if (consumption.OperationID != null)
                {
                    return new ReopenConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda {0} está em pagamento, não é possível solicitar o fechamento novamente", request.BarTabNumber)
                    };
                }

                if (consumption.BillPrintDate.HasValue)
                {
                    return new ReopenConsumptionBillResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda {0} já foi impressa, não é possível solicitar o fechamento novamente", request.BarTabNumber)
                    };
                }

                var orderDate = DateTime.Now;

                // Only BillRequestDate changes; client data and BillPrintDate stay as stored.
                consumption.BillRequestDate = null;

                new DataAccess.Consumption(transaction).UpdateComsumption(consumption);

                transaction.Commit();

                response.success = true;
            }

            return response;
        }



        /// <summary>
        /// Marks a tab's open consumption as in payment by storing the request's OperationID, which
        /// blocks cancellation, transfers and bill requests until it is cleared or the consumption
        /// is closed.
        /// </summary>
        public SetConsumptionStatusInPaymentResponse SetConsumptionStatusInPayment(SetConsumptionStatusInPaymentRequest request)
        {
            var response = new SetConsumptionStatusInPaymentResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new SetConsumptionStatusInPaymentResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            if (request.BarTabNumber < 0)
            {
                return new SetConsumptionStatusInPaymentResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                };

            }

            if (request.UserID == 0)
            {
                return new SetConsumptionStatusInPaymentResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                };
            }


            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var barTab = new DataAccess.BarTab(transaction).GetBarTabByNumber(request.BarTabNumber);
                if (barTab == null)
                {
                    return new SetConsumptionStatusInPaymentResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = String.Format("Mesa/Comanda ({0}) inválida", request.BarTabNumber)
                    };

                }


                var user = new DataAccess.User(transaction).GetUser(request.UserID);
                if (user == null)
                {
                    return new SetConsumptionStatusInPaymentResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                    };
                }


                if (barTab.ConsumptionID == null || barTab.ConsumptionID == 0)
                {
                    return new SetConsumptionStatusInPaymentResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Mesa/Comanda ({0}) não possui consumo", request.BarTabNumber)
                    };

                }

                var consumption = new DataAccess.Consumption(transaction).GetConsumptionByID(barTab.ConsumptionID.Value);



                if (consumption == null)
                {
                    return new SetConsumptionStatusInPaymentResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Consumo {0} não encontrado", barTab.ConsumptionID.Value)
                    };
                }



                // A consumption already in payment is refused, so a second operation cannot claim
                // it.
                if (consumption.OperationID != null)
                {
                    return new SetConsumptionStatusInPaymentResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        message = String.Format("A conta da Mesa/Comanda {0} está em pagamento, não é possível solicitar o fechamento novamente", request.BarTabNumber)
                    };
                }

               

                var orderDate = DateTime.Now;
                // This is the only write: the consumption takes the caller's OperationID, and
                // BillPrintDate is not checked here.
                consumption.OperationID = request.OperationID;

                   

                new DataAccess.Consumption(transaction).UpdateComsumption(consumption);

                transaction.Commit();

                response.success = true;
            }

            return response;
        }



        /// <summary>
        /// Releases consumptions from payment: those found by OperationID plus, optionally, one
        /// given by ConsumptionID; each gets its OperationID and bill request cleared, then every
        /// tab's stored ConsumptionOperationID is cleared.
        /// </summary>
        public ClearConsumptionStatusInPaymentResponse ClearConsumptionStatusInPayment(ClearConsumptionStatusInPaymentRequest request)
        {
            var response = new ClearConsumptionStatusInPaymentResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {
                return new ClearConsumptionStatusInPaymentResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }


            // At least one of OperationID and ConsumptionID must be given; either alone is enough.
            if (string.IsNullOrEmpty(request.OperationID) && string.IsNullOrEmpty(request.ConsumptionID))
            {
                return new ClearConsumptionStatusInPaymentResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidOperation = true,
                    message = String.Format("Venda inválida (OperationID={0})", request.OperationID)
                };
            }


            if (request.ApprovalUserID == 0)
            {
                return new ClearConsumptionStatusInPaymentResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = String.Format("Usuário de solicitação ({0}) inválido", request.ApprovalUserID)
                };

            }

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var user = new DataAccess.User(transaction).GetUser(request.ApprovalUserID);
                if (user == null)
                {
                    return new ClearConsumptionStatusInPaymentResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = String.Format("Usuário de solicitação ({0}) inválido", request.ApprovalUserID)
                    };
                }


                List<Consumption> consumptions =  new DataAccess.Consumption(transaction).GetConsumptionsByOperationID(request.OperationID);


                // No match by OperationID and no ConsumptionID to fall back on is reported as
                // success with ErrorInvalidOperation set, so callers treat it as a no-op rather
                // than a failure.
                if (consumptions == null && string.IsNullOrEmpty(request.ConsumptionID))
                {
                    return new ClearConsumptionStatusInPaymentResponse
                    {
                        success = true,
                        ErrorInvalidOperation = true,
                        message = String.Format("Nenhum consumo aberto para essa venda (OperationID={0}). Isso foi ignorado!", request.OperationID)
                    };
                }

                if (consumptions == null)
                    consumptions = new List<Consumption>();

                // A ConsumptionID that does not parse as a number is ignored; a parsed one is
                // added only if found and not already in the list, so one consumption is never
                // updated twice.
                if (long.TryParse(request.ConsumptionID, out long consumptionID))
                {
                    var consumptionByID = new DataAccess.Consumption(transaction).GetConsumptionByID(consumptionID);
                    if (consumptionByID != null && !consumptions.Any(a => a.ID == consumptionByID.ID))
                        consumptions.Add(consumptionByID);
                }

                foreach(var consumption in consumptions)
                {
                    consumption.OperationID = null;
                    // The bill request is cleared along with the payment marker, so a released
                    // consumption goes back to plain open state.
                    consumption.BillRequestDate = null;

                    new DataAccess.Consumption(transaction).UpdateComsumption(consumption);
                }


                // Clears ConsumptionOperationID on every tab that has one, not only on tabs of the
                // consumptions released above; tabs without a value are not rewritten.
                var barTabDataLayer = new DataAccess.BarTab(transaction);
                var barTabs = barTabDataLayer.ListBarTabs();
                foreach (var barTab in barTabs)
                {
                    if (!string.IsNullOrEmpty(barTab.ConsumptionOperationID))
                    {
                        barTab.ConsumptionOperationID = null;
                        barTabDataLayer.UpdateBarTab(barTab);
                    }
                }

                var orderDate = DateTime.Now;

                transaction.Commit();
                response.success = true;
            }

            return response;
        }






        /// <summary>
        /// Sets or clears BillRequestDate and BillPrintDate on the consumption found by
        /// OperationID, using the current time for the fill options.
        /// </summary>
        public ChangeConsumptionBillDatesResponse ChangeConsumptionBillDates(ChangeConsumptionBillDatesRequest request)
        {
            var response = new ChangeConsumptionBillDatesResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new ChangeConsumptionBillDatesResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }

            if (string.IsNullOrEmpty(request.OperationID))
            {
                return new ChangeConsumptionBillDatesResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidOperation = true,
                    message = String.Format("Venda inválida (OperationID={0})", request.OperationID)
                };
            }

            if (request.UserID == 0)
            {
                return new ChangeConsumptionBillDatesResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                };
            }

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var user = new DataAccess.User(transaction).GetUser(request.UserID);
                if (user == null)
                {
                    return new ChangeConsumptionBillDatesResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                    };
                }

                // A missing consumption is reported as success with ErrorInvalidOperation set, the
                // same no-op convention as ClearConsumptionStatusInPayment.
                var consumption = new DataAccess.Consumption(transaction).GetConsumptionByOperationID(request.OperationID);

                if (consumption == null)
                {
                    return new ChangeConsumptionBillDatesResponse
                    {
                        success = true,
                        ErrorInvalidOperation = true,
                        message = String.Format("Nenhum consumo aberto para essa venda (OperationID={0}). Isso foi ignorado!", request.OperationID)
                    };
                }

                var orderDate = DateTime.Now;

                // Fill wins over Clear when both are set; with neither, the date is left
                // unchanged. The print date follows the same rule.
                if (request.FillRequestDate)
                    consumption.BillRequestDate = orderDate;
                else if (request.ClearRequestDate)
                    consumption.BillRequestDate = null;

                if (request.FillPrintDate)
                    consumption.BillPrintDate = orderDate;
                else if (request.ClearPrintDate)
                    consumption.BillPrintDate = null;

                new DataAccess.Consumption(transaction).UpdateComsumption(consumption);

                transaction.Commit();
                response.success = true;
            }

            return response;
        }





        /// <summary>
        /// Ends every consumption of a paid operation, recording end date and user, and frees the
        /// tabs that held them so they can be reused.
        /// </summary>
        public CloseConsumptionResponse CloseConsumption(CloseConsumptionRequest request)
        {
            var response = new CloseConsumptionResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new CloseConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }

            if (string.IsNullOrEmpty(request.OperationID))
            {
                return new CloseConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidOperation = true,
                    message = String.Format("Venda inválida (OperationID={0})", request.OperationID)
                };
            }

            if (request.UserID == 0)
            {
                return new CloseConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                };
            }

            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var user = new DataAccess.User(transaction).GetUser(request.UserID);
                if (user == null)
                {
                    return new CloseConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = String.Format("Usuário de solicitação ({0}) inválido", request.UserID)
                    };
                }

                var consumptions = new DataAccess.Consumption(transaction).GetListConsumptionByOperationID(request.OperationID);

                // A null list is reported as success with ErrorInvalidOperation set; an empty list
                // passes and the loop simply does nothing.
                if (consumptions == null)
                {
                    return new CloseConsumptionResponse
                    {
                        success = true,
                        ErrorInvalidOperation = true,
                        message = String.Format("Nenhum consumo aberto para essa venda (OperationID={0}). Isso foi ignorado!", request.OperationID)
                    };
                }

                var orderDate = DateTime.Now;

                for(var i = 0; i < consumptions.Count; i++)
                {
                    consumptions[i].EndDate = orderDate;
                    // All consumptions of the operation share one end timestamp and the closing
                    // user, whose string ID is parsed with long.Parse.
                    consumptions[i].EndUserID = long.Parse(user.ID);
                    new DataAccess.Consumption(transaction).UpdateComsumption(consumptions[i]);

                    // The tab is found through the consumption, and both the consumption link and
                    // the stored operation marker are cleared on it; a consumption with no tab is
                    // still closed.
                    var barTab = new DataAccess.BarTab(transaction).GetBarTabByConsumptionID(consumptions[i].ID);
                    if (barTab != null)
                    {
                        barTab.ConsumptionID = null;
                        barTab.ConsumptionOperationID = null;
                        new DataAccess.BarTab(transaction).UpdateBarTab(barTab);
                    }
                }

                transaction.Commit();
                response.success = true;
            }

            return response;
        }




        /// <summary>
        /// Same lookup and name filling as GetConsumption, but keyed by OperationID and adding the
        /// tab number on the consumption.
        /// </summary>
        public GetConsumptionResponse GetConsumptionByOperationID(GetConsumptionByOperationIDRequest request)
        {

            var response = new GetConsumptionResponse
            {
                success = true,
                message = "OK"
            };

            var databaseFile = new DataAccess.DatabaseFile(databaseConfig);

            var exists = databaseFile.CheckIfDatabaseFileExists();

            if (!exists)
            {

                return new GetConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            }



            // An empty OperationID is rejected before any transaction is opened.
            if (string.IsNullOrEmpty(request.OperationID))
            {
                return new GetConsumptionResponse
                {
                    success = false,
                    HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                    ErrorInvalidConsumption = true,
                    message = String.Format("Consumo não encontrado (OperationID={0})", request.OperationID)
                };

            }



            using (var transaction = new DatabaseTransaction(databaseConfig))
            {


                var consumption = new DataAccess.Consumption(transaction).GetConsumptionByOperationID(request.OperationID);
                if (consumption == null)
                {
                    return new GetConsumptionResponse
                    {
                        success = false,
                        HttpStatusCode = System.Net.HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = String.Format("Consumo não encontrado (OperationID={0})", request.OperationID)
                    };
                }



                // The tab number is looked up through the consumption's ID and stored as text on
                // the returned consumption.
                consumption.BarTabNumber = new DataAccess.BarTab(transaction).GetBarTabByConsumptionID(consumption.ID).Number.ToString();


                //Adiciona o nome dos usuarios
                List<long> itemIDs = consumption.Items.Select(a => long.Parse(a.ItemID)).Distinct().ToList();
                List<Item> items = new DataAccess.Item(transaction).ListItems(itemIDs);


                // Unlike GetConsumption, StartUserID is not gathered, so StartUserName is not
                // filled in by this method.
                List<long> userIDs = consumption.Items.Select(a => a.UserID).ToList();
                userIDs.AddRange(consumption.Items.Select(a => a.AttendantUserID).Distinct().ToList());
                userIDs.AddRange(consumption.Items.Where(a => a.MovedUserID.HasValue).Select(a => a.MovedUserID.Value).Distinct().ToList());
                userIDs.AddRange(consumption.Items.Where(a => a.CanceledUserID.HasValue).Select(a => a.CanceledUserID.Value).Distinct().ToList());
                userIDs = userIDs.Distinct().ToList();

                List<User> users = new DataAccess.User(transaction).ListUsers(userIDs);

                // Same per-item resolution as GetConsumption: UserName is left as loaded when the
                // user is missing, while attendant, moved and cancelled names fall back to the ID
                // text.
                foreach (var consumptionItem in consumption.Items)
                {
                    User user = users.FirstOrDefault(a => a.ID == consumptionItem.UserID.ToString());
                    if (user != null)
                        consumptionItem.UserName = user.Name;

                    User userAttendant = users.FirstOrDefault(a => a.ID == consumptionItem.AttendantUserID.ToString());
                    if (userAttendant != null)
                        consumptionItem.AttendantUserName = userAttendant.Name;
                    else
                        consumptionItem.AttendantUserName = String.Format("Usuário: {0}", consumptionItem.AttendantUserID);

                    if (consumptionItem.MovedUserID.HasValue)
                    {
                        User userMoved = users.FirstOrDefault(a => a.ID == consumptionItem.MovedUserID.Value.ToString());
                        if (userMoved != null)
                            consumptionItem.MovedUserName = userMoved.Name;
                        else
                            consumptionItem.MovedUserName = String.Format("Usuário: {0}", consumptionItem.MovedUserID.Value);
                    }

                    if (consumptionItem.CanceledUserID.HasValue)
                    {

                        User userCanceled = users.FirstOrDefault(a => a.ID == consumptionItem.CanceledUserID.Value.ToString());
                        if (userCanceled != null)
                            consumptionItem.CanceledUserName = userCanceled.Name;
                        else
                            consumptionItem.CanceledUserName = String.Format("Usuário: {0}", consumptionItem.CanceledUserID.Value);

                    }


                    //Adiciona o nome do item
                    Item item = items.FirstOrDefault(a => a.ID == consumptionItem.ItemID.ToString());
                    if (item != null)
                    {
                        consumptionItem.ItemBarcode = item.Barcode;
                        consumptionItem.ItemName = item.Name;
                    }

                }



                response.Consumption = consumption;

                transaction.Commit();
            }

            return response;
        }


        /// <summary>
        /// Insere ou atualiza os itens filhos de um item
        /// </summary>
        private List<ConsumptionItem> InsertChildrenConsumptionItems(DatabaseTransaction transaction, ConsumptionItem parentConsumptionItem, List<ConsumptionItem> childrenConsumptionItems)
        {
            

            // Both guards require the parent to be saved already, so callers must insert the
            // parent before its children.
            if (parentConsumptionItem.ConsumptionID == 0)
                throw new InvalidOperationException("Não é possível salvar itens filhos de um item que pertence a um consumo que ainda não foi salvo!");

            if (parentConsumptionItem.ID == 0)
                throw new InvalidOperationException("Não é possível salvar itens filhos de um item que ainda não foi salvo!");


            // Children without an ID are inserted with the parent's consumption, users and link,
            // while those that have one are only updated; grandchildren of a child are not handled
            // here.
            foreach (var childConsumptionItem in childrenConsumptionItems)
            {
                if (childConsumptionItem.ID == 0)
                {
                    // New children copy the parent's consumption, user and attendant, so a child
                    // always belongs to the same consumption and people as its parent.
                    childConsumptionItem.ParentConsumptionItemID = parentConsumptionItem.ID;

                    childConsumptionItem.ConsumptionID = parentConsumptionItem.ConsumptionID;
                    childConsumptionItem.UserID = parentConsumptionItem.UserID;
                    childConsumptionItem.UserName = parentConsumptionItem.UserName;
                    childConsumptionItem.AttendantUserID = parentConsumptionItem.AttendantUserID;
                    childConsumptionItem.AttendantUserName = parentConsumptionItem.AttendantUserName;
                    childConsumptionItem.IsNew = true;
                    // Each child gets its own current time rather than the parent's order date.
                    childConsumptionItem.Date = DateTime.Now;

                    // Unlike the parent insert in SendConsumption, the new ID is taken from the
                    // insert's return value and stored on the child.
                    childConsumptionItem.ID = new DataAccess.ConsumptionItem(transaction).InsertConsumptionItem(childConsumptionItem);
                }
                else
                {
                    new DataAccess.ConsumptionItem(transaction).UpdateConsumptionItem(childConsumptionItem);
                }
            }

            // The same list instance passed in is returned, now holding the IDs of inserted
            // children.
            return childrenConsumptionItems;
        }

        /// <summary>
        /// Flattens a consumption into its top-level items followed by all their descendants; each
        /// item object appears once and the original objects are returned, not copies.
        /// </summary>
        private List<ConsumptionItem> GetConsumptionItemsWithChildren(Consumption consumption)
        {
            var allItems = new List<ConsumptionItem>();
            allItems.AddRange(consumption.Items);

            foreach (ConsumptionItem consumptionItem in consumption.Items)
            {
                allItems.AddRange(GetAllChildrenConsumptionItems(consumptionItem));
            }

            return allItems;
        }

        /// <summary>
        /// Collects every descendant of one item. For a parent P with child C and grandchild G, the
        /// result is G first, then G's own descendants, then C, so deeper items come before their
        /// parents.
        /// </summary>
        private List<ConsumptionItem> GetAllChildrenConsumptionItems(ConsumptionItem consumptionItem)
        {
            var allItems = new List<ConsumptionItem>();

            if (consumptionItem.ChildrenConsumptionItems == null || consumptionItem.ChildrenConsumptionItems.Count == 0)
                return allItems;

            foreach (var childConsumptionItem in consumptionItem.ChildrenConsumptionItems)
            {
                // Grandchildren are handled here and their deeper levels through the recursive
                // call, so the child itself is never passed back into this method.
                if (childConsumptionItem.ChildrenConsumptionItems != null && childConsumptionItem.ChildrenConsumptionItems.Count > 0)
                {
                    foreach (ConsumptionItem grandchildConsumptionItem in childConsumptionItem.ChildrenConsumptionItems)
                    {
                        allItems.Add(grandchildConsumptionItem);
                        allItems.AddRange(GetAllChildrenConsumptionItems(grandchildConsumptionItem));
                    }
                }

                // The child is added after its descendants; a child without children is added
                // directly.
                allItems.Add(childConsumptionItem);
            }


            return allItems;

        }

    }
}
