/*
 * Reads and writes financial events (payables, receivables and transfers) by calling stored
 * procedures through the Database helper, with every public method scoped to the install's
 * ClientId. Read methods take one or more result sets and link them in memory: entry events to
 * their entries, entries to payment types and accounts, and events to persons, clients or
 * management accounts, matched by ID. EventInsert and EventUpdate both pass the event's entry
 * events as a table-valued parameter built by CreateEntryEventsParameter, then write the returned
 * scalar back into EventID. No state is shared between calls except the two fields set in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Financial
{
    using Person = RalsaZo.Models.Person.Person;

    /// <summary>
    /// Holds no per-call state, so one instance can serve any sequence of calls for the same
    /// install.
    /// </summary>
    public class FinancialEventDataAccess
    {
        /// <summary>
        /// Its ClientId is sent as the install parameter by every public method, so results never
        /// cross installs served by this instance.
        /// </summary>
        private readonly Models.Common.InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialEventDataAccess(Models.Common.InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public FinancialEvent Get(int eventID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EventID", eventID);

            // Result1 to Result6 are typed, in order, as event, entry events, accounts, payment
            // types, entries and person; the linking below relies on that order.
            var result = Database.QueryMultiple<FinancialEvent, FinancialEntryEvent, FinancialAccount, PaymentType, FinancialEntry, Person>("EventGet", parameters, logger, commandTimeout: 180);

            // Returns null when no event matches, because the first result set is empty and
            // FirstOrDefault yields null.
            var financialEvent = result.Result1.FirstOrDefault();
            if (financialEvent == null)
                return null;
            // The entry events are assigned here and their Entry, PaymentType and Account are
            // filled in by the loop below, so the returned graph is complete only after the loop.
            financialEvent.EntryEvents = result.Result2;
            var financialAccountList = result.Result3;
            var paymentTypeList = result.Result4;
            var financialEntryList = result.Result5;
            // Person is null when the sixth result set is empty.
            financialEvent.Person = result.Result6.FirstOrDefault();

            foreach (var ee in financialEvent.EntryEvents)
            {
                // First throws InvalidOperationException when no row matches, so an entry event
                // whose entry, payment type or account is missing from its result set makes the
                // whole Get fail instead of returning a partial event.
                ee.Entry = financialEntryList.First(x => x.EntryID == ee.EntryID);
                ee.Entry.PaymentType = paymentTypeList.First(x => x.PaymentTypeID == ee.Entry.PaymentTypeID);
                ee.Entry.Account = financialAccountList.First(x => x.AccountID == ee.Entry.AccountID);
            }
            return financialEvent;
        }

        /// <summary>
        /// Unlike Get, never returns null: with no matching event it returns a new, empty
        /// FinancialEvent whose EntryEvents may still be filled from the second result set.
        /// </summary>
        public FinancialEvent ListByOperationNumber(string number)
        {

            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("document_number", number);

            var result = Database.QueryMultiple<FinancialEvent, FinancialEntryEvent, FinancialAccount, PaymentType, FinancialEntry, Person>(
                "fi_fin_sp_Get_Cnab_Events", parameters, logger, commandTimeout: 180);

            // The fallback object keeps the loop and the Person assignment below from
            // dereferencing null when nothing matches the document number.
            var financialEvent = result.Result1.FirstOrDefault() ?? new FinancialEvent();

            // A null second result set becomes an empty list, so the loop simply runs zero times.
            financialEvent.EntryEvents = result.Result2 ?? new List<FinancialEntryEvent>();
            var financialAccountList = result.Result3;
            var paymentTypeList = result.Result4;
            var financialEntryList = result.Result5;

            financialEvent.Person = result.Result6.FirstOrDefault();


            foreach (var ee in financialEvent.EntryEvents)
            {
                // Same linking as Get: First throws if an entry, payment type or account
                // referenced by an entry event is absent from its result set.
                ee.Entry = financialEntryList.First(x => x.EntryID == ee.EntryID);
                ee.Entry.PaymentType = paymentTypeList.First(x => x.PaymentTypeID == ee.Entry.PaymentTypeID);
                ee.Entry.Account = financialAccountList.First(x => x.AccountID == ee.Entry.AccountID);
            }

            return financialEvent;
        }

        /// <summary>
        /// Looks up a single event ID by document number and value; the document is sent as given,
        /// without the OnlyNumbers step that EventInsert and EventUpdate apply.
        /// </summary>
        public int EventGetIDByDocumentAndValue(string document, decimal value)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DocumentNumber", document);
            parameters.Add("Value", value);

            return Database.QueryFirstOrDefault<int>("EventGetIDByDocumentAndValue", parameters, logger, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Mutates and returns the same instance it receives, with EventID set from the scalar the
        /// procedure returns; recurrenceNumber defaults to 0 when the caller does not give one.
        /// </summary>
        public FinancialEvent EventInsert(FinancialEvent financialEvent, int recurrenceNumber = 0)
        {
            // The table is built before any other parameter, so a null EntryEvents list or an
            // entry event with a null Entry throws here and nothing is sent to the database.
            var EntryEventsTableParameter = CreateEntryEventsParameter(financialEvent.EntryEvents);

            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Description", financialEvent.Description);
            parameters.Add("Date", financialEvent.Date);
            parameters.Add("Value", financialEvent.Value);
            parameters.Add("Balance", financialEvent.Balance);
            parameters.Add("Observation", financialEvent.Observation);
            parameters.Add("Barcode", financialEvent.Barcode);
            parameters.Add("DefaultPaymentTypeID", Database.ForeignKeyValue(financialEvent.DefaultPaymentTypeID));
            parameters.Add("ManagementAccountID", financialEvent.ManagementAccountID);
            parameters.Add("OriginID", financialEvent.OriginID);
            parameters.Add("OriginKey", financialEvent.OriginKey);
            parameters.Add("OriginInstallment", Database.ForeignKeyValue(financialEvent.OriginInstallment));
            parameters.Add("POSInstallment", Database.ForeignKeyValue(financialEvent.POSInstallment));
            // The credit flag travels as a sign, not a boolean: true sends 1, false sends -1.
            parameters.Add("IsCredit", financialEvent.IsCredit ? 1 : -1);
            parameters.Add("IssueDate", financialEvent.IssueDate);

            // With no Person, the four person parameters are left out of the set entirely rather
            // than sent as null.
            if (financialEvent.Person != null)
            {
                parameters.Add("PersonID", financialEvent.Person.PersonID);
                parameters.Add("IsClient", financialEvent.Person.IsClient);
                parameters.Add("IsSupplier", financialEvent.Person.IsSupplier);
                parameters.Add("IsEmployee", financialEvent.Person.IsEmployee);
            }
            parameters.Add("RecurrenceNumber", recurrenceNumber);
            // Anything other than exactly true, including false, sends 0.
            parameters.Add("isManual", financialEvent.IsManual == true ? 1 : 0);
            // A null or empty document number leaves the parameter out; otherwise the value passed
            // through OnlyNumbers is sent.
            if (!String.IsNullOrEmpty(financialEvent.DocumentNumber))
            {
                parameters.Add("DocumentNumber", financialEvent.DocumentNumber.OnlyNumbers());
            }
            // The table type named here must have columns matching CreateEntryEventsParameter, in
            // the same order.
            parameters.Add("EntryEvents", Database.GetTableValueParameter(EntryEventsTableParameter, "dbo.EntryEventInsertTableType"));

            // The returned scalar becomes the new EventID on the caller's object.
            int eventID = Database.ExecuteScalar("EventInsert", parameters, logger);

            financialEvent.EventID = eventID;
            return financialEvent;
        }

        /// <summary>
        /// Sends the same fields as EventInsert plus EventID, but no RecurrenceNumber, and uses the
        /// update table type; EventID is then overwritten by the scalar the procedure returns.
        /// </summary>
        public FinancialEvent EventUpdate(FinancialEvent financialEvent)
        {
            var EntryEventsTableParameter = CreateEntryEventsParameter(financialEvent.EntryEvents);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EventID", financialEvent.EventID);
            parameters.Add("Description", financialEvent.Description);
            parameters.Add("Date", financialEvent.Date);
            parameters.Add("Value", financialEvent.Value);
            parameters.Add("Balance", financialEvent.Balance);
            parameters.Add("Observation", financialEvent.Observation);
            parameters.Add("Barcode", financialEvent.Barcode);
            parameters.Add("DefaultPaymentTypeID", Database.ForeignKeyValue(financialEvent.DefaultPaymentTypeID));
            parameters.Add("ManagementAccountID", financialEvent.ManagementAccountID);
            parameters.Add("OriginID", financialEvent.OriginID);
            parameters.Add("OriginKey", financialEvent.OriginKey);
            parameters.Add("OriginInstallment", Database.ForeignKeyValue(financialEvent.OriginInstallment));
            parameters.Add("POSInstallment", Database.ForeignKeyValue(financialEvent.POSInstallment));
            // Same sign encoding as on insert: true sends 1, false sends -1.
            parameters.Add("IsCredit", financialEvent.IsCredit ? 1 : -1);
            parameters.Add("IssueDate", financialEvent.IssueDate);
            parameters.Add("isManual", financialEvent.IsManual == true ? 1 : 0);

            // As on insert, with no Person the four person parameters are not sent.
            if (financialEvent.Person != null)
            {
                parameters.Add("PersonID", financialEvent.Person.PersonID);
                parameters.Add("IsClient", financialEvent.Person.IsClient);
                parameters.Add("IsSupplier", financialEvent.Person.IsSupplier);
                parameters.Add("IsEmployee", financialEvent.Person.IsEmployee);
            }

            if (!String.IsNullOrEmpty(financialEvent.DocumentNumber))
            {
                parameters.Add("DocumentNumber", financialEvent.DocumentNumber.OnlyNumbers());
            }

            // Uses dbo.EntryEventUpdateTableType, so its column layout must also match the table
            // built by CreateEntryEventsParameter.
            parameters.Add("EntryEvents", Database.GetTableValueParameter(EntryEventsTableParameter, "dbo.EntryEventUpdateTableType"));

            int eventID = Database.ExecuteScalar("EventUpdate", parameters, logger);

            financialEvent.EventID = eventID;
            return financialEvent;
        }


        /// <summary>
        /// Builds the table-valued parameter shared by insert and update; the order of Columns.Add
        /// calls must match the order of values in Rows.Add, because rows are added by position.
        /// </summary>
        private DataTable CreateEntryEventsParameter(List<FinancialEntryEvent> EntryEvents)
        {
            DataTable data = new DataTable();
            data.Columns.Add("EntryEventID", typeof(int));
            data.Columns.Add("EventID", typeof(int));
            data.Columns.Add("EntryID", typeof(int));
            data.Columns.Add("Balance", typeof(decimal));
            data.Columns.Add("Discount", typeof(decimal));
            data.Columns.Add("Interest", typeof(decimal));
            data.Columns.Add("Amortized", typeof(decimal));
            data.Columns.Add("Value", typeof(decimal));
            data.Columns.Add("Single", typeof(bool));
            data.Columns.Add("Date", typeof(DateTime));
            data.Columns.Add("AccountID", typeof(int));
            data.Columns.Add("PaymentTypeID", typeof(int));
            data.Columns.Add("Type", typeof(int));
            data.Columns.Add("OFXCode", typeof(string));
            data.Columns.Add("IsCredit", typeof(int));
            data.Columns.Add("Observation", typeof(string));

            // Every entry event must carry a non-null Entry, because Date, AccountID,
            // PaymentTypeID, Type, OFXFileEntryID, IsCredit and Observation are read from it; an
            // empty list gives a table with columns and no rows.
            foreach (var ee in EntryEvents)
            {
                // The enum Type is cast to int and IsCredit turned into 1 or -1 so each value fits
                // its typed column; for example a debit entry fills the IsCredit column with -1.
                data.Rows.Add(ee.EntryEventID, ee.EventID, ee.EntryID, ee.Balance,
                                ee.Discount, ee.Interest, ee.Amortized, ee.Value,
                                ee.Single, ee.Entry.Date, ee.Entry.AccountID, ee.Entry.PaymentTypeID,
                                (int)ee.Entry.Type, ee.Entry.OFXFileEntryID, ee.Entry.IsCredit ? 1 : -1, ee.Entry.Observation);
            }

            return data;
        }

        /// <summary>
        /// Each filter is sent only when it has a value; null or empty ones are left out of the
        /// parameter set, so a call with no arguments sends only installID.
        /// </summary>
        public List<FinancialEventXls> ExportData(string searchString = null, int? signal = null, bool? overdue = null,
            bool? payed = null, DateTime? dueDateFrom = null, DateTime? dueDateTo = null, int? managementAccountID = null, int? paymentTypeID = null, string beneficiaryName = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            if (!String.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }
            if (signal != null)
            {
                parameters.Add("signal", signal);
            }
            if (overdue != null)
            {
                // Nullable booleans become 1 or 0 only when they are set; null sends nothing for
                // that filter.
                parameters.Add("isOverdue", overdue.Value == true ? 1 : 0);
            }
            if (payed != null)
            {
                // This method sends the paid filter as isPaid, while GetPagedList sends it as
                // isPayed.
                parameters.Add("isPaid", payed.Value == true ? 1 : 0);
            }
            if (dueDateFrom != null)
            {
                parameters.Add("dueDateFrom", dueDateFrom);
            }
            if (dueDateTo != null)
            {
                parameters.Add("dueDateTo", dueDateTo);
            }
            if (managementAccountID != null)
            {
                parameters.Add("managementAccountID", managementAccountID);
            }
            if (paymentTypeID != null)
            {
                parameters.Add("paymentTypeID", paymentTypeID);
            }
            // Empty strings are treated like null here, but a whitespace-only name is still sent.
            if (!String.IsNullOrEmpty(beneficiaryName))
            {
                parameters.Add("beneficiaryName", beneficiaryName);
            }


            return Database.Query<FinancialEventXls>("EventExportXls", parameters, logger);
        }

        /// <summary>
        /// Pages default to page 1 of 20 rows; page and pageSize are sent both as parameters and to
        /// QueryPagedList.
        /// </summary>
        public PagedList<FinancialEvent> GetPagedList(int page = 1, int pageSize = 20, string searchString = null, int? signal = null, bool? overdue = null,
            bool? payed = null, DateTime? dueDateFrom = null, DateTime? dueDateTo = null, int? managementAccountID = null, int? paymentTypeID = null, string beneficiaryName = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            if (signal != null)
            {
                parameters.Add("signal", signal);
            }
            if (!String.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }
            if (overdue != null)
            {
                parameters.Add("isOverdue", overdue.Value == true ? 1 : 0);
            }
            if (payed != null)
            {
                parameters.Add("isPayed", payed.Value == true ? 1 : 0);
            }
            if (dueDateFrom != null)
            {
                parameters.Add("dueDateFrom", dueDateFrom);
            }
            if (dueDateTo != null)
            {
                parameters.Add("dueDateTo", dueDateTo);
            }
            if (managementAccountID != null)
            {
                parameters.Add("managementAccountID", managementAccountID);
            }
            if (paymentTypeID != null)
            {
                parameters.Add("paymentTypeID", paymentTypeID);
            }
            // Unlike ExportData, whitespace-only names are also skipped here, and the parameter is
            // named BeneficiaryName.
            if (!String.IsNullOrWhiteSpace(beneficiaryName))
            {
                parameters.Add("BeneficiaryName", beneficiaryName);
            }

            // Result1 is the page of events and Result2 the persons referenced by them.
            var result = Database.QueryPagedList<FinancialEvent, Person>("EventPagedList", page, pageSize, parameters, logger, commandTimeout: 180);

            var queryResult = result.Result1;
            var personList = result.Result2;

            // When no persons come back, each event keeps whatever Person it had from mapping;
            // otherwise each gets the first person with a matching PersonID, or null if there is
            // none.
            if (personList.Count > 0)
            {
                queryResult.Items.ForEach(x =>
                {
                    x.Person = personList.Where(y => y.PersonID == x.PersonID).FirstOrDefault();
                });
            }

            return queryResult;
        }

        /// <summary>
        /// Returns events between the two dates with no linked entries, person or payment type.
        /// </summary>
        public List<FinancialEvent> ListByInterval(DateTime startDate, DateTime endDate)
        {
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);

            return Database.Query<FinancialEvent>("OfxListEventsByInterval", parameters, logger);
        }

        /// <summary>
        /// Traz lista de Eventos (contas a receber, pagar e transferências) para a conciliação bancária.
        /// </summary>
        /// <param name="startDate">Data inicial (a partir da data próxima do fechamento bancário).</param>
        /// <param name="endDate">Data final (data de vencimento mais 15 dias para transferências).</param>
        /// <param name="isCredit">Crédito (CR) ou Débito (CP).</param>
        public List<FinancialEvent> ListForReconciliation(DateTime startDate, DateTime endDate, bool isCredit, string query = null)
        {
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("StartDate", startDate);
            parameters.Add("EndDate", endDate);
            parameters.Add("IsCredit", isCredit);
            if (!String.IsNullOrEmpty(query))
            {
                parameters.Add("Query", query);
            }

            var result = Database.QueryMultiple<FinancialEvent, PaymentType>("OfxListReconciliationEvents", parameters, logger, commandTimeout: 180);
            var eventList = result.Result1;
            var paymentTypes = result.Result2;

            // Each event's PaymentType is the payment type whose ID equals its
            // DefaultPaymentTypeID, or null when none matches.
            eventList.ForEach(p => p.PaymentType = paymentTypes.FirstOrDefault(x => x.PaymentTypeID == p.DefaultPaymentTypeID));

            return eventList;
        }
        /// <summary>
        /// Traz eventos (contas) por uma lista de ids
        /// </summary>
        /// <param name="eventIDList">"1,2,3,4"</param>
        public List<FinancialEvent> ListByIDList(string eventIDList, bool isCredit)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("IsCredit", isCredit);
            parameters.Add("EventIDList", eventIDList);

            var queryResult = Database.QueryMultiple<FinancialEvent, FinancialManagementAccount>("EventGetByIDList", parameters, logger, commandTimeout: 180);

            var financialEventList = queryResult.Result1;
            var managementAccounts = queryResult.Result2;
            foreach (var ee in financialEventList)
            {
                // ManagementAccount is left null for events whose ManagementAccountID has no match
                // in the second result set.
                ee.ManagementAccount = managementAccounts.FirstOrDefault(x => x.ManagementAccountID == ee.ManagementAccountID);
            }

            return financialEventList;
        }

        /// <summary>
        /// Sends only the install and event ID and returns nothing, so the caller cannot tell from
        /// this method whether a row was removed.
        /// </summary>
        public void Delete(int eventID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("eventID", eventID);

            Database.Execute("EventDelete", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Verifica se é a primeira conta da empresa
        /// </summary>
        public bool Exists()
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("InstallID", installAttributes.ClientId);

            return Database.ExecuteScalar("FinancialEventExists", dynamicParameters, logger) > 0;
        }

        /// <summary>
        /// The sale order ID is sent as OriginKey, so the lookup goes through the event's origin
        /// key.
        /// </summary>
        public List<FinancialEvent> GetBySaleOrderID(int saleOrderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("OriginKey", saleOrderID);
            return Database.Query<FinancialEvent>("EventGetBySaleOrder", parameters, this.logger);
        }

        /// <summary>
        /// Takes the same comma-separated ID string as ListByIDList and links each event to its
        /// client and that client's addresses.
        /// </summary>
        public List<FinancialEvent> GetEventAndClientByIDList(string eventIDList)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EventIDList", eventIDList);

            var result = Database.QueryMultiple<FinancialEvent, RalsaZo.Models.Person.Client, RalsaZo.Models.Person.ClientAddress>("GetEventAndClientByIDList", parameters, logger, commandTimeout: 180);

            var eventList = result.Result1.ToList();
            var clientList = result.Result2.ToList();
            var clientAddressList = result.Result3.ToList();

            foreach (var currentEvent in eventList)
            {
                // Clients are matched by ClientID against the event's PersonID; an event with no
                // match keeps Client null and gets no addresses.
                currentEvent.Client = clientList.FirstOrDefault(x => x.ClientID == currentEvent.PersonID);

                if (currentEvent.Client != null)
                {
                    // Only addresses whose ClientID equals the client's are kept; a client with
                    // none gets an empty list, not null.
                    currentEvent.Client.ClientAddressList = clientAddressList.Where(x => x.ClientID == currentEvent.Client?.ClientID).ToList();
                }

            }

            return eventList;
        }

        /// <summary>
        /// totalBalance must be assigned on every path, so it is set before the person linking; it
        /// reads TotalBalance from the first row of the page.
        /// </summary>
        public PagedList<FinancialEvent> GetReceivableOverduePagedList(out double? totalBalance, int page = 1, int pageSize = 20, int? orderByColumn = null, bool? orderByAsc = null,
           string searchString = null, DateTime? dueDateFrom = null, DateTime? dueDateTo = null, int? managementAccountID = null, int? paymentTypeID = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // Sort column and direction are sent only when given; null leaves them out of the
            // parameter set.
            if (orderByColumn != null)
            {
                parameters.Add("orderByColumn", orderByColumn);
            }
            if (orderByAsc != null)
            {
                parameters.Add("orderByAsc", orderByAsc);
            }
            if (!String.IsNullOrEmpty(searchString))
            {
                parameters.Add("searchString", searchString);
            }
            if (dueDateFrom != null)
            {
                parameters.Add("dueDateFrom", dueDateFrom);
            }
            if (dueDateTo != null)
            {
                parameters.Add("dueDateTo", dueDateTo);
            }
            if (managementAccountID != null)
            {
                parameters.Add("managementAccountID", managementAccountID);
            }
            if (paymentTypeID != null)
            {
                parameters.Add("paymentTypeID", paymentTypeID);
            }

            var result = Database.QueryPagedList<FinancialEvent, Person>("EventOverduePagedList", page, pageSize, parameters, logger, commandTimeout: 180);
            var queryResult = result.Result1;
            var personList = result.Result2;

            // An empty page gives null; for example a page with rows whose first TotalBalance is
            // 150.5 yields 150.5, read from that row.
            totalBalance = queryResult.Items.FirstOrDefault()?.TotalBalance;

            // Persons are linked the same way as in GetPagedList; with an empty person list,
            // events keep their existing Person.
            if (personList.Count > 0)
            {
                //atribui o fornecedor a conta
                queryResult.Items.ForEach(x =>
                {
                    x.Person = personList.Where(y => y.PersonID == x.PersonID).FirstOrDefault();
                });
            }

            return queryResult;
        }

        /// <summary>
        /// Only the EventID of each given event is used; the IDs are joined into one string, so
        /// events 5 and 9 become "5,9", and the events come back fresh from the database.
        /// </summary>
        public List<FinancialEvent> ExportCnab(List<FinancialEvent> eventIDList)
        {

            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            // A null list throws here; an empty list sends an empty string.
            parameters.Add("EventIDList", String.Join(",", eventIDList.Select(x => x.EventID.ToString()).ToArray()));

            var result = Database.QueryMultiple<FinancialEvent, FinancialEntryEvent, FinancialEntry, Person>(
                "CnabList", parameters, logger, commandTimeout: 180);

            var financialEventList = result.Result1;
            var financialEntryEvents = result.Result2;
            var financialEntries = result.Result3;
            var persons = result.Result4;


            foreach (var financialEvent in financialEventList)
            {
                // Entry events are grouped by EventID for each event; the null-conditional
                // operators leave EntryEvents null only when the whole entry-event result set is
                // null, otherwise an event with none gets an empty list.
                financialEvent.EntryEvents = financialEntryEvents?.Where(x => x.EventID == financialEvent.EventID).ToList();
                if (financialEvent.EntryEvents != null)
                    foreach (var entryEvent in financialEvent.EntryEvents)
                    {
                        // FirstOrDefault leaves Entry null when the entry is missing, unlike Get
                        // and ListByOperationNumber where First would throw.
                        entryEvent.Entry = financialEntries?.FirstOrDefault(x => x.EntryID == entryEvent.EntryID);
                    }
                // Person is null when no row in the fourth result set has the event's PersonID.
                financialEvent.Person = persons?.FirstOrDefault(x => x.PersonID == financialEvent.PersonID);
            }

            return financialEventList;
        }

        /// <summary>
        /// Sends the new date as DateExtend for the given event and returns nothing.
        /// </summary>
        public void SaveEventExtendDate(int eventID, DateTime extendDate)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EventID", eventID);
            parameters.Add("DateExtend", extendDate);

            Database.Execute("ExtendEventDateUpdate", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Busca as contas que tem vencimento no dia atual (inicio e fim do dia atual)
        /// </summary>
        /// <param name="referenceDate">Data referência</param>
        /// <param name="inicialAccountDate">Data inicial para consulta</param>
        /// <param name="threshold">Tolerância (janela) para considerar uma conta quitada</param>
        public FinancialEventCount GetPayableAndReceivableCount(DateTime referenceDate, DateTime inicialAccountDate, double threshold = 0.01)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("BaseDate", inicialAccountDate);
            parameters.Add("ReferenceDate", referenceDate);
            parameters.Add("Threshold", threshold);

            // Only the first row is used; FirstOrDefault returns null when the procedure yields no
            // rows.
            var queryResult = Database.Query<FinancialEventCount>("EventGetCount", parameters, logger);

            return queryResult.FirstOrDefault();
        }
    }
}
