/*
 * Links receivable reconciliation file entries (OFX codes) to financial entries and events through
 * stored procedures, each scoped by the install's ClientId. AddFinancialEntry and
 * AcceptSuggestedEvent each run a procedure whose scalar result becomes EntryID. They then reload
 * that entry through FinancialEntryDataAccess and return the same object they were given, now
 * updated. DiscardFileEntry returns a scalar, and RecoverFileEntry takes a discard ID.
 * LoadReceivableReconciliationEntriesFull sends a list as a table-valued parameter and joins the
 * two result sets back in memory.
 */
using System;
using Dapper;
using System.Data;
using System.Linq;
using System.Transactions;
using DbType = System.Data.DbType;
using RalsaZo.Utils;
using RalsaZo.Models.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Financial
{
    public class ReceivableReconciliationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ReceivableReconciliationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Preconditions: receivableEntry.Entry must be non-null, because its ManagementAccountID
        /// and Observation are read. Date must parse under pt-BR, or DateTime.Parse throws. The
        /// Entry object is replaced after the insert.
        /// </summary>
        public ReceivableReconciliationEntry AddFinancialEntry(ReceivableReconciliationEntry receivableEntry)
        {
            var prms = new DynamicParameters();

            prms.Add("InstallID", installAttributes.ClientId);
            prms.Add("AccountID", receivableEntry.AccountID);
            prms.Add("ManagementAccountID", receivableEntry.Entry.ManagementAccountID);
            prms.Add("OfxCode", receivableEntry.Code);
            var br = new System.Globalization.CultureInfo("pt-BR");
            // pt-BR reads day before month. With NoCurrentDateDefault, a time-only string gets the
            // date 1/1/0001 instead of today.
            prms.Add("Date", DateTime.Parse(receivableEntry.Date, br, System.Globalization.DateTimeStyles.NoCurrentDateDefault));
            // The sign is dropped, so the procedure only receives the magnitude: -150.00 and
            // 150.00 both send 150.00.
            prms.Add("Value", receivableEntry.Value < 0 ? receivableEntry.Value * -1 : receivableEntry.Value);
            prms.Add("Description", receivableEntry.Description);

            // Optional values are left out when they are empty or not positive, so the procedure
            // falls back to its own defaults for them.
            if (!string.IsNullOrEmpty(receivableEntry.Entry.Observation))
                prms.Add("OfxObservation", receivableEntry.Entry.Observation);
            if (receivableEntry.EntryID > 0)
                prms.Add("EntryID", receivableEntry.EntryID);

            if (receivableEntry.Event != null)
            {
                if (receivableEntry.Event.IssueDate.HasValue)
                    prms.Add("IssueDate", receivableEntry.Event.IssueDate.Value);
                // The four person parameters are sent together or not at all. A null Person or a
                // PersonID of 0 sends none of them.
                if (receivableEntry.Event.Person != null
                    && receivableEntry.Event.Person.PersonID > 0)
                {
                    prms.Add("PersonID", receivableEntry.Event.Person.PersonID);
                    prms.Add("IsClient", receivableEntry.Event.Person.IsClient);
                    prms.Add("IsSupplier", receivableEntry.Event.Person.IsSupplier);
                    prms.Add("IsEmployee", receivableEntry.Event.Person.IsEmployee);
                }
            }
            // A FeeValue of zero or less is not sent.
            if (receivableEntry.FeeValue > 0)
                prms.Add("FeeValue", receivableEntry.FeeValue);
            prms.Add("PaymentTypeID", receivableEntry.PaymentTypeID);
            
            var eventID = Database.ExecuteScalar("ReceivableAddFinancialEntry", prms, logger);

            receivableEntry.EntryID = eventID;
            // The reload gives the caller the stored entry, not the partial one that was passed
            // in.
            receivableEntry.Entry = new FinancialEntryDataAccess(installAttributes, logger).Get(receivableEntry.EntryID);
            
            return receivableEntry;
        }

        public void UnlinkFinancialEntry(int entryID)
        {
            var prms = new DynamicParameters();

            prms.Add("InstallID", installAttributes.ClientId);
            prms.Add("EntryID", entryID);

            Database.Execute("OfxUnlinkFinancialEntry", prms, logger, 180);
        }

        /// <summary>
        /// The date goes to the procedure as the raw string, unlike the add and accept paths, which
        /// parse it first.
        /// </summary>
        public int DiscardFileEntry(int accountID, string code, string date)
        {
            var prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("accountID", accountID);
            prms.Add("ofxCode", code);
            prms.Add("ofxDate", date);

            return Database.ExecuteScalar("OfxDiscardFileEntry", prms, logger);
        }

        public void RecoverFileEntry(int discardID)
        {
            var prms = new DynamicParameters();
            prms.Add("InstallID", installAttributes.ClientId);
            prms.Add("DiscardID", discardID);
            Database.Execute("OfxRecoverFileEntry", prms, logger, 180);
        }

        /// <summary>
        /// Unlike AddFinancialEntry, Value is sent with its sign and FeeValue is always sent. The
        /// observation comes from Obs, not Entry.Observation.
        /// </summary>
        public ReceivableReconciliationEntry AcceptSuggestedEvent(ReceivableReconciliationEntry ofxFileEntry)
        {
            var prms = new DynamicParameters();
            prms.Add("InstallID", installAttributes.ClientId);
            prms.Add("EventId", ofxFileEntry.SuggestedEventID);
            prms.Add("AccountId", ofxFileEntry.AccountID);
            // This parse uses pt-BR, like AddFinancialEntry's parse.
            // The same date string therefore reads the same here wherever it runs.
            prms.Add("Date", DateTime.Parse(ofxFileEntry.Date, new System.Globalization.CultureInfo("pt-BR"), System.Globalization.DateTimeStyles.NoCurrentDateDefault));
            prms.Add("Value", ofxFileEntry.Value);
            prms.Add("FeeValue", ofxFileEntry.FeeValue);
            prms.Add("Description", ofxFileEntry.Description);
            prms.Add("OfxCode", ofxFileEntry.Code);
            if (!string.IsNullOrEmpty(ofxFileEntry.Obs)) 
                prms.Add("OfxObservation", ofxFileEntry.Obs);
            ofxFileEntry.EntryID = Database.ExecuteScalar("ReceivableAcceptSeggestedEvent", prms, logger);
            ofxFileEntry.Entry = new FinancialEntryDataAccess(installAttributes, logger).Get(ofxFileEntry.EntryID);
            return ofxFileEntry;
        }

        /// <summary>
        /// accountID is not sent to the procedure. It is only stamped onto each returned entry.
        /// </summary>
        public List<ReceivableReconciliationEntry> LoadReceivableReconciliationEntriesFull(int accountID, List<ReceivableReconciliationEntry> entries)
        {
            var tbl = CreateReceivableReconciliationEntryFullParameter(entries);

            var prms = new DynamicParameters();
            prms.Add("InstallID", installAttributes.ClientId);
            prms.Add("ReceivableReconciliationEntries", Database.GetTableValueParameter(tbl, "dbo.ReceivableReconciliationEntryFullTableType"));

            // Result1 holds the entries and Result2 the suggested events they may point to.
            var result = Database.QueryMultiple<ReceivableReconciliationEntry, FinancialEvent>("LoadReceivableReconciliationEntriesFull", prms, logger, 180);
            var ofxEntries = result.Result1;
            var suggestedEvents = result.Result2;
            var entryDataAccess = new FinancialEntryDataAccess(installAttributes, logger);
            ofxEntries.ForEach(e => {
                // A SuggestedEventID of 0 gives null. Otherwise the first event with a matching
                // EventID is used, or null if none came back.
                e.SuggestedEvent = e.SuggestedEventID == 0? null: suggestedEvents.FirstOrDefault(ev => ev.EventID == e.SuggestedEventID);
                // This runs one separate Get per linked entry, so a list with n linked entries
                // makes n further database calls.
                e.Entry = e.EntryID == 0? null: entryDataAccess.Get(e.EntryID);
                e.AccountID = accountID;

            });
            return ofxEntries;
        }

        /// <summary>
        /// Rows are added by position, so the column order here must match
        /// dbo.ReceivableReconciliationEntryFullTableType. A null list gives an empty table that
        /// still has all columns.
        /// </summary>
        private DataTable CreateReceivableReconciliationEntryFullParameter(List<ReceivableReconciliationEntry> ofxEntries)
        {
            var tbl = new DataTable();
            tbl.Columns.Add("Code", typeof(string));
            tbl.Columns.Add("Date", typeof(string));
            tbl.Columns.Add("Description", typeof(string));
            tbl.Columns.Add("Value", typeof(decimal));
            tbl.Columns.Add("NumberInstallments", typeof(int));
            tbl.Columns.Add("FeeValue", typeof(decimal));
            tbl.Columns.Add("PaymentTypeID", typeof(int));
            tbl.Columns.Add("Checknum", typeof(string));
            tbl.Columns.Add("Obs", typeof(string));
            tbl.Columns.Add("DiscardID", typeof(int));
            tbl.Columns.Add("EntryID", typeof(int));
            tbl.Columns.Add("EventID", typeof(int));
            tbl.Columns.Add("Events", typeof(int));
            tbl.Columns.Add("Ocurrences", typeof(int));
            tbl.Columns.Add("Balance", typeof(decimal));
            tbl.Columns.Add("SuggestedEventID", typeof(int));

            if (ofxEntries != null)
            {
                foreach (var e in ofxEntries)
                {
                    // DiscardID, EntryID, EventID, Events and Ocurrences are always sent as 0.
                    // Balance and SuggestedEventID come from the entry.
                    tbl.Rows.Add(
                        e.Code,
                        e.Date,
                        e.Description,
                        e.Value,
                        e.NumberInstallments,
                        e.FeeValue,
                        e.PaymentTypeID,
                        e.Checknum,
                        e.Obs,
                        0,
                        0,
                        0,
                        0,
                        0,
                        e.Balance,
                        e.SuggestedEventID
                        );
                }
            }

            return tbl;
        }
    }
}
