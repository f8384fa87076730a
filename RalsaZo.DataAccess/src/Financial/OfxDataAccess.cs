/*
 * Moves bank statement (OFX) transactions between parsed tables and SQL Server stored procedures,
 * which match them against financial entries and events. LoadOfxEntriesFromXml and
 * LoadOfxEntriesFullFromXml turn each DataTable row into an OfxFileEntry, normalizing its date,
 * amount and code. They then pass the list as a table-valued parameter to LoadOfxEntries or
 * LoadOfxEntriesFull, which attach the linked entries and events that the database returns.
 * ListFileEntriesFromXml instead bulk-copies the rows into a named table, which RemoveTempTable
 * can drop by the same name. The remaining methods each run one procedure to reconcile, add,
 * discard, recover or unlink a single transaction, and most calls send the install's ClientId to
 * scope the data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Financial
{
    /// <summary>
    /// Holds no state besides the two constructor values, so one instance can serve repeated calls;
    /// each method builds its own DynamicParameters.
    /// </summary>
    public class OfxDataAccess
    {
        /// <summary>
        /// Its ClientId is sent as the install id to the stored procedures that take one.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public OfxDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Entry must be non-null. The date is parsed as pt-BR, like the parse used in
        /// InsertFinancialEntry.
        /// </summary>
        public void UpdateFinancialEvent(OfxFileEntry ofxFileEntry)
        {
            // NoCurrentDateDefault means a string holding only a time gets the minimum date
            // instead of today's. A malformed string throws FormatException before any database
            // call.
            var date = DateTime.Parse(ofxFileEntry.Date, new CultureInfo("pt-BR", true), System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            var dbargs = new DynamicParameters();
            dbargs.Add("installID", installAttributes.ClientId);
            dbargs.Add("accountId", ofxFileEntry.Entry.AccountID);
            dbargs.Add("eventId", ofxFileEntry.EventID);
            dbargs.Add("date", date);

            // Only the magnitude is sent, so a Value of -150.00 goes as 150.00. No credit or debit
            // flag is passed here, unlike InsertFinancialEntry.
            dbargs.Add("value", ofxFileEntry.Value < 0 ? ofxFileEntry.Value*-1 : ofxFileEntry.Value);

            dbargs.Add("description", ofxFileEntry.Description);
            dbargs.Add("ofxCode", ofxFileEntry.Code);
            // Observation is read from the attached Entry, not from Obs, so Entry must be set as
            // well.
            dbargs.Add("ofxObservation", ofxFileEntry.Entry.Observation);

            // Whatever scalar the procedure returns is stored as EntryID without a success check,
            // unlike InsertFinancialEntry and AddFinancialEntry.
            ofxFileEntry.EntryID = Database.ExecuteScalar("OfxUpdateFinancialEvent", dbargs, logger);
        }

        public void InsertFinancialEntry(OfxFileEntry ofxFileEntry)
        {
            var dbargs = new DynamicParameters();
            dbargs.Add("installID", installAttributes.ClientId);
            dbargs.Add("accountId", ofxFileEntry.Entry.AccountID);
            dbargs.Add("eventId", ofxFileEntry.EventID);
            dbargs.Add("ofxCode", ofxFileEntry.Code);
            var cult = new CultureInfo("pt-BR", true);
            // Uses the same pt-BR parse as UpdateFinancialEvent, so Date must be day-first text;
            // the dd/MM/yyyy form written by ListFileEntriesFromXml fits.
            dbargs.Add("date", DateTime.Parse(ofxFileEntry.Date, cult, System.Globalization.DateTimeStyles.NoCurrentDateDefault));

            dbargs.Add("value", ofxFileEntry.Value < 0 ? ofxFileEntry.Value * -1 : ofxFileEntry.Value);

            dbargs.Add("managementAccountId", ofxFileEntry.Entry.ManagementAccountID);
            // The sign travels separately: a negative Value gives -1, and zero or positive gives
            // 1. For example, Value -150.00 becomes value 150.00 with isCredit -1.
            dbargs.Add("isCredit", ofxFileEntry.Value < 0 ? -1 : 1);
            dbargs.Add("description", ofxFileEntry.Description);
            dbargs.Add("ofxObservation", ofxFileEntry.Entry.Observation);

            var ret = Database.ExecuteScalar("OfxInsertFinancialEntry", dbargs, logger); 

            // A positive scalar is the new entry id. A result of -2 raises the already-reconciled
            // message; zero or any other negative value raises the generic retry message.
            if (ret > 0)
            {
                ofxFileEntry.EntryID = ret;
            }
            else
            {
                if (ret == -2)
                    throw new Exception("Lançamento já conciliado");
                else
                    throw new Exception("Erro ao conciliar lançamento. Tente novamente mais tarde.");
            }
        }

        public void DeleteFinancialEntry(int entryID)
        {
            var dbargs = new DynamicParameters();
            dbargs.Add("installID", installAttributes.ClientId);
            dbargs.Add("entryId", entryID);

            // The 180 here is the same value passed to every Execute call in this class.
            Database.Execute("OfxDeleteFinancialEntry", dbargs, logger, 180);
        }

        public void RemoveTempTable(string tableName)
        { 
            // Any exception inside this block is caught and discarded, so callers get no signal
            // when the drop fails.
            try
            {
                var dbargs = new DynamicParameters();
                dbargs.Add("tableName", tableName);

                Database.Execute("OfxDropTable", dbargs, logger, 180);
            }
            catch (Exception)
            {
                
            }
        }

        public List<OfxFileEntry> ListFileEntriesFromXml(DataTable tableFromXml, string tableName, int accountID)
        {
            var dbargs = new DynamicParameters();
            dbargs.Add("tableName", tableName);
            // The table is created under the caller's name before the copy, because SqlBulkCopy
            // writes only into an existing table. It is not dropped here; RemoveTempTable takes
            // the same name.
            Database.Execute("OfxCreateTable", dbargs, logger, 180);

            // Without ColumnMappings, SqlBulkCopy matches columns by ordinal, so tableFromXml's
            // column order must follow the layout that OfxCreateTable builds.
            using (var bulkCopy = new SqlBulkCopy(Database.GetConnectionString(DatabaseEnum.Erp, logger, true)))
            {
                bulkCopy.DestinationTableName = tableName;
                bulkCopy.WriteToServer(tableFromXml);
            }

            // CheckOfxEntries reads the copied rows back for this account and install; its result
            // columns are read by name below.
            var check = new DataTable();
            dbargs = new DynamicParameters();
            dbargs.Add("id_fin_account", accountID);
            dbargs.Add("id_omega", installAttributes.ClientId);
            dbargs.Add("table_name", tableName);
            check.Load(Database.ExecuteReader("CheckOfxEntries", dbargs, logger));

            var ret = new List<OfxFileEntry>();
            // Kept outside the loop so each catch can report the raw text of the field that
            // failed.
            string stringValue = null;

            for (int i = 0; i < check.Rows.Count; i++)
            {
                var item = new OfxFileEntry();

                //Ofx Code
                try
                {
                    stringValue = check.Rows[i]["ds_ofx_code"].ToString();
                    item.Code = stringValue;

                    //Date
                    stringValue = check.Rows[i]["ds_ofx_date"].ToString();
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        // When a date text is present it is appended to the code, so Code ends up
                        // as code followed by date; an empty date leaves the code alone.
                        item.Code += stringValue;
                    }
                }
                catch (Exception e)
                {
                    // Each field has its own try, so the message names the zero-based row index
                    // and the field. The inner message is kept only as text, not as
                    // InnerException.
                    throw new InvalidOperationException(string.Format("Erro no registro {0} do Ofx no campo \"Code\", o valor: \"{1}\" é inválido -- {2}", i, stringValue, e.Message));
                }

                //Date
                try
                {
                    stringValue = check.Rows[i]["dt_ofx_date"].ToString();
                    // Parsed with the current thread culture, then rewritten as dd/MM/yyyy, the
                    // day-first form that the pt-BR parse in UpdateFinancialEvent and
                    // InsertFinancialEntry reads.
                    item.Date = DateTime.Parse(stringValue).ToString("dd/MM/yyyy");
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(string.Format("Erro no registro {0} do Ofx no campo \"Date\", o valor: \"{1}\" é inválido -- {2}", i, stringValue, e.Message));
                }

                //Memo
                try
                {
                    stringValue = check.Rows[i]["ds_ofx_memo"].ToString();
                    item.Description = stringValue;
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(string.Format("Erro no registro {0} do Ofx no campo \"Description\", o valor: \"{1}\" é inválido -- {2}", i, stringValue, e.Message));
                }

                //Check
                try
                {
                    stringValue = check.Rows[i]["ds_ofx_chknum"].ToString();
                    item.Checknum = stringValue;
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(string.Format("Erro no registro {0} do Ofx no campo \"Checknum\", o valor: \"{1}\" é inválido -- {2}", i, stringValue, e.Message));
                }
                
                //Value
                try
                {
                    stringValue = check.Rows[i]["vl_ofx_value"].ToString();
                    // Both ToString and decimal.Parse use the current culture, so a numeric column
                    // round-trips. Text in another number format throws and is reported as the
                    // Value field.
                    item.Value = decimal.Parse(stringValue);
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(string.Format("Erro no registro {0} do Ofx no campo \"Value\", o valor: \"{1}\" é inválido -- {2}", i, stringValue, e.Message));
                }

                //Obs
                try
                {
                    stringValue = check.Rows[i]["ds_ofx_obs"].ToString();
                    item.Obs = stringValue;
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(string.Format("Erro no registro {0} do Ofx no campo \"Obs\", o valor: \"{1}\" é inválido -- {2}", i, stringValue, e.Message));
                }
                           
                ret.Add(item);
            }

            return ret;
        }

        /// <summary>
        /// Expects column 0 to hold the transaction type, and columns 1 and 2 the date and amount
        /// in either order. Column 3 holds the code; optional columns 4, 5 and 6 hold check number,
        /// description and observation.
        /// </summary>
        public List<OfxFileEntry> LoadOfxEntriesFromXml(int accountID, DataTable tableFromXml)
        {
            var ofxEntries = new List<OfxFileEntry>();

            decimal returnValue;

            foreach (DataRow dataRow in tableFromXml.Rows)
            {
                // Column 2 is tested for a date; when it holds one, the amount is taken from
                // column 1 instead.
                var inverted = CheckInverted(dataRow[2].ToString());

                // Dashes are stripped before slicing, so a dashed year-month-day text collapses to
                // digits and is sliced the same way as a plain one. The amount keeps its dashes,
                // so a leading minus survives.
                var stringValue = (inverted ? dataRow[2].ToString().Trim() : dataRow[1].ToString().Trim()).Replace("-", "");
                var value = inverted ? dataRow[1].ToString().Trim() : dataRow[2].ToString().Trim();

                // A slash after the first character means day/month/year, read from positions 6, 3
                // and 0. Otherwise the first eight characters are read as year, month and day.
                // Either way the result is year-month-day joined by dashes, and a string too short
                // for Substring throws ArgumentOutOfRangeException.
                stringValue =
                    stringValue.IndexOf('/') > 0 ?
                    string.Format("{0}-{1}-{2}", stringValue.Substring(6, 4), stringValue.Substring(3, 2), stringValue.Substring(0, 2)) :
                    string.Format("{0}-{1}-{2}", stringValue.Substring(0, 4), stringValue.Substring(4, 2), stringValue.Substring(6, 2));

                // With both separators present, the dot is taken as thousands and the comma as
                // decimal, so 1.234,56 becomes 1234.56.
                if (value.IndexOf('.') > 0 && value.IndexOf(',') > 0)
                    value = value.Replace(".", "").Replace(",", ".");

                // A lone comma then becomes a dot ("50,25" becomes "50.25"), and TryParse below
                // reads the dot with the invariant culture.
                value = value.Replace(",", ".");

                // Rows whose amount still fails to parse are skipped without error and never reach
                // the database.
                if (decimal.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out returnValue))
                {
                    // A DEBIT row with a positive amount is made negative, while an amount already
                    // negative keeps its sign, so debit rows end at or below zero.
                    if (dataRow[0].ToString() == "DEBIT" && returnValue > 0)
                        returnValue *= -1;

                    // Description comes from column 5 when the table has more than five columns;
                    // check number and obs need more than four and six columns. Date holds the
                    // year-month-day text built above.
                    ofxEntries.Add(new OfxFileEntry
                    {
                        Code = dataRow[3].ToString(),
                        Date = stringValue,
                        Description =
                            tableFromXml.Columns.Count > 5 ? dataRow[5].ToString() :
                            tableFromXml.Columns.Count > 7 ? dataRow[7].ToString() : 
                            null,
                        Value = returnValue,
                        Checknum = tableFromXml.Columns.Count > 4 ? dataRow[4].ToString() : null,
                        Obs = tableFromXml.Columns.Count > 6 ? dataRow[6].ToString() : null
                    });
                }
            }
             
            // Returns the rows LoadOfxEntries reads back from the database, not this list.
            return LoadOfxEntries(accountID, ofxEntries);
        }

        public List<OfxFileEntry> LoadOfxEntriesFullFromXml(OfxFile currentFile, DataTable tableFromXml)
        {
            var ofxEntries = new List<OfxFileEntry>();

            decimal returnValue;
            int memoColumnIndex = 0;
            // Finds the MEMO column by name, ignoring case. If more than one column matches, the
            // last one wins. A match at index 0 is treated as no match, because the check below is
            // memoColumnIndex > 0.
            for (int i = 0; tableFromXml.Columns.Count > i; i++)
            {
                if (tableFromXml.Columns[i].ToString().Equals("MEMO", StringComparison.CurrentCultureIgnoreCase))
                {
                    memoColumnIndex = i;
                }
            }

            foreach (DataRow dataRow in tableFromXml.Rows)
            {
                // Date and amount detection and normalization follow LoadOfxEntriesFromXml step
                // for step.
                var inverted = CheckInverted(dataRow[2].ToString());

                var stringValue = (inverted ? dataRow[2].ToString().Trim() : dataRow[1].ToString().Trim()).Replace("-", "");
                var value = inverted ? dataRow[1].ToString().Trim() : dataRow[2].ToString().Trim();

                stringValue =
                    stringValue.IndexOf('/') > 0 ?
                    string.Format("{0}-{1}-{2}", stringValue.Substring(6, 4), stringValue.Substring(3, 2), stringValue.Substring(0, 2)) :
                    string.Format("{0}-{1}-{2}", stringValue.Substring(0, 4), stringValue.Substring(4, 2), stringValue.Substring(6, 2));

                if (value.IndexOf('.') > 0 && value.IndexOf(',') > 0)
                    value = value.Replace(".", "").Replace(",", ".");

                value = value.Replace(",", ".");

                if (decimal.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out returnValue))
                {
                    if (dataRow[0].ToString() == "DEBIT" && returnValue > 0)
                        returnValue *= -1;

                    var code = "";
                    // The bank number decides how the code is built. With 77 the amount text,
                    // after any DEBIT negation, is appended to column 3; with 336 the code is
                    // replaced entirely; any other bank uses column 3 alone.
                    bool bradesco = currentFile.Bank == 77;
                    bool inter  = currentFile.Bank == 336;
                   
                    code = bradesco ? dataRow[3].ToString() + returnValue : dataRow[3].ToString();

                    if(inter)
                    {
                        // FITID is preferred and REFNUM is the fallback; with neither column,
                        // every row of the file gets a null code.
                        code = tableFromXml.Columns.Contains("FITID") ? dataRow["FITID"].ToString() : tableFromXml.Columns.Contains("REFNUM") ? dataRow["REFNUM"].ToString(): null;

                    }

                    // Description prefers the MEMO column found above, then falls back to column 5
                    // as in LoadOfxEntriesFromXml.
                    ofxEntries.Add(new OfxFileEntry
                    {
                        Code = code,
                        Date = stringValue,
                        Description =
                           memoColumnIndex > 0 ? dataRow[memoColumnIndex].ToString():
                            tableFromXml.Columns.Count > 5 ? dataRow[5].ToString() :
                            tableFromXml.Columns.Count > 7 ? dataRow[7].ToString() :
                            null,
                        Value = returnValue,
                        Checknum = tableFromXml.Columns.Count > 4 ? dataRow[4].ToString() : null,
                        Obs = tableFromXml.Columns.Count > 6 ? dataRow[6].ToString() : null
                    });
                }
            }

            // Only AccountID from currentFile is passed on; Bank served only to build the code.
            return LoadOfxEntriesFull(currentFile.AccountID, ofxEntries);
        }

        /// <summary>
        /// Returns true when the text looks like a date, which tells the callers that the date and
        /// amount columns are swapped.
        /// </summary>
        private bool CheckInverted(string valueToParse)
        {
            valueToParse = valueToParse.Trim().Replace("-", "");

            // Text shorter than eight characters after dashes are removed, such as 150.00, cannot
            // be a date.
            if (valueToParse.Length < 8)
                return false;

            // Ten characters are kept for a slash form long enough to hold day/month/year,
            // otherwise eight for year-month-day.
            valueToParse = valueToParse.Substring(0, valueToParse.IndexOf('/') > 0 && valueToParse.Length >= 10 ? 10 : 8);

            // A dot or comma marks an amount. For example, 1234,5678 is cut to 1234,567 and stops
            // here.
            if ((valueToParse.IndexOf('.') >= 0) || valueToParse.IndexOf(',') >= 0)
                return false;

            // Reached only when a slash is present but the text was cut to eight characters, which
            // is too short for day/month/year.
            if (valueToParse.IndexOf('/') > 0 && valueToParse.Length < 10)
                return false;
             
            valueToParse =
                     valueToParse.IndexOf('/') > 0 ?
                    string.Format("{0}-{1}-{2}", valueToParse.Substring(6, 4), valueToParse.Substring(3, 2), valueToParse.Substring(0, 2)) :
                    string.Format("{0}-{1}-{2}", valueToParse.Substring(0, 4), valueToParse.Substring(4, 2), valueToParse.Substring(6, 2));

            DateTime convertedValue;
            // TryParse uses the current culture. An eight-digit amount such as 12345678 becomes
            // 1234-56-78 and fails, so it is not taken as a date.
            return (DateTime.TryParse(valueToParse, out convertedValue));
        }

        public List<OfxFileEntry> LoadOfxEntries(int accountID, List<OfxFileEntry> entries)
        {
            // The DataTable's column order must match dbo.OfxEntryTableType, because SQL Server
            // reads table-valued parameter columns by position.
            var table = CreateOfxEntriesParameter(entries);

            var dbargs = new DynamicParameters();
            dbargs.Add("InstallID", installAttributes.ClientId);
            dbargs.Add("AccountID", accountID);

            dbargs.Add("OfxEntries", Database.GetTableValueParameter(table, "dbo.OfxEntryTableType"));

            // Expects three result sets in this order: the OFX rows, then the financial entries
            // and the financial events they reference.
            var ret = Database.QueryMultiple<OfxFileEntry, FinancialEntry, FinancialEvent>("LoadOFXEntries", dbargs, logger, 180);

            var ofxFileEntries = ret.Result1;
            var financialEntries = ret.Result2;
            var financialEvents = ret.Result3;

            // An id of zero means no link, and a nonzero id with no matching row also ends as null
            // through FirstOrDefault.
            ofxFileEntries.ForEach(e =>
            {
                e.Entry = e.EntryID == 0 ? null : financialEntries.FirstOrDefault(ee => ee.EntryID == e.EntryID);
                e.Event = e.EventID == 0 ? null : financialEvents.FirstOrDefault(ev => ev.EventID == e.EventID);
            });
         
            return ofxFileEntries;
        }

        /// <summary>
        /// When the list is null, the table is returned with its columns and no rows, so the
        /// procedure still receives a valid parameter.
        /// </summary>
        private DataTable CreateOfxEntriesParameter(List<OfxFileEntry> ofxEntries)
        {
            var table = new DataTable();

            table.Columns.Add("Code", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("Value", typeof(decimal));
            table.Columns.Add("Checknum", typeof(string));
            table.Columns.Add("Obs", typeof(string));

            table.Columns.Add("DiscardID", typeof(int));
            table.Columns.Add("EntryID", typeof(int));
            table.Columns.Add("EventID", typeof(int));
            table.Columns.Add("Events", typeof(int));
            table.Columns.Add("Ocurrences", typeof(int));

            if (ofxEntries != null)
            {
                foreach (var entry in ofxEntries)
                {
                    // The five trailing zeros fill DiscardID, EntryID, EventID, Events and
                    // Ocurrences; values an entry may carry in those fields are not sent.
                    table.Rows.Add(new object[] { entry.Code, entry.Date, entry.Description, entry.Value, entry.Checknum, entry.Obs , 0, 0, 0, 0, 0});
                }
            }

            return table;
        }

        public List<OfxFileEntry> LoadOfxEntriesFull(int accountID, List<OfxFileEntry> entries)
        {
            var table = CreateOfxEntriesFullParameter(entries);

            var dbargs = new DynamicParameters();
            dbargs.Add("InstallID", installAttributes.ClientId);
            dbargs.Add("AccountID", accountID);

            dbargs.Add("OfxEntries", Database.GetTableValueParameter(table, "dbo.OfxEntryFullTableType"));

            // Two result sets come back here: the OFX rows and the events suggested for them.
            var ret = Database.QueryMultiple<OfxFileEntry, FinancialEvent>("LoadOFXEntriesFull", dbargs, logger, 180);

            var ofxFileEntries = ret.Result1;
            var suggestedEvents = ret.Result2;

            // One helper serves the whole loop; its Get runs once for each row with a nonzero
            // EntryID, instead of reading entries from a result set.
            var entryDataAccess = new FinancialEntryDataAccess(installAttributes, logger);

            ofxFileEntries.ForEach(e =>
            {
                e.SuggestedEvent = e.SuggestedEventID == 0 ? null : suggestedEvents.FirstOrDefault(ev => ev.EventID == e.SuggestedEventID);
                e.Entry = e.EntryID == 0 ? null : entryDataAccess.Get(e.EntryID);
            });

            return ofxFileEntries;
        }

        /// <summary>
        /// Builds the same columns as CreateOfxEntriesParameter plus AlternativeCode, Balance and
        /// SuggestedEventID, in the order dbo.OfxEntryFullTableType expects.
        /// </summary>
        private DataTable CreateOfxEntriesFullParameter(List<OfxFileEntry> ofxEntries)
        {
            var table = new DataTable();

            table.Columns.Add("Code", typeof(string));
            table.Columns.Add("AlternativeCode", typeof(string));
            table.Columns.Add("Date", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("Value", typeof(decimal));
            table.Columns.Add("Checknum", typeof(string));
            table.Columns.Add("Obs", typeof(string));

            table.Columns.Add("DiscardID", typeof(int));
            table.Columns.Add("EntryID", typeof(int));
            table.Columns.Add("EventID", typeof(int));
            table.Columns.Add("Events", typeof(int));
            table.Columns.Add("Ocurrences", typeof(int));
            table.Columns.Add("Balance", typeof(decimal));
            table.Columns.Add("SuggestedEventID", typeof(int));

            if (ofxEntries != null)
            {
                foreach (var entry in ofxEntries)
                {
                    // Balance and SuggestedEventID come from each entry, while the five zeros
                    // still cover DiscardID through Ocurrences.
                    table.Rows.Add(new object[] { entry.Code, entry.AlternativeCode, entry.Date, entry.Description, entry.Value, entry.Checknum, entry.Obs, 0, 0, 0, 0, 0, entry.Balance, entry.SuggestedEventID });
                }
            }

            return table;
        }

        /// <summary>
        /// The row is identified by code and date text within the account, and the scalar from the
        /// procedure is returned unchanged.
        /// </summary>
        public int DiscardFileEntry (int accountID, string code, string date)
        {
            var dbargs = new DynamicParameters();

            dbargs.Add("installID", installAttributes.ClientId);
            dbargs.Add("accountID", accountID);
            dbargs.Add("ofxCode", code);
            dbargs.Add("ofxDate", date);

            return Database.ExecuteScalar("OfxDiscardFileEntry", dbargs, logger);
        }

        public void RecoverFileEntry(int discardID)
        {
            var dbargs = new DynamicParameters();

            dbargs.Add("InstallID", installAttributes.ClientId);
            // The recovery is keyed by DiscardID and the install id only, not by account or code.
            dbargs.Add("DiscardID", discardID);

            Database.Execute("OfxRecoverFileEntry", dbargs, logger, 180);
        }

        public OfxFileEntry AcceptSuggestedEvent(OfxFileEntry ofxFileEntry)
        {
            // Date must be day-first text for the pt-BR parse.
            var date = DateTime.Parse(ofxFileEntry.Date, new CultureInfo("pt-BR", true), System.Globalization.DateTimeStyles.NoCurrentDateDefault);

            var dbargs = new DynamicParameters();
            dbargs.Add("InstallID", installAttributes.ClientId);
            dbargs.Add("EventId", ofxFileEntry.SuggestedEventID);
            dbargs.Add("AccountId", ofxFileEntry.AccountID);
            dbargs.Add("Date", date);
            // Value is sent with its sign, unlike the insert and add paths, which send the
            // magnitude plus a credit flag.
            dbargs.Add("Value", ofxFileEntry.Value);
            dbargs.Add("Description", ofxFileEntry.Description);
            dbargs.Add("OfxCode", ofxFileEntry.Code);

            // Observation comes from Obs here, not from Entry.Observation, and the parameter is
            // left out when empty.
            if(!string.IsNullOrEmpty(ofxFileEntry.Obs))
                dbargs.Add("OfxObservation", ofxFileEntry.Obs);

            ofxFileEntry.EntryID = Database.ExecuteScalar("OfxAcceptSeggestedEvent", dbargs, logger);
            // The entry is reloaded by the returned id so the caller gets it in full; the scalar
            // is not checked first.
            ofxFileEntry.Entry = new FinancialEntryDataAccess(installAttributes, logger).Get(ofxFileEntry.EntryID);

            return ofxFileEntry;
        }

        public void UnlinkFinancialEntry(int entryID)
        { 
             var dbargs = new DynamicParameters();

            dbargs.Add("InstallID", installAttributes.ClientId);
            dbargs.Add("EntryID", entryID);

            Database.Execute("OfxUnlinkFinancialEntry", dbargs, logger, 180);
        }

        /// <summary>
        /// Differs from InsertFinancialEntry by the optional parameters taken from EntryID and
        /// Event, and by reloading the created entry.
        /// </summary>
        public OfxFileEntry AddFinancialEntry(OfxFileEntry ofxFileEntry)
        {
            var dbargs = new DynamicParameters();
            dbargs.Add("InstallID", installAttributes.ClientId);
            dbargs.Add("AccountID", ofxFileEntry.Entry.AccountID);
            dbargs.Add("ManagementAccountID", ofxFileEntry.Entry.ManagementAccountID);
            dbargs.Add("OfxCode", ofxFileEntry.Code);
            // A payment type of zero or less falls back to 1.
            dbargs.Add("PaymentTypeID", ofxFileEntry.PaymentTypeID > 0 ? ofxFileEntry.PaymentTypeID : 1);
            var cult = new CultureInfo("pt-BR", true);
            dbargs.Add("Date", DateTime.Parse(ofxFileEntry.Date, cult, System.Globalization.DateTimeStyles.NoCurrentDateDefault));

            dbargs.Add("Value", ofxFileEntry.Value < 0 ? ofxFileEntry.Value * -1 : ofxFileEntry.Value);
            
            dbargs.Add("IsCredit", ofxFileEntry.Value < 0 ? -1 : 1);
            dbargs.Add("Description", ofxFileEntry.Description);
            // Observation is added only when non-empty, so an empty one leaves the parameter out
            // entirely.
            if (!string.IsNullOrEmpty(ofxFileEntry.Entry.Observation))
            {
                dbargs.Add("OfxObservation", ofxFileEntry.Entry.Observation);
            }
            // EntryID is passed only when one is already set, so zero leaves it out of the call.
            if (ofxFileEntry.EntryID > 0)
                dbargs.Add("EntryID", ofxFileEntry.EntryID);

            // Issue date and person data are sent only when present; a person whose id is zero or
            // less sends none of its four fields.
            if (ofxFileEntry.Event != null)
            {
                if (ofxFileEntry.Event.IssueDate != null)
                {
                    dbargs.Add("IssueDate", ofxFileEntry.Event.IssueDate.Value);
                }

                if (ofxFileEntry.Event.Person != null)
                {
                    if(ofxFileEntry.Event.Person.PersonID > 0)
                    {
                        dbargs.Add("PersonID", ofxFileEntry.Event.Person.PersonID);
                        dbargs.Add("IsClient", ofxFileEntry.Event.Person.IsClient);
                        dbargs.Add("IsSupplier", ofxFileEntry.Event.Person.IsSupplier);
                        dbargs.Add("IsEmployee", ofxFileEntry.Event.Person.IsEmployee);
                    }
                }
            }
            var ret = Database.ExecuteScalar("OfxAddFinancialEntry", dbargs, logger);

            // Uses the same result codes as InsertFinancialEntry: a positive value is the entry
            // id, -2 means already reconciled, and anything else gives the generic error.
            if (ret > 0)
            {
                ofxFileEntry.EntryID = ret;
                ofxFileEntry.Entry = new FinancialEntryDataAccess(installAttributes, logger).Get(ofxFileEntry.EntryID);
                return ofxFileEntry;
            }
            else
            {
                if (ret == -2)
                    throw new Exception("Lançamento já conciliado");
                else
                    throw new Exception("Erro ao conciliar lançamento. Tente novamente mais tarde.");
            }
        }
    }
}
