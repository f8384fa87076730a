/*
 * Reads, creates, updates and deletes financial entries through stored procedures, and sends the
 * install's client id with every call so that each call is scoped to one install. Get loads an
 * entry, its account, its payment type and its entry events in one multi-result query, then links
 * each event to its financial event and management account in memory. The insert and update
 * methods flatten the entry's events into a table-valued parameter with the private builder and
 * run their procedure. They then call Get, so callers receive the entry as stored, with its
 * related objects attached.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Financial
{
    public class FinancialEntryDataAccess
    {
        /// <summary>
        /// Its ClientId is passed as the install parameter of every procedure call in this class.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
    
            public FinancialEntryDataAccess(InstallAttributes installAttributes, ILogger logger)
            {
                this.installAttributes = installAttributes;
                this.logger = logger;
            }

        public FinancialEntry Get(int entryID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EntryID", entryID);

            // The six result sets map to the type arguments in order: Result1 holds entries,
            // Result2 accounts, and so on through management accounts in Result6. Reordering the
            // type list changes which set each property holds.
            var result = Database.QueryMultiple<FinancialEntry, FinancialAccount, PaymentType, FinancialEntryEvent, FinancialEvent, FinancialManagementAccount>("EntryGet", parameters, logger, 180);

            // If no entry matches EntryID, FirstOrDefault returns null and null is returned.
            var financialEntry = result.Result1.FirstOrDefault();
            if (financialEntry == null)
                return null;
            // Account and PaymentType take the first row of their sets, and stay null when a set
            // is empty.
            financialEntry.Account = result.Result2.FirstOrDefault();
            financialEntry.PaymentType = result.Result3.FirstOrDefault();
            financialEntry.EntryEvents = result.Result4;

            var financialEvents = result.Result5;
            var managementAccounts = result.Result6;

            // Events are joined by EventID. An entry event with no matching financial event keeps
            // a null Event and skips the management account lookup, which would otherwise
            // dereference null.
            foreach (var ee in financialEntry.EntryEvents)
            {
                ee.Event = financialEvents.FirstOrDefault(x => x.EventID == ee.EventID);
                if (ee.Event != null)
                {
                    ee.Event.ManagementAccount = managementAccounts.FirstOrDefault(x => x.ManagementAccountID == ee.Event.ManagementAccountID);
                }
            }

            return financialEntry;
        }

        public int CheckEntryAccount(int accountID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("AccountID", accountID);

            // The single value the procedure yields is returned unchanged; what it means is
            // decided by the procedure.
            return Database.ExecuteScalar("CheckEntryAccount", parameters, logger);
        }

        private DataTable CreateEntryMultpleEventsParameter(List<FinancialEntryEvent> EntryEvents)
        {
            var dataTableTemp = new DataTable();
            dataTableTemp.Columns.Add("EventID", typeof(int));
            dataTableTemp.Columns.Add("Balance", typeof(decimal));
            dataTableTemp.Columns.Add("Discount", typeof(decimal));
            dataTableTemp.Columns.Add("Interest", typeof(decimal));
            dataTableTemp.Columns.Add("Amortized", typeof(decimal));
            dataTableTemp.Columns.Add("Value", typeof(decimal));
            dataTableTemp.Columns.Add("OfxCode", typeof(string));
            dataTableTemp.Columns.Add("EntryId", typeof(int));
            dataTableTemp.Columns.Add("RowNumber", typeof(int));

            // RowNumber counts from 1 in list order, so three events get 1, 2 and 3. An empty list
            // yields a table that has its columns but no rows.
            int i = 1;

            foreach (var entryEvent in EntryEvents)
            {
                // The values are positional and must follow the column order added above. OfxCode
                // and EntryId are always sent as null here.
                dataTableTemp.Rows.Add(entryEvent.EventID, entryEvent.Balance,
                                       entryEvent.Discount, entryEvent.Interest,
                                       entryEvent.Amortized, entryEvent.Value,
                                       null, null, i++);
            }

            return dataTableTemp;
        }

        public FinancialEntry EntryMultipleEventInsert(FinancialEntry financialEntry, bool isSingle = false)
        {
            var entryEvents = CreateEntryMultpleEventsParameter(financialEntry.EntryEvents);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Date", financialEntry.Date);
            parameters.Add("Value", financialEntry.Value);
            parameters.Add("AccountID", financialEntry.AccountID);
            parameters.Add("PaymentTypeID", financialEntry.PaymentTypeID);
            parameters.Add("IsCredit", financialEntry.IsCredit);
            parameters.Add("Observation", financialEntry.Observation);

            // OFXFileEntryID is added only when it has text, so both null and an empty string
            // leave the parameter out.
            if (!string.IsNullOrEmpty(financialEntry.OFXFileEntryID))
            {
                parameters.Add("OFXFileEntryID", financialEntry.OFXFileEntryID);
            }

            // ManagementAccountID is sent only when isSingle is true; otherwise the procedure gets
            // no such parameter.
            if (isSingle)
            {
                parameters.Add("ManagementAccountID", Database.ForeignKeyValue(financialEntry.ManagementAccountID));
            }

            parameters.Add("EntryEvents", Database.GetTableValueParameter(entryEvents, "dbo.EntryMultipleEventTableType"));

            // The scalar result is taken as the new entry's id and reloaded through Get, which
            // returns null if no entry with that id is found.
            var entryID = Database.ExecuteScalar("EntryMultipleEventInsert", parameters, logger);

            return this.Get(entryID);
        }

        public FinancialEntry EntryMultipleEventUpdate(FinancialEntry financialEntry, bool isSingle = false)
        {
            var entryEvents = CreateEntryMultpleEventsParameter(financialEntry.EntryEvents);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EntryID", financialEntry.EntryID);
            parameters.Add("Date", financialEntry.Date);
            parameters.Add("Value", financialEntry.Value);
            parameters.Add("AccountID", financialEntry.AccountID);
            parameters.Add("PaymentTypeID", financialEntry.PaymentTypeID);
            parameters.Add("IsCredit", financialEntry.IsCredit);
            parameters.Add("Observation", financialEntry.Observation);

            if (!string.IsNullOrEmpty(financialEntry.OFXFileEntryID))
            {
                parameters.Add("OFXFileEntryID", financialEntry.OFXFileEntryID);
            }

            if (isSingle)
            {
                parameters.Add("ManagementAccountID", Database.ForeignKeyValue(financialEntry.ManagementAccountID));
            }

            parameters.Add("EntryEvents", Database.GetTableValueParameter(entryEvents, "dbo.EntryMultipleEventTableType"));

            // The update returns no id, so the entry is reloaded by its own EntryID, and the
            // result reflects the database after the procedure ran.
            Database.Execute("EntryMultipleEventUpdate", parameters, logger, 180);

            return this.Get(financialEntry.EntryID);
        }

        public void Delete(int entryID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("entryID", entryID);

            // No result is read back, so this method does not report whether an entry with that id
            // existed.
            Database.Execute("EntryDelete", parameters, logger, 180);
        }
    }
}
