/*
 * Serves the bar-tab operations of a desktop point of sale against a local database file: each
 * public method takes a request object and returns a response with success, message, HTTP status
 * and error flags. Every public method checks that the database file exists, directly or through
 * TransferConsumptionItems, and answers with SyncRequired when it is missing. Most then validate
 * request numbers, open one DatabaseTransaction, do all reads and writes through DataAccess
 * classes bound to it, and call Commit at the end, so an early return inside the using block skips
 * Commit. A bar tab is linked to its open Consumption through ConsumptionID, and a set
 * Consumption.OperationID or BillPrintDate locks that consumption against most changes. The
 * private helpers at the end save and flatten nested child items for SendConsumption and
 * TransferConsumptionItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CyraRel.Models;
using RalsaZo.Business;
using RalsaZo.Models;
using RalsaZo.Models.Sync;
using RalsaZo.Library.Sat;
using RalsaZo.Library;
using RalsaZo.Models.Sat;
using RalsaZo.Library.Peripherals;
using RalsaZo.Utils;
using DatabaseFile = CyraRel.DataAccess.DatabaseFile;

namespace CyraRel.BusinessDesktop
{
    /// <summary>
    /// Holds no state besides its two fields, so calls do not depend on each other; an instance
    /// only needs the DatabaseConfig that points at the local database.
    /// </summary>
    public class BarTab
    {
        /// <summary>
        /// Connection settings handed to every DatabaseFile and DatabaseTransaction this class
        /// creates; set once in the constructor and never changed.
        /// </summary>
        DatabaseConfig databaseConfig;
        /// <summary>
        /// Read once per instance when it is created; only its ERROR_SYNC_FULL_REQUIRED text is
        /// used, as the message of every missing-database response.
        /// </summary>
        AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        public BarTab(DatabaseConfig databaseConfig)
        {
            this.databaseConfig = databaseConfig;
        }

        /// <summary>
        /// Returns the lookup data a client needs for the bar-tab screens: companies, items,
        /// categories and notes, buttons and their printer mappings, grids and bar tabs. The
        /// request parameter is not read.
        /// </summary>
        public GetBarTabDataResponse GetBarTabData(GetBarTabDataRequest request)
        {
            // Checked before any transaction is opened; a missing file yields BadRequest with
            // SyncRequired set, which tells the caller a full sync has to run before anything else
            // can work.
            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);

            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new GetBarTabDataResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            GetBarTabDataResponse response = new GetBarTabDataResponse()
            {
                success = true,
                message = "OK",
            };

            // All lists are read through the same transaction; nothing is written here, yet Commit
            // is still called before the response is returned.
            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                response.Companies = new DataAccess.Company(transaction)
                    .ListCompanies();

                response.ItemCategories = new DataAccess.ItemCategory(transaction)
                    .ListItemCategories();

                response.ItemCategoryNotes = new DataAccess.ItemCategoryNote(transaction)
                    .ListItemCategoryNotes();

                response.Items = new DataAccess.Item(transaction)
                    .ListItems();


                response.ButtonGroups = new DataAccess.ButtonGroup(transaction)
                    .ListButtonGroups();

                response.Buttons = new DataAccess.Button(transaction)
                    .ListButtons();

                response.ButtonItems = new DataAccess.ButtonItem(transaction)
                    .ListButtonItems();

                response.ButtonGroupPrinters = new DataAccess.ButtonGroupPrinter(transaction)
                    .ListButtonGroupPrinters();

                response.ButtonItemComboPrinters = new DataAccess.ButtonItemComboPrinter(transaction)
                    .ListButtonItemComboPrinters();

                response.ButtonComboItemPrinters = new DataAccess.ButtonComboItemPrinter(transaction)
                    .ListButtonComboItemPrinters();

                // BarTabChangeReasonList may be absent from the local database; a null table
                // structure is taken as absent, and the response then carries null instead of an
                // empty list, so clients have to handle both.
                TableStructure BarTabChangeReasonTable = new DataAccess.Database(transaction).GetTableStructure("BarTabChangeReasonList");
                if (BarTabChangeReasonTable != null)
                {
                    response.BarTabChangeReason = new DataAccess.BarTabChangeReason(transaction)
                    .ListBarTabChangeReason();
                }
                else
                {
                    response.BarTabChangeReason = null;
                }

                // The same optional-table guard applies to BarTabPrinters: without the table,
                // BarTabPrinters stays null and is never queried.
                TableStructure BarTabChangeReportTable = new DataAccess.Database(transaction).GetTableStructure("BarTabPrinters");
                if (BarTabChangeReportTable != null)
                {
                    response.BarTabPrinters = new DataAccess.BarTabPrinter(transaction)
                    .ListBarTabPrinters();
                }
                else
                {
                    response.BarTabPrinters = null;
                }

                response.Grids = new DataAccess.Grid(transaction)
                    .ListGrids();


                response.BarTabs = new DataAccess.BarTab(transaction)
                    .ListBarTabs();

                #region Null fields
                // ConsumptionOperationID is cleared on every returned bar tab, so this response
                // never carries that value; only the in-memory objects change and nothing is
                // written back.
                response.BarTabs.ForEach(a => a.ConsumptionOperationID = null);
                #endregion

                transaction.Commit();
            }

            return response;
        }

        /// <summary>
        /// Validates an attendant number and a bar tab number together and, when both exist,
        /// returns their IDs and names plus the tab's open consumption details. The attendant is
        /// checked first, so a request with both wrong reports only the attendant error.
        /// </summary>
        public CheckBarTabNumberAndAttendantUserNumberResponse CheckBarTabNumberAndAttendantUserNumber(CheckBarTabNumberAndAttendantUserNumberRequest request)
        {
            CheckBarTabNumberAndAttendantUserNumberResponse response = new CheckBarTabNumberAndAttendantUserNumberResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);

            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new CheckBarTabNumberAndAttendantUserNumberResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                User attendantUser = new DataAccess.User(transaction)
                    .GetUserByNumber(request.AttendantUserNumber);

                if(attendantUser == null)
                {
                    return new CheckBarTabNumberAndAttendantUserNumberResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorAttendantUserInvalid = true,
                        message = $"Garçom/Atendente {request.AttendantUserNumber} não encontrado.",
                    };
                }

                // User.ID is held as a string and parsed to long for the response.
                response.AttendantUserID = long.Parse(attendantUser.ID);
                response.AttendantUserNumber = attendantUser.Number;
                response.AttendantUserName = attendantUser.Name;
                

                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumber);

                if(barTab == null)
                {
                    return new CheckBarTabNumberAndAttendantUserNumberResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorBarTabInvalid = true,
                        message = $"Mesa/Comanda {request.BarTabNumber} não encontrada",
                    };
                }

                // GetValueOrDefault turns a free tab's null ConsumptionID into 0, which is both
                // what the response reports and what the check below uses to skip the lookup.
                // Example: a tab with ConsumptionID null yields ConsumptionID 0 and no bill, block
                // or client fields.
                long consumptionID = barTab.ConsumptionID.GetValueOrDefault();
                response.BarTabID = long.Parse(barTab.ID);
                response.BarTabNumber = barTab.Number;
                response.ConsumptionID = consumptionID;
                // Kept null unless a consumption row is found, so a free tab or a missing row
                // returns no OperationID.
                response.ConsumptionOperationID = null;

                if (consumptionID != 0)
                {
                    Consumption consumption = new DataAccess.Consumption(transaction)
                        .GetConsumptionByID(consumptionID);

                    // If the tab points at a consumption row that does not exist, the method still
                    // succeeds and returns the ID taken from the tab, with the bill, block and
                    // client fields left unset.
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

                transaction.Commit();
            }

            return response;
        }

        /// <summary>
        /// Looks up an attendant by short password and returns the matching user's ID, number and
        /// name; the method only reads.
        /// </summary>
        public CheckAttendantShortPasswordResponse CheckAttendantShortPassword(CheckAttendantShortPasswordRequest request)
        {
            CheckAttendantShortPasswordResponse response = new CheckAttendantShortPasswordResponse()
            {
                success = true,
                message = "OK",
            };

            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);

            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new CheckAttendantShortPasswordResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                User attendantUser = new DataAccess.User(transaction)
                    .GetUserByShortPassword(request.ShortPassword);

                // The failure text points to syncing, since the lookup runs against the local
                // database file and sees only users already copied into it.
                if (attendantUser == null)
                {
                    return new CheckAttendantShortPasswordResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorAttendantUserInvalid = true,
                        message = $"Nenhum Garçom/Atendente encontrado com a senha informada. Se o usuário foi criado recentemente ou a senha foi alterada é necessário sincronizar o PDV que tem o CyraRel instalado",
                    };
                }

                response.AttendantUserID = long.Parse(attendantUser.ID);
                response.AttendantUserNumber = attendantUser.Number;
                response.AttendantUserName = attendantUser.Name;


                transaction.Commit();
            }

            return response;
        }


        /// <summary>
        /// Loads one consumption by ID and fills in display fields on it and its items: user,
        /// attendant, mover and canceller names, plus item name and barcode. Items and users are
        /// fetched in one batched query each and matched in memory instead of one query per line.
        /// </summary>
        public GetConsumptionResponse GetConsumption(GetConsumptionRequest request)
        {
            GetConsumptionResponse response = new GetConsumptionResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);

            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new GetConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            // IDs below 1 are rejected before any transaction opens, with the same message as a
            // consumption that is not found, so callers cannot tell a bad ID from a missing row.
            if (request.ConsumptionID < 1)
            {
                return new GetConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidConsumption = true,
                    message = $"Consumo não encontrado (ID={request.ConsumptionID})",
                };
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                Consumption consumption = new DataAccess.Consumption(transaction)
                    .GetConsumptionByID(request.ConsumptionID);

                if (consumption == null)
                {
                    return new GetConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Consumo não encontrado (ID={request.ConsumptionID})",
                    };
                }

                // ItemID is a string on ConsumptionItem and is parsed to long for the batch
                // lookup; Distinct keeps one entry per product, so ten lines of the same item make
                // one ID.
                List<long> itemIDs = consumption.Items
                    .Select(a => long.Parse(a.ItemID))
                    .Distinct()
                    .ToList();

                List<Item> items = new DataAccess.Item(transaction)
                    .ListItems(itemIDs);


                // Collects every user ID any line or the consumption refers to: the ordering user,
                // attendant, mover and canceller of each line, and the starting user. The Distinct
                // at the end produces the list actually queried. Example: lines with users 4, 4, 7
                // and attendant 7 give the query list 4, 7.
                List<long> userIDs = consumption.Items
                    .Select(a => a.UserID)
                    .ToList();

                userIDs.AddRange(consumption.Items
                    .Select(a => a.AttendantUserID)
                    .Distinct()
                    .ToList());

                userIDs.AddRange(consumption.Items
                    .Where(a => a.MovedUserID.HasValue)
                    .Select(a => a.MovedUserID.Value)
                    .Distinct()
                    .ToList());

                userIDs.AddRange(consumption.Items
                    .Where(a => a.CanceledUserID.HasValue)
                    .Select(a => a.CanceledUserID.Value)
                    .Distinct()
                    .ToList());


                userIDs.Add(consumption.StartUserID);

                userIDs = userIDs.Distinct().ToList();

                List<User> users = new DataAccess.User(transaction)
                    .ListUsers(userIDs);

                // StartUserName stays null when the starting user is not in the local user table,
                // through the null-conditional access.
                consumption.StartUserName = users.FirstOrDefault(a => a.ID == consumption.StartUserID.ToString())?.Name;


                foreach (ConsumptionItem consumptionItem in consumption.Items)
                {
                    // User.ID is a string, so each numeric ID is compared through ToString. When
                    // no user matches, UserName keeps whatever the line already had, while
                    // attendant, mover and canceller names fall back to a label with the raw ID.
                    User user = users.FirstOrDefault(a => a.ID == consumptionItem.UserID.ToString());

                    if (user != null)
                        consumptionItem.UserName = user.Name;

                    // Example: attendant ID 12 with no local user gives AttendantUserName
                    // "Usuário: 12".
                    User attendant = users.FirstOrDefault(a => a.ID == consumptionItem.AttendantUserID.ToString());
                    if (attendant != null)
                        consumptionItem.AttendantUserName = attendant.Name;
                    else
                        consumptionItem.AttendantUserName = $"Usuário: {consumptionItem.AttendantUserID}";

                    // Mover and canceller names are only set on lines that carry those IDs; other
                    // lines keep their existing values in those fields.
                    if (consumptionItem.MovedUserID.HasValue)
                    {
                        User movedUser = users.FirstOrDefault(a => a.ID == consumptionItem.MovedUserID.Value.ToString());
                        if (movedUser != null)
                            consumptionItem.MovedUserName = movedUser.Name;
                        else
                            consumptionItem.MovedUserName = $"Usuário: {consumptionItem.MovedUserID.Value}";
                    }

                    if (consumptionItem.CanceledUserID.HasValue)
                    {
                        User canceledUser = users.FirstOrDefault(a => a.ID == consumptionItem.CanceledUserID.Value.ToString());
                        if (canceledUser != null)
                            consumptionItem.CanceledUserName = canceledUser.Name;
                        else
                            consumptionItem.CanceledUserName = $"Usuário: {consumptionItem.CanceledUserID.Value}";
                    }

                    // Name and barcode from the catalogue overwrite the values stored on the line
                    // only when the item still exists; otherwise the stored values remain.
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
        /// Lists every bar tab with its open consumption attached, plus counts of free and occupied
        /// tabs. Each occupied tab costs one extra GetConsumptionByID call inside the shared
        /// transaction.
        /// </summary>
        public ListBarTabResponse ListBarTab(ListBarTabRequest request)
        {
            ListBarTabResponse response = new ListBarTabResponse()
            {
                success = true,
                message = "OK",
            };

            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);


            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new ListBarTabResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {

                List<RalsaZo.Models.Sync.BarTab> listBarTab = new DataAccess.BarTab(transaction)
                    .ListBarTabs();

                foreach (RalsaZo.Models.Sync.BarTab barTab in listBarTab)
                {
                    // A tab whose ConsumptionID points to a missing row gets a null Consumption
                    // but still counts as in use below, because the counts look only at
                    // ConsumptionID.
                    if (barTab.ConsumptionID.HasValue)
                        barTab.Consumption = new DataAccess.Consumption(transaction)
                            .GetConsumptionByID(barTab.ConsumptionID.Value);
                }


                // TotalQuantity always equals AvailableQuantity plus InUseQuantity, since both
                // split on ConsumptionID.HasValue. Example: 10 tabs with 3 holding a ConsumptionID
                // give 10, 7 and 3.
                response.TotalQuantity = listBarTab.Count();
                response.AvailableQuantity = listBarTab.Where(a => !a.ConsumptionID.HasValue).Count();
                response.InUseQuantity = listBarTab.Where(a => a.ConsumptionID.HasValue).Count();
                response.BarTabs = listBarTab;


                transaction.Commit();
            }

            return response;
        }

        /// <summary>
        /// Returns one bar tab by number and, when it is occupied, its consumption with the
        /// starting user's name filled in.
        /// </summary>
        public GetBarTabResponse GetBarTab(GetBarTabRequest request)
        {
            GetBarTabResponse response = new GetBarTabResponse()
            {
                success = true,
                message = "OK",
            };

            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);


            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new GetBarTabResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            // Only numbers below 0 are rejected here; 0 passes and is looked up like any other
            // number.
            if (request.BarTabNumber < 0)
            {
                return new GetBarTabResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = $"Comanda/Mesa {request.BarTabNumber} não cadastrada",
                };
            }

            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {

                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new GetBarTabResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = $"Comanda/Mesa {request.BarTabNumber} não cadastrada",
                    };
                }

                response.BarTab = barTab;

                if (barTab.ConsumptionID.HasValue)
                {
                    Consumption consumption = new DataAccess.Consumption(transaction)
                        .GetConsumptionByID(barTab.ConsumptionID.Value);


                    // An occupied tab whose consumption row is missing is a failure here, while
                    // CheckBarTabNumberAndAttendantUserNumber succeeds in that same situation.
                    if (consumption == null)
                    {
                        return new GetBarTabResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            message = $"Consumo ID {barTab.ConsumptionID.Value} na Mesa/Comanda {request.BarTabNumber} não encontrado",
                        };
                    }

                    // StartUserID of 0 or below skips the lookup and leaves StartUserName unset;
                    // the one-element list exists because ListUsers takes a list.
                    if (consumption.StartUserID > 0)
                    {
                        List<long> userIDs = new List<long>();
                        userIDs.Add(consumption.StartUserID);

                        List<User> users = new DataAccess.User(transaction).ListUsers(userIDs);
                        User user = users.FirstOrDefault(a => a.ID == consumption.StartUserID.ToString());
                        if (user != null)
                        {
                            consumption.StartUserName = user.Name;
                            // StartUserID is replaced by the user's OperatorID, or by 1 when the
                            // user has none, so callers of this method get an operator ID in that
                            // field rather than the stored user ID. The change is in memory only;
                            // when the user is not found the stored ID remains.
                            consumption.StartUserID = user.OperatorID.HasValue ? user.OperatorID.Value : 1;
                        }
                    }




                    response.Consumption = consumption;
                }

                transaction.Commit();
            }

            return response;
        }

        /// <summary>
        /// Adds or updates lines on a bar tab's consumption, creating the consumption when the tab
        /// is free, then optionally prints the new lines grouped by printer. Validation runs in
        /// order: tab number, user ID and attendant ID as numbers, then the same three looked up in
        /// the database. Commit comes before any printing, so a failure while printing happens
        /// after the order is saved.
        /// </summary>
        public SendConsumptionResponse SendConsumption(SendConsumptionRequest request)
        {
            SendConsumptionResponse response = new SendConsumptionResponse()
            {
                success = true,
                message = "OK",
            };

            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);


            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new SendConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            if (request.BarTabNumber < 0)
            {
                return new SendConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = $"Mesa/Comanda Número={request.BarTabNumber} não encontrada",
                };
            }

            // UserID becomes each new line's UserID, and AttendantUserID becomes each new line's
            // AttendantUserID and, for a new consumption, its StartUserID.
            if (request.UserID < 1)
            {
                return new SendConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = $"Usuário ID={request.UserID} não encontrada",
                };
            }


            if (request.AttendantUserID < 1)
            {
                return new SendConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidAttendant = true,
                    message = $"Atendente ID={request.AttendantUserID} não encontrada",
                };
            }




            List<ConsumptionItem> consumptionItems = new List<ConsumptionItem>();
            List<ItemCategoryNote> itemCategoryNotes = new List<ItemCategoryNote>();

            // One timestamp, taken before the transaction, is reused as the new consumption's
            // start date, every new top-level line's Date and the print order date, so all of them
            // match exactly.
            DateTime orderDate = DateTime.Now;

            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new SendConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = $"Mesa/Comanda Número={request.BarTabNumber} não encontrada",
                    };
                }


                User user = new DataAccess.User(transaction)
                    .GetUser(request.UserID);

                if (user == null)
                {
                    return new SendConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = $"Usuário ID={request.UserID} não encontrada",
                    };
                }


                User startUser = new DataAccess.User(transaction).GetUser(request.AttendantUserID);

                if (startUser == null)
                {
                    return new SendConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidAttendant = true,
                        message = $"Atendente ID={request.AttendantUserID} não encontrada",
                    };
                }


                // Category notes are read on every call but only used when lines are printed after
                // the commit.
                itemCategoryNotes = new DataAccess.ItemCategoryNote(transaction)
                    .ListItemCategoryNotes();

                List<int> printerNumbers = null;

                if (request.PrintConsumptionItems)
                    printerNumbers = new DataAccess.BarTabPrinter(transaction)
                    .ListBarTabPrintersOfBarTab(request.BarTabNumber)
                    .Select(x => x.PrinterNumber)
                    .ToList();

                Consumption consumption = null;

                // A free tab, with no ConsumptionID, gets a new consumption built from the
                // request; an occupied tab has its existing consumption loaded and changed.
                if (barTab.ConsumptionID == null)
                {
                    #region Insere um novo consumo
                    // ID starts at 0; the tab is then linked through consumption.ID and every
                    // inserted line copies it, so both rely on InsertComsumption having filled
                    // that ID in.
                    consumption = new Consumption();
                    consumption.ID = 0;
                    consumption.StartDate = orderDate;
                    consumption.StartUserID = request.AttendantUserID;
                    consumption.IsCanceled = false;
                    // ClientQuantity defaults to 1 when the request gives 0 or a negative number.
                    // Example: 0 becomes 1, 4 stays 4.
                    consumption.ClientQuantity = new Nullable<long>(request.ClientQuantity > 0 ? request.ClientQuantity : 1);
                    // The request's own list object is assigned, so changes made to request lines
                    // during insertion below are visible through consumption.Items and the
                    // returned response.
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
                    // When a Client object is sent, its CPF, CNPJ, name and e-mail replace the
                    // loose client fields copied just above; ClientAlias is not taken from it.
                    if (request.Client != null)
                    {
                        consumption.Client = request.Client;
                        consumption.ClientCpf = consumption.Client.CPF;
                        consumption.ClientCnpj = consumption.Client.CNPJ;
                        consumption.ClientName = consumption.Client.Name;
                        consumption.ClientEmail = consumption.Client.Email;
                    }

                    if (request.CourtesyLimit.HasValue)
                        consumption.CourtesyLimit = request.CourtesyLimit.Value;

                    if (request.BillRequestDate != null)
                        consumption.BillRequestDate = new Nullable<DateTime>(request.BillRequestDate.Value);

                    consumption.CourtesyUserID = request.CourtesyUserID;
                    consumption.ConsumptionLimit = request.ConsumptionLimit;
                    // The consumption stores the tab number as a string.
                    consumption.BarTabNumber = request.BarTabNumber.ToString();




                    new DataAccess.Consumption(transaction)
                        .InsertComsumption(consumption);

                    // Linking the tab to the new consumption is what makes the tab count as
                    // occupied for ListBarTab, GetBarTab and the other methods here.
                    barTab.ConsumptionID = new Nullable<long>(consumption.ID);

                    new DataAccess.BarTab(transaction)
                        .UpdateBarTab(barTab);

                    #endregion
                }
                else
                {
                    #region Altera Consumo já existente

                    // The existing consumption is loaded before the checks so the OperationID
                    // reset below can run before the in-payment check.
                    consumption = new DataAccess.Consumption(transaction)
                        .GetConsumptionByID(barTab.ConsumptionID.Value);


                    // *** Zerando historicamente a OperationID
                    if (request.OperationID == null && consumption != null)
                        consumption.OperationID = null;


                    if (consumption == null)
                    {
                        return new SendConsumptionResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            message = $"Consumo (ConsumptionID={barTab.ConsumptionID.Value}) da Mesa/Comanda {request.BarTabNumber} não encontrado",
                        };
                    }


                    // Because of the reset above, this refusal only triggers when the request
                    // itself carries an OperationID and the stored consumption also has one; a
                    // request without OperationID always passes this check.
                    if (consumption.OperationID != null)
                    {
                        return new SendConsumptionResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            message = $"A conta da Mesa/Comanda {request.BarTabNumber} está em pagamento, não é possível adicionar mais itens",
                        };
                    }


                    // A consumption whose bill was already printed accepts no more changes,
                    // whatever the request sends.
                    if (consumption.BillPrintDate != null)
                    {
                        return new SendConsumptionResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            message = $"A conta da Mesa/Comanda {request.BarTabNumber} já foi impressa, não é possível adicionar mais itens",
                        };
                    }


                    // The client fields are always overwritten from the request, even with nulls,
                    // so an update that omits them clears stored client data. ClientQuantity is
                    // the exception: 0 or less keeps the stored value.
                    if (request.Client != null)
                        consumption.Client = request.Client;

                    consumption.ClientCpf = request.ClientCpf;
                    consumption.ClientCnpj = request.ClientCnpj;
                    consumption.ClientName = request.ClientName;
                    consumption.ClientAlias = request.ClientAlias;
                    consumption.ClientEmail = request.ClientEmail;
                    consumption.ClientQuantity = request.ClientQuantity > 0 ? new Nullable<long>(request.ClientQuantity) : consumption.ClientQuantity;

                    // A sent Client object then overrides CPF, CNPJ, name and e-mail, as in the
                    // new-consumption branch.
                    if (request.Client != null)
                    {
                        consumption.Client = request.Client;
                        consumption.ClientCpf = consumption.Client.CPF;
                        consumption.ClientCnpj = consumption.Client.CNPJ;
                        consumption.ClientName = consumption.Client.Name;
                        consumption.ClientEmail = consumption.Client.Email;
                    }


                    // Verifica se as colunas existem para evitar erro 
                    //  (Isso pode vir falhar se o cliente não atualizar os modulos de sincronização com o servidor e o PDV ficar com o Database.sqlite sem a coluna)
                    bool blockColumnExists = new DataAccess.Database(transaction)
                        .GetTableStructure("Consumptions")
                        .ColumnDefitions
                        .Any(x => x.Name == "Block");

                    // Block is only updated when the column exists; otherwise the loaded value is
                    // kept.
                    if (blockColumnExists)
                    {
                        consumption.Block = request.Block;
                    }

                    // Verifica se essas colunas existem, se existem atualiza o valor com o que veio do servidor (override)
                    TableStructure checkConsumptionEventsTable = new DataAccess.Database(transaction)
                        .GetTableStructure("ConsumptionEvents");

                    // Events are only assigned when the ConsumptionEvents table exists; the same
                    // table check is repeated before event rows are inserted.
                    if (checkConsumptionEventsTable != null)
                    {
                        consumption.Events = request.Events;
                    }



                    // BillRequestDate mirrors the request: a date sets it and a missing date
                    // clears any date set earlier.
                    if (request.BillRequestDate != null)
                    {
                        printerNumbers = new DataAccess.ConsumptionPrinter(transaction)
                        .ListConsumptionPrintersOfBarTab(request.BarTabNumber)
                        .Select(x => x.PrinterNumber)
                        .ToList();

                        consumption.BillRequestDate = new Nullable<DateTime>(request.BillRequestDate.Value);
                    }
                    else
                    {
                        consumption.BillRequestDate = null;
                    }


                    if (request.CourtesyLimit.HasValue)
                        consumption.CourtesyLimit = request.CourtesyLimit.Value;

                    // CancelBill set to true clears BillRequestDate even when a date was sent,
                    // because it runs after that assignment.
                    if (request.CancelBill != null && request.CancelBill.Value)
                        consumption.BillRequestDate = null;


                    // IsConsumptionUpdate picks between two modes: false replaces the line list
                    // with the request's lines, which are then inserted or updated below; true
                    // changes only ConsumptionLimit and IsCourtesy and skips line handling
                    // entirely.
                    if (request.IsConsumptionUpdate == false)
                    {
                        consumption.Items = request.Items;
                    }
                    else
                    {
                        consumption.ConsumptionLimit = request.ConsumptionLimit;
                        consumption.IsCourtesy = request.IsCourtesy;
                    }

                    // The whole consumption is written back, including the client, bill and limit
                    // fields set above.
                    new DataAccess.Consumption(transaction)
                        .UpdateComsumption(consumption);
                    #endregion
                }



                #region Insere itens ou faz o UPDATE
                // Runs for both new and existing consumptions, but only in line mode. Request
                // lines with ID 0 are inserted; the others are updated in place.
                if (request.Items != null && request.IsConsumptionUpdate == false)
                {
                    foreach (ConsumptionItem consumptionItem in request.Items)
                    {
                        // A line with quantity 0 or less aborts the whole call with an exception
                        // before Commit, so nothing from this call is committed, including lines
                        // already inserted earlier in the loop.
                        if (consumptionItem.ItemAmount <= 0)
                            throw new InvalidOperationException($"O Item ID={consumptionItem.ItemID} foi incluido no consumo, mas está com quantidade Zero");

                        consumptionItem.ItemID = consumptionItem.ItemID;
                        consumptionItem.ItemName = consumptionItem.ItemName;
                        consumptionItem.ItemBarcode = consumptionItem.ItemBarcode;
                        consumptionItem.ItemUnitValue = consumptionItem.ItemUnitValue;
                        // The line total is recomputed from quantity and unit value, rounded to
                        // two decimals, whatever total the client sent. Example: 2 × 3.333 =
                        // 6.666, stored as 6.67.
                        consumptionItem.ItemTotalValue = Math.Round((consumptionItem.ItemAmount * consumptionItem.ItemUnitValue), 2);


                        if (consumptionItem.ID == 0)
                        #region Consumption Item - INSERT
                        {
                            // New lines take the consumption's ID, the ordering and attendant
                            // users looked up above and the shared order timestamp; names are
                            // copied too, so the response carries them without another lookup.
                            consumptionItem.ConsumptionID = consumption.ID;
                            consumptionItem.UserID = long.Parse(user.ID);
                            consumptionItem.UserName = user.Name;
                            consumptionItem.AttendantUserID = long.Parse(startUser.ID);
                            consumptionItem.AttendantUserName = startUser.Name;
                            consumptionItem.IsNew = true;
                            consumptionItem.Date = orderDate;

                            new DataAccess.ConsumptionItem(transaction)
                                .InsertConsumptionItem(consumptionItem);
                        }
                        #endregion
                        else
                        #region Consumption Item - UPDATE
                        {
                            new DataAccess.ConsumptionItem(transaction)
                                .UpdateConsumptionItem(consumptionItem);

                            // After the update, the first line in consumption.Items with the same
                            // ItemID gets this line's IsCanceled value; when several lines share a
                            // product, only that first one is changed.
                            consumption.Items.FindAll(a => a.ItemID == consumptionItem.ItemID).FirstOrDefault().IsCanceled = consumptionItem.IsCanceled;
                        }
                        #endregion


                        // Child lines are saved only after the parent, because
                        // InsertChildrenConsumptionItems needs the parent's ID and ConsumptionID
                        // to be nonzero and throws otherwise.
                        if (consumptionItem.ChildrenConsumptionItems != null && consumptionItem.ChildrenConsumptionItems.Count > 0)
                            InsertChildrenConsumptionItems(transaction, consumptionItem, consumptionItem.ChildrenConsumptionItems);

                        // Only top-level lines handled in this call are collected, so printing
                        // below covers just this order's new and updated lines, not the whole
                        // consumption.
                        consumptionItems.Add(consumptionItem);
                    }
                }
                #endregion



                #region Insere os Eventos
                // Events go in only when the ConsumptionEvents table exists; each one is bound to
                // the consumption and inserted only when its ID is null or 0, so events that
                // already have an ID are left untouched.
                TableStructure checkConsumptionEventTable = new DataAccess.Database(transaction)
                        .GetTableStructure("ConsumptionEvents");

                if (checkConsumptionEventTable != null)
                {
                    if (request.Events != null)
                    {
                        foreach (ConsumptionEvent consumptionEvent in request.Events)
                        {
                            consumptionEvent.ConsumptionID = new Nullable<long>(consumption.ID);

                            if (consumptionEvent.ID == null || consumptionEvent.ID == 0)
                            {
                                new DataAccess.ConsumptionEvent(transaction)
                                    .InsertConsumptionEvent(consumptionEvent);
                            }
                        }
                    }
                }
                #endregion

                response.success = true;
                response.Consumption = consumption;

                transaction.Commit();


                // Printing runs only after Commit and only when the request asks for item printing
                // or carries a bill request date; with both off, the committed result is returned
                // directly.
                if (!request.PrintConsumptionItems && request.BillRequestDate == null)
                    return response;

                // No collected lines, as in consumption-update mode or with a null line list,
                // means nothing to print.
                if (consumptionItems.Count < 1)
                    return response;


                // Groups lines by printer number, taken from each line's comma-separated
                // PrinterNumbers, so one line can go to several printers. Example: "2,3,2" splits
                // into 2, 3, 2; Distinct leaves 2 and 3, and the line is added to both lists.
                // Lines with empty PrinterNumbers are printed nowhere.
                Dictionary<int, List<ConsumptionItem>> dictPrinterItems = new Dictionary<int, List<ConsumptionItem>>();
                foreach (ConsumptionItem consumptionItem in consumptionItems)
                {
                    if (string.IsNullOrEmpty(consumptionItem.PrinterNumbers))
                        continue;

                    string[] _printerNumbers = consumptionItem.PrinterNumbers.Split(',');
                    _printerNumbers = _printerNumbers.Distinct().ToArray();

                    foreach (string printerNumber in _printerNumbers)
                    {
                        if (!dictPrinterItems.ContainsKey(int.Parse(printerNumber)))
                            dictPrinterItems.Add(int.Parse(printerNumber), new List<ConsumptionItem>());

                        dictPrinterItems[int.Parse(printerNumber)].Add(consumptionItem);
                    }
                }




                foreach (KeyValuePair<int, List<ConsumptionItem>> dictPrinterItem in dictPrinterItems)
                {
                    // One print job per printer, each with the whole consumption but only that
                    // printer's lines. CurrentPrinterCount is pre-incremented on the request
                    // itself, so with a starting value of 0 and two printers the jobs get 1 and 2,
                    // and the request keeps the last value.
                    ConsumptionPrintItem consumptionPrintItem = new ConsumptionPrintItem()
                    {
                        Consumption = consumption,
                        PrinterNumber = dictPrinterItem.Key,
                        BarTabNumber = request.BarTabNumber,
                        OrderDate = orderDate,
                        ListItems = dictPrinterItem.Value,
                        ListItemCategoryNotes = itemCategoryNotes,
                        CurrentPrinterCount = ++request.CurrentPrinterCount,
                        TotalPrinterCount = request.TotalPrinterCount,
                    };

                    new PrinterBusiness().PrintConsumptionItems(consumptionPrintItem);
                }
            }


            return response;
        }





        #region TransferConsumption
        /// <summary>
        /// Moves a whole consumption from one tab to another by calling TransferConsumptionItems
        /// with an empty ID list, which that method treats as every line. Only success, message,
        /// SyncRequired and three error flags are copied back; HttpStatusCode and the resulting
        /// consumptions are not.
        /// </summary>
        public TransferConsumptionResponse TransferConsumption(TransferConsumptionRequest request)
        {
            TransferConsumptionItemsRequest transferConsumptionItemsRequest = new TransferConsumptionItemsRequest()
            {
                UserID = request.UserID,
                BarTabNumberFrom = request.BarTabNumberFrom,
                BarTabNumberTo = request.BarTabNumberTo,
                ConsumptionItemIDs = new long[0],
                Name = request.Name,
                ReasonID = request.ReasonID,
                Date = request.Date
            };

            TransferConsumptionItemsResponse transferConsumptionItemsResponse = TransferConsumptionItems(transferConsumptionItemsRequest);


            TransferConsumptionResponse response = new TransferConsumptionResponse()
            {
                success = transferConsumptionItemsResponse.success,
                message = transferConsumptionItemsResponse.message,
                SyncRequired = transferConsumptionItemsResponse.SyncRequired,
                ErrorInvalidApprovalUser = transferConsumptionItemsResponse.ErrorInvalidApprovalUser,
                ErrorInvalidBarTabFrom = transferConsumptionItemsResponse.ErrorInvalidBarTabFrom,
                ErrorInvalidBarTabTo = transferConsumptionItemsResponse.ErrorInvalidBarTabTo,
            };

            return response;
        }


        /// <summary>
        /// Moves some or all lines of the source tab's consumption to the destination tab, creating
        /// a consumption there when the tab is free. Each moved line is inserted again on the
        /// destination, and the source line stays with cancel and move data set. When no active
        /// line is left on the source, its consumption is ended and the tab freed.
        /// </summary>
        public TransferConsumptionItemsResponse TransferConsumptionItems(TransferConsumptionItemsRequest request)
        {
            TransferConsumptionItemsResponse response = new TransferConsumptionItemsResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new TransferConsumptionItemsResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            // A null ID list becomes empty, which means transfer everything; the rest of the
            // method reads Length without a null check.
            if (request.ConsumptionItemIDs == null)
                request.ConsumptionItemIDs = new long[0];

            // Tab numbers must be at least 1 here, stricter than the other methods, which only
            // reject negatives.
            if (request.BarTabNumberFrom < 1)
            {
                return new TransferConsumptionItemsResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTabFrom = true,
                    message = $"Mesa/Comanda de origem ({request.BarTabNumberFrom}) inválido",
                };
            }

            if (request.BarTabNumberTo < 1)
            {
                return new TransferConsumptionItemsResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTabFrom = true,
                    message = $"Mesa/Comanda de destino ({request.BarTabNumberTo}) inválido",
                };
            }

            if (request.UserID < 1)
            {
                return new TransferConsumptionItemsResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidApprovalUser = true,
                    message = $"Usuário de aprovação ({request.UserID}) inválido",
                };
            }





            // Everything below runs in one transaction whose only Commit is at the end, so each
            // early return leaves every insert and update in it uncommitted.
            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                #region BarTab From
                // Equal source and destination are refused before any lookup, with both tab error
                // flags set.
                if (request.BarTabNumberFrom == request.BarTabNumberTo)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        ErrorInvalidBarTabTo = true,
                        message = $"Mesa/Comanda de origem e destino ({request.BarTabNumberFrom}) não podem ser iguais",
                    };
                }

                RalsaZo.Models.Sync.BarTab barTabFrom = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumberFrom);

                if (barTabFrom == null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = $"Mesa/Comanda de origem ({request.BarTabNumberFrom}) não cadastrada",
                    };
                }

                // The source must have a consumption, the row must exist, it must not be in
                // payment, it must have lines and its bill must not be printed; each failure
                // returns before anything is written.
                if (barTabFrom.ConsumptionID == null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = $"Mesa/Comanda de origem ({request.BarTabNumberFrom}) não tem consumo aberto",
                    };
                }

                Consumption consumptionFrom = new DataAccess.Consumption(transaction)
                    .GetConsumptionByID(barTabFrom.ConsumptionID.Value);

                if (consumptionFrom == null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = $"Consumo ({barTabFrom.ConsumptionID.Value}) da Mesa/Comanda de origem ({request.BarTabNumberFrom}) não encontrado",
                    };
                }


                if (consumptionFrom.OperationID != null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = $"Mesa/Comanda de origem ({request.BarTabNumberFrom}) está em pagamento",
                    };
                }

                if (consumptionFrom.Items.Count == 0)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabFrom = true,
                        message = $"Mesa/Comanda de origem ({request.BarTabNumberFrom}) não tem nenhum item",
                    };
                }

                if (consumptionFrom.OperationID != null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda de origem ({request.BarTabNumberFrom}) está em pagamento, não é possível transferir itens",
                    };
                }


                if (consumptionFrom.BillPrintDate != null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda de origem ({request.BarTabNumberFrom}) já foi impressa, não é possível transferir itens",
                    };
                }
                #endregion


                #region BarTab To
                RalsaZo.Models.Sync.BarTab barTabTo = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumberTo);

                if (barTabTo == null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabTo = true,
                        message = $"Mesa/Comanda de destino ({request.BarTabNumberTo}) não cadastrada",
                    };
                }


                Consumption consumptionTo = null;

                // A free destination is accepted and gets a consumption created further down; an
                // occupied one must exist and be neither in payment nor printed.
                if (barTabTo.ConsumptionID != null)
                {
                    consumptionTo = new DataAccess.Consumption(transaction)
                        .GetConsumptionByID(barTabTo.ConsumptionID.Value);

                    if (consumptionTo == null)
                    {
                        return new TransferConsumptionItemsResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            ErrorInvalidBarTabTo = true,
                            message = $"Mesa/Comanda de destino ({request.BarTabNumberTo}) não tem consumo aberto",
                        };
                    }

                    if (consumptionTo.OperationID != null)
                    {
                        return new TransferConsumptionItemsResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            message = $"A conta da Mesa/Comanda de destino ({request.BarTabNumberTo}) está em pagamento, não é possível transferir itens",
                        };
                    }

                    if (consumptionTo.BillPrintDate != null)
                    {
                        return new TransferConsumptionItemsResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            message = $"A conta da Mesa/Comanda de destino ({request.BarTabNumberTo}) já foi impressa, não é possível transferir itens",
                        };
                    }
                }
                #endregion




                // The approval user is looked up only after both tabs pass; it becomes the start
                // user of a new destination consumption and the mover and canceller of each source
                // line.
                User user = new DataAccess.User(transaction)
                    .GetUser(request.UserID);

                if (user == null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidApprovalUser = true,
                        message = $"Usuário de aprovação ({request.UserID}) inválido",
                    };
                }





                // The destination consumption is created only after every check passes, copying
                // client count and courtesy user from the source. Courtesy flag and limits are
                // copied only for a full transfer, so a partial transfer into a free tab starts
                // without them.
                if (consumptionTo == null)
                {
                    consumptionTo = new Consumption();
                    consumptionTo.ID = 0;
                    consumptionTo.StartDate = DateTime.Now;
                    consumptionTo.StartUserID = long.Parse(user.ID);
                    consumptionTo.ClientQuantity = consumptionFrom.ClientQuantity;
                    consumptionTo.CourtesyUserID = consumptionFrom.CourtesyUserID;

                    if (request.ConsumptionItemIDs.Length == 0)
                    {
                        consumptionTo.IsCourtesy = consumptionFrom.IsCourtesy;
                        consumptionTo.CourtesyLimit = consumptionFrom.CourtesyLimit;
                        consumptionTo.ConsumptionLimit = consumptionFrom.ConsumptionLimit;
                    }

                    new DataAccess.Consumption(transaction)
                        .InsertComsumption(consumptionTo);

                    // Linking the destination tab makes it occupied within this transaction.
                    barTabTo.ConsumptionID = new Nullable<long>(consumptionTo.ID);

                    new DataAccess.BarTab(transaction)
                        .UpdateBarTab(barTabTo);
                }
                if (consumptionTo.OperationID != null)
                {
                    return new TransferConsumptionItemsResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTabTo = true,
                        message = $"Mesa/Comanda de destino ({request.BarTabNumberTo}) está em pagamento",
                    };
                }


                // The list holds nested descendants as well as top-level lines, so with an empty
                // ID list every line at every depth passes the filter, and with IDs given a child
                // line can be picked by its own ID.
                List<ConsumptionItem> consumptionItems = GetConsumptionItemsWithChildren(consumptionFrom);

                int foundCountQuantityItens = 0;
                foreach (ConsumptionItem consumptionItem in consumptionItems)
                {
                    // With IDs given, lines not in the list are skipped; foundCountQuantityItens
                    // counts the lines that matched, for the check after the loop.
                    if (request.ConsumptionItemIDs.Length != 0 && request.ConsumptionItemIDs.Contains(consumptionItem.ID) == false)
                        continue;

                    foundCountQuantityItens++;


                    long consumptionItemFromID = consumptionItem.ID;


                    // The destination line is built by serializing the source line and
                    // deserializing the result, then given ID 0 so the insert creates a new row,
                    // pointed at the destination consumption and stripped of move and cancel data.
                    // IsCanceled is kept from the source, so a canceled line arrives canceled.
                    ConsumptionItem newConsumptionItem = JsonHelper.Deserialize<ConsumptionItem>(JsonHelper.Serialize(consumptionItem));
                    newConsumptionItem.ID = 0;
                    newConsumptionItem.IsCanceled = consumptionItem.IsCanceled;
                    newConsumptionItem.CanceledUserID = null;
                    newConsumptionItem.CanceledUserName = null;
                    newConsumptionItem.ConsumptionID = consumptionTo.ID;
                    newConsumptionItem.MovedToConsumptionID = null;
                    newConsumptionItem.MovedUserID = null;
                    newConsumptionItem.MovedUserName = null;

                    if (newConsumptionItem.ItemEvents == null)
                    {
                        newConsumptionItem.ItemEvents = new List<ItemEvent>();
                    }
                    // Each moved line records an ItemEvent with both tab numbers, name, reason and
                    // approving user; Convert.ToInt32 throws OverflowException for a long outside
                    // the int range.
                    ItemEvent itemEvent = new ItemEvent()
                    {
                        BarTabNumberFrom = Convert.ToInt32(request.BarTabNumberFrom),
                        BarTabNumberTo = Convert.ToInt32(request.BarTabNumberTo),
                        Name = request.Name,
                        Date = DateTime.Now,
                        UserID = Convert.ToInt32(request.UserID),
                        ReasonID = Convert.ToInt32(request.ReasonID)
                    };
                    newConsumptionItem.ItemEvents.Add(itemEvent);

                    new DataAccess.ConsumptionItem(transaction)
                        .InsertConsumptionItem(newConsumptionItem);


                    // Children still pointing at the source line are re-parented to the new
                    // destination line and moved to the destination consumption, using
                    // newConsumptionItem.ID as it stands after the insert.
                    List<ConsumptionItem> childrenConsumptionItems = consumptionItems
                        .Where(childConsumptionItem => 
                            childConsumptionItem.ParentConsumptionItemID.HasValue && 
                            childConsumptionItem.ParentConsumptionItemID == consumptionItemFromID
                        )
                        .ToList();

                    foreach (ConsumptionItem childConsumptionItem in childrenConsumptionItems)
                    {
                        childConsumptionItem.ConsumptionID = consumptionTo.ID;
                        childConsumptionItem.ParentConsumptionItemID = new Nullable<long>(newConsumptionItem.ID);

                        new DataAccess.ConsumptionItem(transaction)
                            .UpdateConsumptionItem(childConsumptionItem);

                    }



                    // The source line is kept but marked canceled, with MovedToConsumptionID and
                    // MovedUserID pointing at where it went; the approving user is also recorded
                    // as canceller.
                    consumptionItem.MovedToConsumptionID = new Nullable<long>(consumptionTo.ID);
                    consumptionItem.MovedUserID = new Nullable<long>(long.Parse(user.ID));
                    consumptionItem.IsCanceled = true;
                    consumptionItem.CanceledUserID = new Nullable<long>(long.Parse(user.ID));
                    consumptionItem.CanceledUserName = null;

                    new DataAccess.ConsumptionItem(transaction)
                        .UpdateConsumptionItem(consumptionItem);
                }

                // When fewer listed IDs matched than were requested, the method returns before
                // Commit even though rows were already written in this transaction. Example: IDs
                // 10, 11 and 12 requested, only 10 and 12 found: 2 against 3 gives the error
                // naming all three IDs. A repeated ID counts twice in Length but can match only
                // once.
                if (request.ConsumptionItemIDs.Length != 0)
                {
                    if (request.ConsumptionItemIDs.Length != foundCountQuantityItens)
                    {
                        return new TransferConsumptionItemsResponse()
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            ErrorInvalidBarTabTo = true,
                            message = $"Foi solicitado mover {request.ConsumptionItemIDs.Length} itens ({string.Join(",", request.ConsumptionItemIDs)}), no entando foram encontrados somente {foundCountQuantityItens} itens dessa lista no Consumo de Origem",
                        };
                    }
                }

                // The source consumption is read again after the loop's updates, and this reloaded
                // object is the one checked, updated and returned.
                consumptionFrom = new DataAccess.Consumption(transaction)
                        .GetConsumptionByID(barTabFrom.ConsumptionID.Value);

                consumptionFrom.BarTabNumber = request.BarTabNumberFrom.ToString();

                // Se a conta inteira foi movida o consumo deve ser encerrado
                if (consumptionFrom.Items.Where(a => !a.IsCanceled).Count() == 0)
                {
                    // Ending the source marks it canceled, stamps end date and user, and clears
                    // the tab's ConsumptionID so the tab shows as free.
                    consumptionFrom.EndDate = new Nullable<DateTime>(DateTime.Now);
                    consumptionFrom.EndUserID = long.Parse(user.ID);
                    consumptionFrom.IsCanceled = true;

                    new DataAccess.Consumption(transaction)
                        .UpdateComsumption(consumptionFrom);

                    barTabFrom.ConsumptionID = null;

                    new DataAccess.BarTab(transaction)
                        .UpdateBarTab(barTabFrom);
                }


                transaction.Commit();

                response.success = true;
                response.ConsumptionFrom = consumptionFrom;
                response.ConsumptionTo = consumptionTo;
            }

            return response;
        }
        #endregion





        #region CancelConsumption
        /// <summary>
        /// Cancels the whole open consumption of a tab: the consumption is ended and flagged
        /// canceled and the tab freed. It is refused while the consumption is in payment or after
        /// its bill was printed; the lines themselves are not changed.
        /// </summary>
        public CancelConsumptionResponse CancelConsumption(CancelConsumptionRequest request)
        {
            CancelConsumptionResponse response = new CancelConsumptionResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new CancelConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            if (request.BarTabNumber < 0)
            {
                return new CancelConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                };
            }


            // Only 0 is rejected here; negative IDs go on to the database lookup and fail there
            // when no such user exists.
            if (request.ApprovalUserID == 0)
            {
                return new CancelConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidApprovalUser = true,
                    message = $"Usuário de aprovação ({request.ApprovalUserID}) inválido",
                };
            }



            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new CancelConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                    };
                }

                User user = new DataAccess.User(transaction)
                    .GetUser(request.ApprovalUserID);

                if (user == null)
                {
                    return new CancelConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidApprovalUser = true,
                        message = $"Usuário de aprovação ({request.ApprovalUserID}) inválido",
                    };
                }


                // A ConsumptionID of 0 is treated the same as no consumption.
                if (barTab.ConsumptionID == null || barTab.ConsumptionID == 0)
                {
                    return new CancelConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) não possui consumo",
                    };
                }

                Consumption consumption = new DataAccess.Consumption(transaction)
                    .GetConsumptionByID(barTab.ConsumptionID.Value);

                if (consumption == null)
                {
                    return new CancelConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Consumo {barTab.ConsumptionID.Value} não encontrado",
                    };
                }

                if (consumption.OperationID != null)
                {
                    return new CancelConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda {request.BarTabNumber} está em pagamento, não é possível cancelar",
                    };
                }

                if (consumption.BillPrintDate != null)
                {
                    return new CancelConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda {request.BarTabNumber} já foi impressa, não é possível cancelar",
                    };
                }

                DateTime orderDate = DateTime.Now;

                // Consumption and tab are updated in the same transaction, so the tab is freed
                // only together with the consumption being ended.
                consumption.IsCanceled = true;
                consumption.EndDate = new Nullable<DateTime>(orderDate);
                consumption.EndUserID = long.Parse(user.ID);
                consumption.BarTabNumber = barTab.Number.ToString();

                new DataAccess.Consumption(transaction)
                    .UpdateComsumption(consumption);

                barTab.ConsumptionID = null;

                new DataAccess.BarTab(transaction)
                    .UpdateBarTab(barTab);


                transaction.Commit();

                response.success = true;
                response.BarTab = barTab;
                response.Consumption = consumption;
            }


            return response;
        }
        #endregion




        /// <summary>
        /// Toggles the bill request on a tab's consumption, stores the client data sent with it and
        /// prints the bill on each consumption printer of the tab. CPF, CNPJ and e-mail are
        /// normalized and validated before any database work.
        /// </summary>
        public RequestConsumptionBillResponse RequestConsumptionBill(RequestConsumptionBillRequest request)
        {
            RequestConsumptionBillResponse response = new RequestConsumptionBillResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new RequestConsumptionBillResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            if (request.BarTabNumber < 0)
            {
                return new RequestConsumptionBillResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                };
            }


            if (request.UserID == 0)
            {
                return new RequestConsumptionBillResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = $"Usuário de solicitação ({request.UserID}) inválido",
                };
            }


            // CPF and CNPJ are reduced to digits before validation and stored in that form; e-mail
            // is trimmed. Empty values skip validation and are stored as sent, replacing what the
            // consumption had.
            if (string.IsNullOrEmpty(request.ClientCpf) == false)
            {
                request.ClientCpf = Text.GetNumericCharacters(request.ClientCpf);

                if (!Validation.IsCpf(request.ClientCpf))
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidCpf = true,
                        message = $"CPF ({request.ClientCpf}) inválido",
                    };
                }
            }
            if (string.IsNullOrEmpty(request.ClientCnpj) == false)
            {
                request.ClientCnpj = Text.GetNumericCharacters(request.ClientCnpj);

                if (!Validation.IsCnpj(request.ClientCnpj))
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidCnpj = true,
                        message = $"CNPJ ({request.ClientCnpj}) inválido",
                    };
                }
            }
            if (string.IsNullOrEmpty(request.ClientEmail) == false)
            {
                request.ClientEmail = request.ClientEmail.Trim();

                if (!Validation.IsValidEmail(request.ClientEmail))
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidEmail = true,
                        message = $"E-mail ({request.ClientEmail}) inválido",
                    };
                }
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                    };
                }

                User user = new DataAccess.User(transaction)
                    .GetUser(request.UserID);

                if (user == null)
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = $"Usuário de solicitação ({request.UserID}) inválido",
                    };
                }


                if (barTab.ConsumptionID == null || barTab.ConsumptionID.Value == 0)
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) não possui consumo",
                    };
                }

                Consumption consumption = new DataAccess.Consumption(transaction)
                    .GetConsumptionByID(barTab.ConsumptionID.Value);

                if (consumption == null)
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Consumo {barTab.ConsumptionID.Value} não encontrado",
                    };
                }

                if (consumption.OperationID != null)
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda {request.BarTabNumber} está em pagamento, não é possível solicitar o fechamento novamente",
                    };
                }


                if (consumption.BillPrintDate != null)
                {
                    return new RequestConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda {request.BarTabNumber} já foi impressa, não é possível solicitar o fechamento novamente",
                    };
                }

                DateTime orderDate = DateTime.Now;

                // The same call switches the request on and off: with no request date it sets the
                // current time, with one it clears it. The bill is printed either way. Example:
                // two calls in a row leave BillRequestDate null again.
                if (consumption.BillRequestDate == null)
                {
                    consumption.BillRequestDate = new Nullable<DateTime>(orderDate);
                }
                else
                {
                    consumption.BillRequestDate = null;
                }

                List<int> printerNumbers = null;


                // Printers come from the tab's consumption printer mapping; with none, printer
                // number 1 is used so at least one copy prints.
                printerNumbers = new DataAccess.ConsumptionPrinter(transaction)
                    .ListConsumptionPrintersOfBarTab(request.BarTabNumber)
                    .Select(x => x.PrinterNumber)
                    .ToList();

                if (printerNumbers == null)
                    printerNumbers = new List<int>();


                if (printerNumbers.Count() == 0)
                {
                    printerNumbers.Add(1);
                }


                consumption.BillPrintDate = null;
                // Client data replaces stored values, nulls included; ClientQuantity is kept when
                // the request sends 0 or less.
                consumption.ClientQuantity = request.ClientQuantity > 0 ? new Nullable<long>(request.ClientQuantity) : consumption.ClientQuantity;
                consumption.ClientName = request.ClientName;
                consumption.ClientCpf = request.ClientCpf;
                consumption.ClientCnpj = request.ClientCnpj;
                consumption.ClientEmail = request.ClientEmail;
                consumption.ClientAlias = request.ClientAlias;

                new DataAccess.Consumption(transaction)
                .UpdateComsumption(consumption);


                // One print object is reused for all printers, only PrinterNumber changing between
                // calls. Printing runs before Commit, so an exception from a printer skips Commit.
                BarTabConsumptionPrint print = new BarTabConsumptionPrint();
                print.Companies = new DataAccess.Company(transaction)
                    .ListCompanies();
                print.Consumption = consumption;
                print.BarTabNumber = request.BarTabNumber;
                print.OrderDate = orderDate;
                print.ListItems = consumption.Items;
                print.attendant = user.Name;

                foreach (int printerNumber in printerNumbers)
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
        /// Clears BillRequestDate after the same checks RequestConsumptionBill makes, without
        /// printing; its failure messages are shared with that method.
        /// </summary>
        public ReopenConsumptionBillResponse ReopenConsumptionBill(ReopenConsumptionBillRequest request)
        {
            ReopenConsumptionBillResponse response = new ReopenConsumptionBillResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new ReopenConsumptionBillResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            if (request.BarTabNumber < 0)
            {
                return new ReopenConsumptionBillResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                };
            }


            if (request.UserID == 0)
            {
                return new ReopenConsumptionBillResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = $"Usuário de solicitação ({request.UserID}) inválido",
                };
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new ReopenConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                    };
                }

                User user = new DataAccess.User(transaction)
                    .GetUser(request.UserID);

                if (user == null)
                {
                    return new ReopenConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = $"Usuário de solicitação ({request.UserID}) inválido",
                    };
                }


                if (barTab.ConsumptionID == null || barTab.ConsumptionID.Value == 0)
                {
                    return new ReopenConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) não possui consumo",
                    };
                }

                Consumption consumption = new DataAccess.Consumption(transaction)
                    .GetConsumptionByID(barTab.ConsumptionID.Value);

                if (consumption == null)
                {
                    return new ReopenConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Consumo {barTab.ConsumptionID.Value} não encontrado",
                    };
                }

                if (consumption.OperationID != null)
                {
                    return new ReopenConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda {request.BarTabNumber} está em pagamento, não é possível solicitar o fechamento novamente",
                    };
                }


                if (consumption.BillPrintDate != null)
                {
                    return new ReopenConsumptionBillResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda {request.BarTabNumber} já foi impressa, não é possível solicitar o fechamento novamente",
                    };
                }


                consumption.BillRequestDate = null;
                new DataAccess.Consumption(transaction)
                    .UpdateComsumption(consumption);


                transaction.Commit();

                response.success = true;
            }

            return response;
        }





        /// <summary>
        /// Marks a tab's consumption as in payment by storing the request's OperationID. While that
        /// value is set, the transfer, cancel, bill request and reopen methods refuse the
        /// consumption, and SendConsumption refuses it when the request also carries an
        /// OperationID. A consumption that already has an OperationID is refused, so a stored value
        /// is never replaced here.
        /// </summary>
        public SetConsumptionStatusInPaymentResponse SetConsumptionStatusInPayment(SetConsumptionStatusInPaymentRequest request)
        {
            SetConsumptionStatusInPaymentResponse response = new SetConsumptionStatusInPaymentResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new SetConsumptionStatusInPaymentResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            if (request.BarTabNumber < 0)
            {
                return new SetConsumptionStatusInPaymentResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidBarTab = true,
                    message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                };
            }


            if (request.UserID == 0)
            {
                return new SetConsumptionStatusInPaymentResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = $"Usuário de solicitação ({request.UserID}) inválido",
                };
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction)
                    .GetBarTabByNumber(request.BarTabNumber);

                if (barTab == null)
                {
                    return new SetConsumptionStatusInPaymentResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidBarTab = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) inválida",
                    };
                }

                User user = new DataAccess.User(transaction)
                    .GetUser(request.UserID);

                if (user == null)
                {
                    return new SetConsumptionStatusInPaymentResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = $"Usuário de solicitação ({request.UserID}) inválido",
                    };
                }


                if (barTab.ConsumptionID == null || barTab.ConsumptionID.Value == 0)
                {
                    return new SetConsumptionStatusInPaymentResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Mesa/Comanda ({request.BarTabNumber}) não possui consumo",
                    };
                }

                Consumption consumption = new DataAccess.Consumption(transaction)
                    .GetConsumptionByID(barTab.ConsumptionID.Value);

                if (consumption == null)
                {
                    return new SetConsumptionStatusInPaymentResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Consumo {barTab.ConsumptionID.Value} não encontrado",
                    };
                }

                if (consumption.OperationID != null)
                {
                    return new SetConsumptionStatusInPaymentResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        message = $"A conta da Mesa/Comanda {request.BarTabNumber} está em pagamento, não é possível solicitar o fechamento novamente",
                    };
                }


                // Only OperationID changes; bill dates and lines stay as they were.
                consumption.OperationID = request.OperationID;

                new DataAccess.Consumption(transaction)
                .UpdateComsumption(consumption);


                transaction.Commit();

                response.success = true;
            }

            return response;
        }

        /// <summary>
        /// Takes consumptions out of payment by OperationID, ConsumptionID or both, clearing
        /// OperationID and BillRequestDate on each. It then clears ConsumptionOperationID on every
        /// bar tab that has one, not only on tabs linked to the consumptions found.
        /// </summary>
        public ClearConsumptionStatusInPaymentResponse ClearConsumptionStatusInPayment(ClearConsumptionStatusInPaymentRequest request)
        {
            ClearConsumptionStatusInPaymentResponse response = new ClearConsumptionStatusInPaymentResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new ClearConsumptionStatusInPaymentResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            // At least one of the two identifiers is required; both empty is rejected before any
            // transaction opens.
            bool operationIdIsNull = string.IsNullOrEmpty(request.OperationID);
            bool consumptionIdIsNull = string.IsNullOrEmpty(request.ConsumptionID);
            if (operationIdIsNull && consumptionIdIsNull)
            {
                return new ClearConsumptionStatusInPaymentResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidOperation = true,
                    message = $"Venda inválida (OperationID={request.OperationID})",
                };
            }


            if (request.ApprovalUserID == 0)
            {
                return new ClearConsumptionStatusInPaymentResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = $"Usuário de solicitação ({request.ApprovalUserID}) inválido",
                };
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                User user = new DataAccess.User(transaction)
                    .GetUser(request.ApprovalUserID);

                if (user == null)
                {
                    return new ClearConsumptionStatusInPaymentResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = $"Usuário de solicitação ({request.ApprovalUserID}) inválido",
                    };
                }


                // The OperationID lookup runs even when only ConsumptionID was given. A null
                // result without a ConsumptionID returns success with ErrorInvalidOperation set,
                // without Commit, since nothing was changed.
                List<Consumption> consumptions = new DataAccess.Consumption(transaction)
                    .GetConsumptionsByOperationID(request.OperationID);

                if (consumptions == null && consumptionIdIsNull)
                {
                    return new ClearConsumptionStatusInPaymentResponse()
                    {
                        success = true,
                        ErrorInvalidOperation = true,
                        message = $"Nenhum consumo aberto para essa venda (OperationID={request.OperationID}). Isso foi ignorado!",
                    };
                }

                if (consumptions == null)
                    consumptions = new List<Consumption>();

                // A ConsumptionID that does not parse as long is ignored; one that parses is added
                // unless already in the list, so no consumption is updated twice. Example: an
                // OperationID matching consumption 5 plus ConsumptionID "5" update consumption 5
                // once.
                long requestConsumptionID;
                if (!consumptionIdIsNull && long.TryParse(request.ConsumptionID, out requestConsumptionID))
                {
                    Consumption consumptionByID = new DataAccess.Consumption(transaction)
                        .GetConsumptionByID(requestConsumptionID);

                    if (consumptionByID != null && !consumptions.Any(a => a.ID == consumptionByID.ID))
                        consumptions.Add(consumptionByID);
                }

                foreach (Consumption consumption in consumptions)
                {
                    consumption.OperationID = null;
                    consumption.BillRequestDate = null;

                    new DataAccess.Consumption(transaction)
                        .UpdateComsumption(consumption);
                }



                #region Clear BarTab.ConsumptionOperationID
                // This pass reads all bar tabs and writes only those whose ConsumptionOperationID
                // is non-empty.
                DataAccess.BarTab barTabDataAccess = new DataAccess.BarTab(transaction);

                List<RalsaZo.Models.Sync.BarTab> barTabs = barTabDataAccess.ListBarTabs();

                foreach (RalsaZo.Models.Sync.BarTab barTab in barTabs)
                {
                    if (!string.IsNullOrEmpty(barTab.ConsumptionOperationID))
                    {
                        barTab.ConsumptionOperationID = null;
                        barTabDataAccess.UpdateBarTab(barTab);
                    }
                }
                #endregion


                transaction.Commit();

                response.success = true;
            }

            return response;
        }




        /// <summary>
        /// Sets or clears the bill request and print dates of the consumption tied to an
        /// OperationID, each date handled on its own. A missing consumption is reported with
        /// success true and ErrorInvalidOperation, and nothing is written.
        /// </summary>
        public ChangeConsumptionBillDatesResponse ChangeConsumptionBillDates(ChangeConsumptionBillDatesRequest request)
        {
            ChangeConsumptionBillDatesResponse response = new ChangeConsumptionBillDatesResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new ChangeConsumptionBillDatesResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            // OperationID is the only key here; there is no ConsumptionID fallback as in
            // ClearConsumptionStatusInPayment.
            if (string.IsNullOrEmpty(request.OperationID))
            {
                return new ChangeConsumptionBillDatesResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidOperation = true,
                    message = $"Venda inválida (OperationID={request.OperationID})",
                };
            }


            if (request.UserID == 0)
            {
                return new ChangeConsumptionBillDatesResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = $"Usuário de solicitação ({request.UserID}) inválido",
                };
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                User user = new DataAccess.User(transaction)
                    .GetUser(request.UserID);

                if (user == null)
                {
                    return new ChangeConsumptionBillDatesResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = $"Usuário de solicitação ({request.UserID}) inválido",
                    };
                }


                // This lookup returns a single Consumption, unlike the list lookups in the clear
                // and close methods, so one call changes the dates of one consumption only.
                Consumption consumption = new DataAccess.Consumption(transaction)
                    .GetConsumptionByOperationID(request.OperationID);

                if (consumption == null)
                {
                    return new ChangeConsumptionBillDatesResponse()
                    {
                        success = true,
                        ErrorInvalidOperation = true,
                        message = $"Nenhum consumo aberto para essa venda (OperationID={request.OperationID}). Isso foi ignorado!",
                    };
                }


                DateTime orderDate = DateTime.Now;


                // Fill wins over Clear in each pair. Example: FillPrintDate and ClearPrintDate
                // both true set BillPrintDate to now; both false leave it unchanged.
                if (request.FillRequestDate)
                    consumption.BillRequestDate = new Nullable<DateTime>(orderDate);
                else if (request.ClearRequestDate)
                    consumption.BillRequestDate = null;


                if (request.FillPrintDate)
                    consumption.BillPrintDate = new Nullable<DateTime>(orderDate);
                else if (request.ClearPrintDate)
                    consumption.BillPrintDate = null;


                new DataAccess.Consumption(transaction)
                    .UpdateComsumption(consumption);


                transaction.Commit();

                response.success = true;
            }

            return response;
        }



        /// <summary>
        /// Ends every consumption tied to an OperationID, stamping end date and user, and frees the
        /// tabs holding them by clearing ConsumptionID and ConsumptionOperationID. Unlike
        /// CancelConsumption, IsCanceled is not set here.
        /// </summary>
        public CloseConsumptionResponse CloseConsumption(CloseConsumptionRequest request)
        {
            CloseConsumptionResponse response = new CloseConsumptionResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);
            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new CloseConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            if (string.IsNullOrEmpty(request.OperationID))
            {
                return new CloseConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidOperation = true,
                    message = $"Venda inválida (OperationID={request.OperationID})",
                };
            }


            if (request.UserID == 0)
            {
                return new CloseConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidUser = true,
                    message = $"Usuário de solicitação ({request.UserID}) inválido",
                };
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                User user = new DataAccess.User(transaction)
                    .GetUser(request.UserID);

                if (user == null)
                {
                    return new CloseConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidUser = true,
                        message = $"Usuário de solicitação ({request.UserID}) inválido",
                    };
                }


                List<Consumption> consumptions = new DataAccess.Consumption(transaction)
                    .GetListConsumptionByOperationID(request.OperationID);

                // A null list means no consumption for the operation; this is reported as success
                // with ErrorInvalidOperation, and Commit is skipped.
                if (consumptions == null)
                {
                    return new CloseConsumptionResponse()
                    {
                        success = true,
                        ErrorInvalidOperation = true,
                        message = $"Nenhum consumo aberto para essa venda (OperationID={request.OperationID}). Isso foi ignorado!",
                    };
                }


                // All consumptions ended by one call share the same end timestamp.
                DateTime orderDate = DateTime.Now;

                for (int i = 0; i < consumptions.Count; i++)
                {
                    consumptions[i].EndDate = new Nullable<DateTime>(orderDate);
                    consumptions[i].EndUserID = long.Parse(user.ID);

                    new DataAccess.Consumption(transaction)
                        .UpdateComsumption(consumptions[i]);

                    #region Clear BarTab.ConsumptionOperationID
                    // A consumption that no tab points at is still ended; only the tab update is
                    // skipped.
                    RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction).GetBarTabByConsumptionID(consumptions[i].ID);

                    if (barTab != null)
                    {
                        barTab.ConsumptionID = null;
                        barTab.ConsumptionOperationID = null;

                        new DataAccess.BarTab(transaction).UpdateBarTab(barTab);
                    }
                    #endregion
                }

                transaction.Commit();

                response.success = true;
            }

            return response;
        }






        #region GetConsumptionByOperationID
        /// <summary>
        /// Does the same enrichment as GetConsumption, but finds the consumption by OperationID,
        /// sets BarTabNumber from the tab holding it, and leaves StartUserID out of the user
        /// lookup, so StartUserName is not filled.
        /// </summary>
        public GetConsumptionResponse GetConsumptionByOperationID(GetConsumptionByOperationIDRequest request)
        {
            GetConsumptionResponse response = new GetConsumptionResponse()
            {
                success = true,
                message = "OK",
            };


            DatabaseFile databaseFile = new DatabaseFile(databaseConfig);

            if (!databaseFile.CheckIfDatabaseFileExists())
            {
                return new GetConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    SyncRequired = true,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED,
                };
            }

            if (string.IsNullOrEmpty(request.OperationID))
            {
                return new GetConsumptionResponse()
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    ErrorInvalidConsumption = true,
                    message = $"Consumo não encontrado (OperationID={request.OperationID})",
                };
            }


            using (DatabaseTransaction transaction = new DatabaseTransaction(databaseConfig))
            {
                Consumption consumption = new DataAccess.Consumption(transaction)
                    .GetConsumptionByOperationID(request.OperationID);

                if (consumption == null)
                {
                    return new GetConsumptionResponse()
                    {
                        success = false,
                        HttpStatusCode = HttpStatusCode.BadRequest,
                        ErrorInvalidConsumption = true,
                        message = $"Consumo não encontrado (OperationID={request.OperationID})",
                    };
                }

                // The tab is found by matching ConsumptionID, and its number is stored on the
                // consumption as a string.
                RalsaZo.Models.Sync.BarTab barTab = new DataAccess.BarTab(transaction).GetBarTabByConsumptionID(consumption.ID);
                consumption.BarTabNumber = barTab.Number.ToString();


                // Items and users are gathered and matched as in GetConsumption: one batch per
                // table, then in-memory lookups with ID labels as fallback for attendant, mover
                // and canceller names.
                List<long> itemIDs = consumption.Items
                    .Select(a => long.Parse(a.ItemID))
                    .Distinct()
                    .ToList();

                List<Item> items = new DataAccess.Item(transaction)
                    .ListItems(itemIDs);


                List<long> userIDs = consumption.Items
                    .Select(a => a.UserID)
                    .ToList();

                userIDs.AddRange(consumption.Items
                    .Select(a => a.AttendantUserID)
                    .Distinct()
                    .ToList());

                userIDs.AddRange(consumption.Items
                    .Where(a => a.MovedUserID.HasValue)
                    .Select(a => a.MovedUserID.Value)
                    .Distinct()
                    .ToList());

                userIDs.AddRange(consumption.Items
                    .Where(a => a.CanceledUserID.HasValue)
                    .Select(a => a.CanceledUserID.Value)
                    .Distinct()
                    .ToList());

                userIDs = userIDs.Distinct().ToList();

                List<User> users = new DataAccess.User(transaction)
                    .ListUsers(userIDs);



                foreach (ConsumptionItem consumptionItem in consumption.Items)
                {
                    User user = users.FirstOrDefault(a => a.ID == consumptionItem.UserID.ToString());

                    if (user != null)
                        consumptionItem.UserName = user.Name;

                    User attendant = users.FirstOrDefault(a => a.ID == consumptionItem.AttendantUserID.ToString());
                    if (attendant != null)
                        consumptionItem.AttendantUserName = attendant.Name;
                    else
                        consumptionItem.AttendantUserName = $"Usuário: {consumptionItem.AttendantUserID}";

                    if (consumptionItem.MovedUserID.HasValue)
                    {
                        User movedUser = users.FirstOrDefault(a => a.ID == consumptionItem.MovedUserID.Value.ToString());
                        if (movedUser != null)
                            consumptionItem.MovedUserName = movedUser.Name;
                        else
                            consumptionItem.MovedUserName = $"Usuário: {consumptionItem.MovedUserID.Value}";
                    }

                    if (consumptionItem.CanceledUserID.HasValue)
                    {
                        User canceledUser = users.FirstOrDefault(a => a.ID == consumptionItem.CanceledUserID.Value.ToString());
                        if (canceledUser != null)
                            consumptionItem.CanceledUserName = canceledUser.Name;
                        else
                            consumptionItem.CanceledUserName = $"Usuário: {consumptionItem.CanceledUserID.Value}";
                    }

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
        #endregion






        #region Helpers
        /// <summary>
        /// Saves the child lines of a parent line that is already stored. New children, with ID 0,
        /// inherit the parent's consumption, user, attendant and their names, get IsNew and the
        /// current time, and take the ID returned by the insert; existing children are updated as
        /// they are. Only this one level is visited, and the list passed in is the one returned.
        /// </summary>
        private List<ConsumptionItem> InsertChildrenConsumptionItems(DatabaseTransaction transaction, ConsumptionItem parentConsumptionItem, List<ConsumptionItem> childrenConsumptionItems)
        {


            // Both checks stop children from being saved before their parent row and its
            // consumption exist, since those IDs become each child's ConsumptionID and
            // ParentConsumptionItemID.
            if (parentConsumptionItem.ConsumptionID == 0)
                throw new InvalidOperationException("Não é possível salvar itens filhos de um item que pertence a um consumo que ainda não foi salvo!");

            if (parentConsumptionItem.ID == 0)
                throw new InvalidOperationException("Não é possível salvar itens filhos de um item que ainda não foi salvo!");



            foreach (ConsumptionItem consumptionItem in childrenConsumptionItems)
            {
                if (consumptionItem.ID == 0)
                {
                    consumptionItem.ParentConsumptionItemID = new Nullable<long>(parentConsumptionItem.ID);
                    consumptionItem.ConsumptionID = parentConsumptionItem.ConsumptionID;
                    consumptionItem.UserID = parentConsumptionItem.UserID;
                    consumptionItem.UserName = parentConsumptionItem.UserName;
                    consumptionItem.AttendantUserID = parentConsumptionItem.AttendantUserID;
                    consumptionItem.AttendantUserName = parentConsumptionItem.AttendantUserName;
                    consumptionItem.IsNew = true;
                    // Children get their own DateTime.Now, not the order timestamp SendConsumption
                    // gives the parent, so their Date can differ slightly from the parent's.
                    consumptionItem.Date = DateTime.Now;

                    // The insert result is cast to long and stored, so each new child has its ID
                    // set in memory once this call returns.
                    consumptionItem.ID = (long)new DataAccess.ConsumptionItem(transaction).InsertConsumptionItem(consumptionItem);
                }
                else
                {
                    new DataAccess.ConsumptionItem(transaction)
                            .UpdateConsumptionItem(consumptionItem);
                }
            }

            return childrenConsumptionItems;
        }

        /// <summary>
        /// Returns the consumption's top-level lines followed by every nested descendant found
        /// through ChildrenConsumptionItems, flattening the tree for TransferConsumptionItems.
        /// Lines without children add nothing beyond themselves.
        /// </summary>
        private List<ConsumptionItem> GetConsumptionItemsWithChildren(Consumption consumption)
        {
            List<ConsumptionItem> consumptionItems = new List<ConsumptionItem>();

            consumptionItems.AddRange(consumption.Items);

            foreach (ConsumptionItem consumptionItem in consumption.Items)
                consumptionItems.AddRange(GetAllChildrenConsumptionItems(consumptionItem));

            return consumptionItems;
        }

        /// <summary>
        /// Collects all descendants of one line, at any depth. For each child, that child's own
        /// children come first, each followed by its descendants through recursion, and the child
        /// itself last. Example: child C with child G, and G with child H, gives G, H, then C. A
        /// null or empty child list gives an empty list.
        /// </summary>
        private List<ConsumptionItem> GetAllChildrenConsumptionItems(ConsumptionItem consumptionItem)
        {
            List<ConsumptionItem> consumptionItems = new List<ConsumptionItem>();

            if (consumptionItem.ChildrenConsumptionItems == null || consumptionItem.ChildrenConsumptionItems.Count == 0)
                return consumptionItems;

            foreach (ConsumptionItem childConsumptionItem in consumptionItem.ChildrenConsumptionItems)
            {
                if (childConsumptionItem.ChildrenConsumptionItems != null && childConsumptionItem.ChildrenConsumptionItems.Count > 0)
                {
                    foreach (ConsumptionItem childConsumptionItemOfChildConsumptionItem in childConsumptionItem.ChildrenConsumptionItems)
                    {
                        consumptionItems.Add(childConsumptionItemOfChildConsumptionItem);
                        consumptionItems.AddRange(GetAllChildrenConsumptionItems(childConsumptionItemOfChildConsumptionItem));
                    }
                }

                consumptionItems.Add(childConsumptionItem);
            }

            return consumptionItems;
        }
        #endregion
    }
}
