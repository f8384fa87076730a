/*
 * Matches bank statement entries against the database. The caller's entries go to "LoadOFXEntries"
 * as a dbo.OfxEntryTableType table-valued parameter. Three result sets come back: statement rows,
 * financial entries and financial events. Each returned row is then linked in memory to its entry
 * and event by ID, and gets back the ReceiptUrl of the input entry with the same Code. The private
 * helper fills the table by position, so its columns follow the table type's order.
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
    public class BankStatementDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BankStatementDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<BankStatementEntry> LoadBankStatetmentEntries(int accountID, List<BankStatementEntry> entries)
        {
            var parameter = CreateBankStatementEntriesParameter(entries);

            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("AccountID", accountID);
            param.Add("OfxEntries", Database.GetTableValueParameter(parameter, "dbo.OfxEntryTableType"));

            var items = Database.QueryMultiple<BankStatementEntry, FinancialEntry, FinancialEvent>(
                "LoadOFXEntries", param, 
                    logger, 180);

            var resultOfx = items.Result1;
            var financialEntries = items.Result2;
            var financialEvents = items.Result3;

            // ForEach changes the returned objects in place, so the list handed back is the one
            // the query produced, now enriched.
            resultOfx.ForEach(e =>
            {
                // An EntryID of 0 stands for no link and gives null at once. A nonzero ID with no
                // matching entry also ends as null through FirstOrDefault.
                e.Entry = e.EntryID == 0 ? null : financialEntries.FirstOrDefault(ee => ee.EntryID == e.EntryID);
                // ReceiptUrl is not among the table columns sent, so it is copied back from the
                // caller's entry with the same Code. Each returned Code is expected to be present
                // in the input. With duplicate codes, the first input entry wins.
                e.ReceiptUrl = entries.FirstOrDefault(ee => ee.Code == e.Code).ReceiptUrl;
                e.Event = e.EventID == 0 ? null : financialEvents.FirstOrDefault(ev => ev.EventID == e.EventID);
            });

            return resultOfx;
        }

        private DataTable CreateBankStatementEntriesParameter(List<BankStatementEntry> bankStatementEntries)
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("Code", typeof(string));
            dataTable.Columns.Add("AlternativeCode", typeof(string));
            dataTable.Columns.Add("Date", typeof(string));
            dataTable.Columns.Add("Description", typeof(string));
            dataTable.Columns.Add("Value", typeof(decimal));
            dataTable.Columns.Add("Checknum", typeof(string));
            dataTable.Columns.Add("Obs", typeof(string));
            dataTable.Columns.Add("DiscardID", typeof(int));
            dataTable.Columns.Add("EntryID", typeof(int));
            dataTable.Columns.Add("EventID", typeof(int));
            dataTable.Columns.Add("Events", typeof(int));
            dataTable.Columns.Add("Ocurrences", typeof(int));

            // A null list still gives a table with all columns and no rows, so the procedure gets
            // a well-formed parameter.
            if (bankStatementEntries != null)
            {
                foreach (var bse in bankStatementEntries)
                {
                    // Values go in column order. Date is written to a string column, and the
                    // DiscardID, EntryID, EventID, Events and Ocurrences columns are always sent
                    // as 0 from here.
                    dataTable.Rows.Add(new object[] {
                        bse.Code,
                        bse.AlternativeCode,
                        bse.Date,
                        bse.Description,
                        bse.Value,
                        bse.Checknum,
                        bse.Obs,
                        0,
                        0,
                        0,
                        0,
                        0 });
                }
            }

            return dataTable;
        }
    }
}
