/*
 * Builds a cash-flow report from the records that FinancialCashFlowDataAccess loads, and exports
 * it to a spreadsheet. Get first sorts accounts and records into DRE groups and moves some records
 * to synthetic management-account IDs. It then fills a day grid, only for ranges under 94 days,
 * and always a month grid. Each grid is a tree of rows: opening balance, revenue and expense
 * headers with DRE, account and entry rows beneath them, and closing balance. The builders share
 * rowCount and valueCount by ref, and each grid resets both. Export picks one grid and writes it
 * with NPOI as .xls or .xlsx, walking the row tree recursively and caching one body style per
 * nesting level per workbook.
 */
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using Microsoft.AspNetCore.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RalsaZo.Business.Financial
{
    public class FinancialCashFlowBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Per-workbook cache of body cell styles keyed by nesting level, filled by CreatRow. The
        /// weak table lets an entry disappear with its workbook. Reusing one style per level stops
        /// the workbook from gaining a new style for every row written.
        /// </summary>
        private static readonly ConditionalWeakTable<IWorkbook, Dictionary<int, ICellStyle>> bodyStyles = new ConditionalWeakTable<IWorkbook, Dictionary<int, ICellStyle>>();

        public FinancialCashFlowBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region [--- Constants ---]

        /// <summary>
        /// Index 0 is blank so that DateTime.Month (1 to 12) picks the full month name directly;
        /// AddMonthColumns uses it for month column subtitles.
        /// </summary>
        private string[] MonthNames = new string[] { "", "Janeiro", "Fevereiro", "Março", "Abril", "Maio", "Junho", "Julho", "Agosto", "Setembro", "Outubro", "Novembro", "Dezembro" };
        private string[] MonthShortNames = new string[] { "", "Jan", "Fev", "Mar", "Abr", "Mai", "Jun", "Jul", "Ago", "Set", "Out", "Nov", "Dez" };
        /// <summary>
        /// Ordered from Sunday because (int)DayOfWeek is 0 for Sunday; it supplies each day
        /// column's subtitle.
        /// </summary>
        private string[] WeekDayShortNames = new string[] { "Dom", "Seg", "Ter", "Qua", "Qui", "Sex", "Sab" };

        #endregion

        #region [--- Business ---]

        /// <summary>
        /// Loads the raw cash flow for the period and optional account, then fills
        /// DayColumns/DayRows and MonthColumns/MonthRows on the same CashFlow it returns. The steps
        /// run in a fixed order: removals, DRE reassignment, management-account moves, then the
        /// grids. The grids read DreAccountID and ManagementAccounID exactly as the earlier steps
        /// leave them.
        /// </summary>
        public CashFlow Get(DateTime dateFrom, DateTime dateTo, int accountID = 0)
        {
            CashFlow cf = new FinancialCashFlowDataAccess(installAttributes, logger).Get(dateFrom, dateTo, accountID);

            // Shared ID counters passed by ref through every builder. Each Build method resets
            // them, so IDs are unique within one grid but not across both.
            int rowCount = 0;
            int valueCount = 0;

            // First throws if the loaded DREs have no entry with ID 1 or 11. The name
            // "Operacionais" is the one AddDayDreRows later compares, upper-cased, to set
            // IsOperational.
            cf.DREs.Where(x => x.DreAccountID == 1).First().Name = "Operacionais";
            cf.DREs.Where(x => x.DreAccountID == 11).First().Name = "Não Operacionais";

            // Null when no account has exactly this name; the work-order clauses below then add
            // nothing.
            int? WorkOrderManagementAccounID = cf.Accounts.FirstOrDefault(x => x.Name == "Vendas via OS")?.ManagementAccountID;

            // ToList takes the matches first, since removing from a List while enumerating it
            // directly throws. Accounts and records in management accounts 35 and 54 then count in
            // no row, not even in the running balances.
            foreach (var item in cf.Accounts.Where(x => x.ManagementAccountID == 35 || x.ManagementAccountID == 54).ToList())
            {
                cf.Accounts.Remove(item);
            }

            foreach (var item in cf.Records.Where(x => x.ManagementAccounID == 35 || x.ManagementAccounID == 54).ToList())
            {
                cf.Records.Remove(item);
            }


            // Credit accounts in management accounts 51, 52, 53 or the work-order account go under
            // DRE 1. The work-order clause applies only when that ID was found and is positive.
            foreach (var item in cf.Accounts.Where(x => x.IsCredit == true
                && (x.ManagementAccountID == 51
                || x.ManagementAccountID == 52
                || x.ManagementAccountID == 53
                || (WorkOrderManagementAccounID != null && WorkOrderManagementAccounID > 0 && x.ManagementAccountID == WorkOrderManagementAccounID))))
            {
                item.DreAccountID = 1;
            }


            // Same rule for records, which carry their own DreAccountID; that field is what the
            // grid sums filter on.
            foreach (var item in cf.Records.Where(x => x.IsCredit == true
                          && (x.ManagementAccounID == 51
                               || x.ManagementAccounID == 52
                               || x.ManagementAccounID == 53
                               || (WorkOrderManagementAccounID != null && WorkOrderManagementAccounID > 0 && x.ManagementAccounID == WorkOrderManagementAccounID))))
            {
                item.DreAccountID = 1;
            }

            // Remaining credit accounts go under DRE 11. When the work-order ID is null, the last
            // comparison is true for every int, so only 51 to 53 are excluded. With the pass
            // above, each credit account lands in DRE 1 or 11, except one whose ID equals a
            // non-positive work-order ID.
            foreach (var item in cf.Accounts.Where(x => x.IsCredit == true
                                    && x.ManagementAccountID != 51
                                    && x.ManagementAccountID != 52
                                    && x.ManagementAccountID != 53
                                    && x.ManagementAccountID != WorkOrderManagementAccounID)
                        )
            {
                item.DreAccountID = 11;
            }

            foreach (var item in cf.Records.Where(x => x.IsCredit == true
                                     && x.ManagementAccounID != 51
                                     && x.ManagementAccounID != 52
                                     && x.ManagementAccounID != 53
                                     && x.ManagementAccounID != WorkOrderManagementAccounID)
                                     )
            {
                item.DreAccountID = 11;
            }

            // Debit accounts that arrived with DRE 0 default to DRE 5; debits that already have a
            // DRE keep it.
            foreach (var item in cf.Accounts.Where(x => x.IsCredit == false && x.DreAccountID == 0))
            {
                item.DreAccountID = 5;
            }

            foreach (var item in cf.Records.Where(x => x.IsCredit == false && x.DreAccountID == 0))
            {
                item.DreAccountID = 5;
            }


            // Highest management-account ID left after the removals; the IDs one and two above it
            // act as synthetic accounts. First throws if no account remains. Example: a highest ID
            // of 60 gives 61 and 62.
            int accountManagementCount = cf.Accounts.OrderByDescending(x => x.ManagementAccountID).First().ManagementAccountID;

            // Ajustando plano de contas pelo crédito/débito do evento/lançamento:
            var eventEntryRecords = from vl in cf.Records
                                    join ac in cf.Accounts on vl.ManagementAccounID equals ac.ManagementAccountID
                                    where vl.IsCredit != ac.IsCredit
                                    select vl;

            // Credit records in management account 3 move to ID max + 1; their DreAccountID stays
            // as set above.
            foreach (var item in cf.Records.Where(x => x.IsCredit == true && x.ManagementAccounID == 3))
            {
                item.ManagementAccounID = accountManagementCount + 1;
            }

            // Credit records in management account 1 move to ID max + 2, the same ID the next
            // loops give to debit records.
            foreach (var item in cf.Records.Where(x => x.IsCredit == true && x.ManagementAccounID == 1))
            {
                item.ManagementAccounID = accountManagementCount + 2;
            }

            // Mismatched records are placed by their own flag: credits go to DRE 11 and max + 1,
            // debits to DRE 5 and max + 2.
            foreach (var item in eventEntryRecords)
            {
                item.DreAccountID = item.IsCredit ? 11 : 5;
                item.ManagementAccounID = accountManagementCount + (item.IsCredit ? 1 : 2);
            }

            // Records with no management account get the same fallback. No entry in cf.Accounts
            // carries the synthetic IDs, so these amounts reach header and DRE totals but no
            // account or entry row.
            foreach (var item in cf.Records.Where(x => x.ManagementAccounID == 0))
            {
                item.DreAccountID = item.IsCredit ? 11 : 5;
                item.ManagementAccounID = accountManagementCount + (item.IsCredit ? 1 : 2);
            }

            // Ranges under 94 days get a full day grid. Longer ranges still need day columns
            // because AddMonthColumns derives the months from them, but DayRows stay empty.
            // Example: 1 Jan to 31 Mar spans 89 days and gets a day grid; 1 Jan to 31 Dec spans
            // 364 and gets months only.
            if ((dateTo - dateFrom).TotalDays < 94)
            {
                BuildDayCashFlow(dateFrom, dateTo, cf, ref rowCount, ref valueCount);
            }
            else
            {
                AddDayColumns(dateFrom, dateTo, cf);
            }

            // The month grid is built for every range and starts by resetting both counters.
            BuildMonthCashFlow(cf, ref rowCount, ref valueCount);

            return cf;
        }

        #endregion

        #region [--- Day Cash Flow ---]

        /// <summary>
        /// Builds the day grid in display order: columns, opening balance, revenue tree, expense
        /// tree, closing balance. Columns must exist first because every row adds one value per
        /// column.
        /// </summary>
        private void BuildDayCashFlow(DateTime dateFrom, DateTime dateTo, CashFlow cf, ref int rowCount, ref int valueCount)
        {
            rowCount = 0;
            valueCount = 0;

            AddDayColumns(dateFrom, dateTo, cf);
            AddDayInitialBalance(cf, ref rowCount, ref valueCount);
            AddDayHeaderRow(true, cf, ref rowCount, ref valueCount);
            AddDayHeaderRow(false, cf, ref rowCount, ref valueCount);
            AddDayFinalBalance(cf, ref rowCount, ref valueCount);


        }

        /// <summary>
        /// Adds one column per calendar day, from dateFrom's midnight through dateTo inclusive,
        /// with IDs from 0. If dateTo is earlier than dateFrom the list stays empty and rows get no
        /// values. Title is the two-digit day, such as "05"; Subtitle is the weekday abbreviation.
        /// </summary>
        private void AddDayColumns(DateTime dateFrom, DateTime dateTo, CashFlow cf)
        {
            DateTime iteratedDate = dateFrom.Date;
            int colCount = 0;

            while (iteratedDate <= dateTo)
            {
                cf.DayColumns.Add(new CashFlowColumn()
                {
                    CashFlowColumnID = colCount,
                    Date = iteratedDate,
                    Title = iteratedDate.Day.ToString("00"),
                    Subtitle = WeekDayShortNames[(int)iteratedDate.DayOfWeek]
                });

                iteratedDate = iteratedDate.AddDays(1);
                colCount++;
            }
        }

        /// <summary>
        /// Opening balance per day: InitialBalance plus the net of every record dated on earlier
        /// days, carried forward column by column. Example: with InitialBalance 100 and day-1
        /// records of +50 and -20, day 1 opens at 100 and day 2 at 130.
        /// </summary>
        private void AddDayInitialBalance(CashFlow cf, ref int rowCount, ref int valueCount)
        {
            CashFlowRow currentRow = new CashFlowRow()
            {
                RowID = ++rowCount,
                IsInitialBalance = true,
                Name = "Saldo Inicial",
                Balance = cf.InitialBalance,
                Rows = new List<CashFlowRow>(),
                Values = new List<CashFlowValue>()
            };

            decimal balance = cf.InitialBalance;

            foreach (CashFlowColumn col in cf.DayColumns)
            {
                // Column 0 adds nothing; each later column adds the previous day's net. A record
                // matches only when its Date equals the column date exactly.
                balance += col.CashFlowColumnID == 0 ? 0 : cf
                    .Records
                    .Where(v => v.Date == col.Date.AddDays(-1))
                    .Sum(v => v.Value);

                currentRow.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = balance
                });

                valueCount++;
            }

            cf.DayRows.Add(currentRow);
        }

        /// <summary>
        /// Closing balance per day. It runs the same total but includes the column's own day, so
        /// each close equals the next column's opening. In the example above, day 1 closes at 130.
        /// </summary>
        private void AddDayFinalBalance(CashFlow cf, ref int rowCount, ref int valueCount)
        {
            CashFlowRow currentRow = new CashFlowRow()
            {
                RowID = ++rowCount,
                IsFinalBalance = true,
                Name = "Saldo Final",
                Balance = 0,
                Rows = new List<CashFlowRow>(),
                Values = new List<CashFlowValue>()
            };

            decimal balance = cf.InitialBalance;

            foreach (CashFlowColumn col in cf.DayColumns)
            {
                balance += cf
                    .Records
                    .Where(v => v.Date == col.Date)
                    .Sum(v => v.Value);

                currentRow.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = balance
                });

                valueCount++;
            }

            // Row Balance becomes the last day's closing figure, which the export writes in the
            // final column.
            currentRow.Balance = balance;

            cf.DayRows.Add(currentRow);
        }

        /// <summary>
        /// Builds the revenue header (IsCredit true) or expense header. Per day it sums the
        /// positive or negative record values, chosen by sign alone and not by the record's
        /// IsCredit. The DRE subtree is attached before the header is appended to DayRows.
        /// </summary>
        private void AddDayHeaderRow(bool IsCredit, CashFlow cf, ref int rowCount, ref int valueCount)
        {
            CashFlowRow currentRow = null;

            if (IsCredit)
                currentRow = new CashFlowRow()
                {
                    RowID = ++rowCount,
                    IsRevenueHeader = true,
                    Name = "Receita",
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    Values = new List<CashFlowValue>()
                };
            else
                currentRow = new CashFlowRow()

                {
                    RowID = ++rowCount,
                    IsExpenditureHeader = true,
                    Name = "Despesa",
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    Values = new List<CashFlowValue>()
                };

            decimal valor = default(decimal);

            foreach (CashFlowColumn col in cf.DayColumns)
            {
                if (IsCredit)
                    valor = cf.Records
                                .Where(v => v.Date == col.Date && v.Value > 0)
                                .Sum(v => v.Value);
                else
                    valor = cf.Records
                                .Where(v => v.Date == col.Date && v.Value < 0)
                                .Sum(v => v.Value);


                currentRow.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = valor
                });

                // Balance totals the header across all days, so the expense total is negative.
                currentRow.Balance += valor;

                valueCount++;
            }

            AddDayDreRows(currentRow, IsCredit, cf, ref rowCount, ref valueCount);

            cf.DayRows.Add(currentRow);
        }

        /// <summary>
        /// Adds one child row per DRE whose IsCredit matches, each summing that DRE's records of
        /// the header's sign per day. RowIDs follow depth-first order, because each DRE's account
        /// rows are built before the next DRE.
        /// </summary>
        private void AddDayDreRows(CashFlowRow currentRow, bool IsCredit, CashFlow cf, ref int rowCount, ref int valueCount)
        {
            var valor = default(decimal);

            CashFlowRow currentDreRow = null;

            foreach (var dre in cf.DREs.Where(d => d.IsCredit == IsCredit).ToList())
            {
                currentDreRow = new CashFlowRow()
                {
                    RowID = ++rowCount,
                    Name = dre.Name,
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    Values = new List<CashFlowValue>(),
                    IsCredit = dre.IsCredit,
                    IsOperational = dre.Name.ToUpper() == "OPERACIONAIS",
                    DreAccountID = dre.DreAccountID

                };

                valor = default(decimal);

                foreach (CashFlowColumn col in cf.DayColumns)
                {
                    if (IsCredit)
                        valor = cf.Records
                                    .Where(v => v.Date == col.Date
                                            && v.Value > 0
                                            && v.DreAccountID == dre.DreAccountID)
                                    .Sum(v => v.Value);
                    else
                        valor = cf.Records
                                    .Where(v => v.Date == col.Date
                                    && v.Value < 0
                                    && v.DreAccountID == dre.DreAccountID
                                    ).Sum(v => v.Value);


                    currentDreRow.Values.Add(new CashFlowValue()
                    {
                        CashFlowValueID = valueCount,
                        CashFlowRowID = rowCount,
                        CashFlowColumnID = col.CashFlowColumnID,
                        Value = valor
                    });

                    currentDreRow.Balance += valor;

                    valueCount++;
                }
                AddDayManagementAccountRows(currentDreRow, IsCredit, dre.DreAccountID, cf, ref rowCount, ref valueCount);

                currentRow.Rows.Add(currentDreRow);
            }
        }

        /// <summary>
        /// Beneath a DRE, adds one row per account with the same IsCredit and DreAccountID, summing
        /// records that match the account, DRE and sign per day. An account with no records still
        /// gets a row of zeros.
        /// </summary>
        private void AddDayManagementAccountRows(CashFlowRow currentDreRow, bool IsCredit, int DreAccountID,
            CashFlow cf, ref int rowCount, ref int valueCount)
        {
            var valor = default(decimal);

            CashFlowRow currentManagementAccountRow = null;

            foreach (var ma in cf.Accounts.Where(d => d.IsCredit == IsCredit && d.DreAccountID == DreAccountID).ToList())
            {
                currentManagementAccountRow = new CashFlowRow()
                {
                    RowID = ++rowCount,
                    Name = ma.Name,
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    Values = new List<CashFlowValue>(),
                    FinancialManagementAccountID = ma.ManagementAccountID,
                    IsCredit = ma.IsCredit
                };

                valor = default(decimal);

                foreach (CashFlowColumn col in cf.DayColumns)
                {
                    if (IsCredit)
                        valor = cf.Records
                                    .Where(v => v.Date == col.Date
                                        && v.Value > 0
                                        && v.DreAccountID == DreAccountID
                                        && v.ManagementAccounID == ma.ManagementAccountID)
                                    .Sum(v => v.Value);

                    else
                        valor = cf.Records
                                .Where(v => v.Date == col.Date
                                    && v.Value < 0
                                    && v.DreAccountID == DreAccountID
                                    && v.ManagementAccounID == ma.ManagementAccountID)
                                   .Sum(v => v.Value);


                    currentManagementAccountRow.Values.Add(new CashFlowValue()
                    {
                        CashFlowValueID = valueCount,
                        CashFlowRowID = rowCount,
                        CashFlowColumnID = col.CashFlowColumnID,
                        Value = valor
                    });


                    currentManagementAccountRow.Balance += valor;
                    valueCount++;
                }

                AddDayEventRows(currentManagementAccountRow, IsCredit, DreAccountID, ma.ManagementAccountID, cf, ref rowCount, ref valueCount);

                currentDreRow.Rows.Add(currentManagementAccountRow);
            }
        }

        /// <summary>
        /// Builds entry rows under an account. Unlike the sums above, these records must also have
        /// IsCredit equal to the header's flag. A record whose sign disagrees with its flag
        /// therefore counts in the totals above but in no entry row.
        /// </summary>
        private void AddDayEventRows(CashFlowRow currentManagementAccountRow, bool IsCredit, int DreAccountID, int ManagementAccountID,
            CashFlow cf, ref int rowCount, ref int valueCount)
        {
            var cashFlowsRecord = cf
                .Records
                .Where(rs => rs.IsCredit == IsCredit
                && rs.DreAccountID == DreAccountID
                && rs.ManagementAccounID == ManagementAccountID
                && (IsCredit ? rs.Value > 0 : rs.Value < 0)).ToList();

            // Groups the records by entry, event, name, date, person and balance, sums their
            // Value, and maps each group to its day column. First throws if a record's date has no
            // day column.
            var records = cashFlowsRecord
                .GroupBy(rs => new { rs.EntryID, rs.EventID, rs.Name, rs.Date, rs.PersonName, rs.Balance })
                .Select(g => new
                {
                    g.Key.EntryID,
                    g.Key.EventID,
                    g.Key.Name,
                    g.Key.Date,
                    g.Key.PersonName,
                    Balance = g.Key.Balance,
                    Value = g.Sum(vl => vl.Value),
                    cashFlowColumnID = cf.DayColumns.First(c => c.Date == g.Key.Date).CashFlowColumnID
                }).ToList();


            CashFlowRow addRow = null;
            foreach (var en in records)
            {
                // An existing row matches by EventID and EntryID together, or by Name alone,
                // because && binds before ||. Groups from different days or with different Balance
                // values fold into one row. Example: one entry with -30 on day 2 and -40 on day 5
                // of a range starting on day 1 gives column 1 = -30, column 4 = -40 and Balance
                // -70.
                addRow = currentManagementAccountRow.Rows.FirstOrDefault(r => (r.EventID == en.EventID && r.EntryID == en.EntryID || r.Name == en.Name) && r.IsCredit == IsCredit);

                if (addRow == null)
                {
                    addRow = BuildEmptyEntryCashFlowRow(cf, ref rowCount, ref valueCount, en.Name, en.EventID, en.EntryID, IsCredit, en.PersonName);
                    // Assigns rather than adds because every value in the new row starts at zero.
                    addRow.Values.First(x => x.CashFlowColumnID == en.cashFlowColumnID).Value = en.Value;
                    addRow.Balance += en.Value;
                    // CashFlowBalance sums the Balance key of every group merged into the row.
                    addRow.CashFlowBalance += en.Balance;

                    currentManagementAccountRow.Rows.Add(addRow);
                }
                else
                {
                    addRow.Values.First(x => x.CashFlowColumnID == en.cashFlowColumnID).Value += en.Value;
                    addRow.Balance += en.Value;
                    addRow.CashFlowBalance += en.Balance;
                }
            }
        }

        /// <summary>
        /// Creates an entry row with a zero value for every day column, so callers can find the
        /// target cell by column ID. rowCount is advanced again after the row takes its ID, which
        /// leaves a gap in RowIDs.
        /// </summary>
        private CashFlowRow BuildEmptyEntryCashFlowRow(CashFlow cf, ref int rowCount, ref int valueCount, string name, int eventID, int entryID, bool isCredit, string personName)
        {
            CashFlowRow row = new CashFlowRow()
            {
                RowID = ++rowCount,
                Name = name,
                Balance = 0,
                PersonName = personName,
                Rows = new List<CashFlowRow>(),
                Values = new List<CashFlowValue>(),
                EventID = eventID,
                EntryID = entryID,
                IsCredit = isCredit
            };


            foreach (CashFlowColumn col in cf.DayColumns)
            {
                row.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = 0
                });

                valueCount++;
            }

            rowCount++;

            return row;
        }

        #endregion

        #region [--- Month Cash Flow ---]

        /// <summary>
        /// Same order as the day grid, but over month columns. The counters restart at zero, so
        /// month RowIDs and value IDs reuse numbers already used in the day grid.
        /// </summary>
        private void BuildMonthCashFlow(CashFlow cf, ref int rowCount, ref int valueCount)
        {
            rowCount = 0;
            valueCount = 0;

            AddMonthColumns(cf);
            AddMonthInitialBalance(cf, ref rowCount, ref valueCount);
            AddMonthHeaderRow(true, cf, ref rowCount, ref valueCount);
            AddMonthHeaderRow(false, cf, ref rowCount, ref valueCount);
            AddMonthFinalBalance(cf, ref rowCount, ref valueCount);
        }

        /// <summary>
        /// Groups the day columns by their "MMM yyyy" text and parses each key back, giving the
        /// first day of each month in order of first appearance. Formatting and parsing both use
        /// the current culture. Example: 15 Jan to 10 Mar yields three columns with IDs 0 to 2 and
        /// subtitles "Janeiro", "Fevereiro", "Março".
        /// </summary>
        private void AddMonthColumns(CashFlow cf)
        {
            IEnumerable<IGrouping<string, CashFlowColumn>> groups = cf.DayColumns.GroupBy(p => p.Date.ToString("MMM yyyy"));

            cf.MonthColumns = groups.Select((g, index) => new CashFlowColumn()
            {
                CashFlowColumnID = index,
                Date = DateTime.Parse(g.Key),
                Title = DateTime.Parse(g.Key).Year.ToString(),
                Subtitle = MonthNames[DateTime.Parse(g.Key).Month],
            }).ToList();
        }

        /// <summary>
        /// Month opening balances: column 0 shows InitialBalance, and each later column adds the
        /// net of all records in the previous column's month. prevColumn is read only after the
        /// first pass has set it.
        /// </summary>
        private void AddMonthInitialBalance(CashFlow cf, ref int rowCount, ref int valueCount)
        {
            CashFlowRow currentRow = new CashFlowRow()
            {
                RowID = ++rowCount,
                IsInitialBalance = true,
                Name = "Saldo Inicial",
                Balance = cf.InitialBalance,
                Rows = new List<CashFlowRow>(),
                Values = new List<CashFlowValue>()
            };

            decimal balance = cf.InitialBalance;
            CashFlowColumn prevColumn = null;
            foreach (CashFlowColumn col in cf.MonthColumns)
            {
                if (col.CashFlowColumnID > 0)
                {
                    // Only month and year are compared, so every record in that month counts,
                    // whatever its day.
                    balance += col.CashFlowColumnID == 0 ? 0 : cf
                   .Records
                   .Where(v => v.Date.Month == prevColumn.Date.Month && v.Date.Year == prevColumn.Date.Year)
                   .Sum(v => v.Value);
                }


                currentRow.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = balance
                });

                valueCount++;

                prevColumn = col;
            }


            AddMonthRow(currentRow, cf, ref rowCount);
        }

        /// <summary>
        /// Closing balance per month: each month's net is added to the running total. Balance ends
        /// as the last month's close.
        /// </summary>
        private void AddMonthFinalBalance(CashFlow cf, ref int rowCount, ref int valueCount)
        {
            CashFlowRow currentRow = new CashFlowRow()
            {
                RowID = ++rowCount,
                IsFinalBalance = true,
                Name = "Saldo Final",
                Balance = 0,
                Rows = new List<CashFlowRow>(),
                Values = new List<CashFlowValue>()
            };

            decimal balance = cf.InitialBalance;

            foreach (CashFlowColumn col in cf.MonthColumns)
            {
                balance += cf
                    .Records
                    .Where(v => v.Date.Month == col.Date.Month
                                && v.Date.Year == col.Date.Year
                                )
                    .Sum(v => v.Value);


                currentRow.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = balance
                });

                valueCount++;
            }

            currentRow.Balance = balance;

            AddMonthRow(currentRow, cf, ref rowCount);
        }

        /// <summary>
        /// Builds the month revenue or expense header: per month, the sum of positive or negative
        /// record values by sign. Unlike the day header, it also sets IsCredit. AddMonthRow appends
        /// it only after its DRE subtree is built.
        /// </summary>
        private void AddMonthHeaderRow(bool IsCredit, CashFlow cf, ref int rowCount, ref int valueCount)
        {
            CashFlowRow currentRow = null;

            if (IsCredit)
                currentRow = new CashFlowRow()
                {
                    RowID = ++rowCount,
                    IsRevenueHeader = true,
                    Name = "Receita",
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    IsCredit = IsCredit,
                    Values = new List<CashFlowValue>()
                };
            else
                currentRow = new CashFlowRow()

                {
                    RowID = ++rowCount,
                    IsExpenditureHeader = true,
                    Name = "Despesa",
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    IsCredit = IsCredit,
                    Values = new List<CashFlowValue>()
                };

            decimal valor = default(decimal);

            foreach (CashFlowColumn col in cf.MonthColumns)
            {
                if (IsCredit)
                    valor = cf.Records
                                .Where(v => v.Date.Month == col.Date.Month
                                && v.Date.Year == col.Date.Year
                                && v.Value > 0
                                ).Sum(v => v.Value);
                else
                    valor = cf.Records
                                .Where(v => v.Date.Month == col.Date.Month
                                            && v.Date.Year == col.Date.Year
                                            && v.Value < 0
                                            ).Sum(v => v.Value);

                currentRow.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = valor
                });

                currentRow.Balance += valor;

                valueCount++;
            }

            AddMonthDreRows(currentRow, IsCredit, cf, ref rowCount, ref valueCount);

            AddMonthRow(currentRow, cf, ref rowCount);
        }

        /// <summary>
        /// Adds per-DRE rows under the month header with the same filters as the day version,
        /// matched by month and year; IsOperational is not set here.
        /// </summary>
        private void AddMonthDreRows(CashFlowRow currentRow, bool IsCredit, CashFlow cf, ref int rowCount, ref int valueCount)
        {
            var valor = default(decimal);

            CashFlowRow currentDreRow = null;

            foreach (var dre in cf.DREs.Where(d => d.IsCredit == IsCredit).ToList())
            {
                currentDreRow = new CashFlowRow()
                {
                    RowID = ++rowCount,
                    Name = dre.Name,
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    Values = new List<CashFlowValue>(),
                    DreAccountID = dre.DreAccountID,
                    IsCredit = IsCredit
                };

                valor = default(decimal);

                foreach (CashFlowColumn col in cf.MonthColumns)
                {
                    if (IsCredit)
                        valor = cf.Records
                                    .Where(v => v.Date.Month == col.Date.Month
                                                && v.Date.Year == col.Date.Year
                                                && v.Value > 0
                                                && v.DreAccountID == dre.DreAccountID
                                                ).Sum(v => v.Value);
                    else
                        valor = cf.Records
                                    .Where(v => v.Date.Month == col.Date.Month
                                                && v.Date.Year == col.Date.Year
                                                && v.Value < 0
                                                && v.DreAccountID == dre.DreAccountID
                                                ).Sum(v => v.Value);


                    currentDreRow.Values.Add(new CashFlowValue()
                    {
                        CashFlowValueID = valueCount,
                        CashFlowRowID = rowCount,
                        CashFlowColumnID = col.CashFlowColumnID,
                        Value = valor
                    });

                    currentDreRow.Balance += valor;

                    valueCount++;
                }
                AddMonthManagementAccountRows(currentDreRow, IsCredit, dre.DreAccountID, cf, ref rowCount, ref valueCount);

                currentRow.Rows.Add(currentDreRow);
            }

        }

        /// <summary>
        /// Adds per-account rows under a month DRE row. The extra rowCount++ after each row leaves
        /// a gap before the next account's ID.
        /// </summary>
        private void AddMonthManagementAccountRows(CashFlowRow currentDreRow, bool IsCredit, int DreAccountID,
            CashFlow cf, ref int rowCount, ref int valueCount)
        {
            var valor = default(decimal);

            CashFlowRow currentManagementAccountRow = null;

            foreach (var ma in cf.Accounts.Where(d => d.IsCredit == IsCredit && d.DreAccountID == DreAccountID).ToList())
            {
                currentManagementAccountRow = new CashFlowRow()
                {
                    RowID = ++rowCount,
                    Name = ma.Name,
                    Balance = 0,
                    Rows = new List<CashFlowRow>(),
                    Values = new List<CashFlowValue>(),
                    FinancialManagementAccountID = ma.ManagementAccountID,
                    IsCredit = IsCredit
                };

                valor = default(decimal);

                foreach (CashFlowColumn col in cf.MonthColumns)
                {
                    if (IsCredit)
                        valor = cf.Records
                                    .Where(v => v.Date.Month == col.Date.Month
                                                && v.Date.Year == col.Date.Year
                                                && v.Value > 0
                                                && v.DreAccountID == DreAccountID
                                                && v.ManagementAccounID == ma.ManagementAccountID
                                                ).Sum(v => v.Value);
                    else
                        valor = cf.Records
                                    .Where(v => v.Date.Month == col.Date.Month
                                                && v.Date.Year == col.Date.Year
                                                && v.Value < 0
                                                && v.DreAccountID == DreAccountID
                                                && v.ManagementAccounID == ma.ManagementAccountID
                                                ).Sum(v => v.Value);

                    currentManagementAccountRow.Values.Add(new CashFlowValue()
                    {
                        CashFlowValueID = valueCount,
                        CashFlowRowID = rowCount,
                        CashFlowColumnID = col.CashFlowColumnID,
                        Value = valor
                    });

                    currentManagementAccountRow.Balance += valor;

                    valueCount++;
                }

                AddMonthEventRows(currentManagementAccountRow, IsCredit, DreAccountID, ma.ManagementAccountID, cf, ref rowCount, ref valueCount);

                currentDreRow.Rows.Add(currentManagementAccountRow);
                rowCount++;
            }
        }

        /// <summary>
        /// Builds entry rows for the month grid. Groups still key on the exact date, so several
        /// days of one entry in a month are added into the same month cell through the match below.
        /// </summary>
        private void AddMonthEventRows(CashFlowRow currentManagementAccountRow, bool IsCredit, int DreAccountID, int ManagementAccountID, CashFlow cf, ref int rowCount, ref int valueCount)
        {
            var cashFlowsRecord = cf
               .Records
               .Where(rs => rs.IsCredit == IsCredit
               && rs.DreAccountID == DreAccountID
               && rs.ManagementAccounID == ManagementAccountID
               && (IsCredit ? rs.Value > 0 : rs.Value < 0)).ToList();

            var records = cashFlowsRecord
              .GroupBy(rs => new { rs.EntryID, rs.EventID, rs.Name, rs.Date, rs.PersonName, rs.Balance })
              .Select(g => new
              {
                  g.Key.EntryID,
                  g.Key.EventID,
                  g.Key.Name,
                  g.Key.PersonName,
                  g.Key.Balance,
                  Value = g.Sum(vl => vl.Value),
                  cashFlowColumnID = cf.MonthColumns.First(c => c.Date.Month == g.Key.Date.Month && c.Date.Year == g.Key.Date.Year).CashFlowColumnID
              }).ToList();


            CashFlowRow addRow = null;
            foreach (var en in records)
            {
                // Same matching as the day version: EventID plus EntryID, or Name.
                addRow = currentManagementAccountRow.Rows.FirstOrDefault(r => (r.EventID == en.EventID && r.EntryID == en.EntryID || r.Name == en.Name) && r.IsCredit == IsCredit);

                if (addRow == null)
                {
                    addRow = BuildEmptyEntryCashFlowMonthRow(cf, ref rowCount, ref valueCount, en.Name, en.EventID, en.EntryID, IsCredit, en.PersonName);
                    addRow.Values.First(x => x.CashFlowColumnID == en.cashFlowColumnID).Value = en.Value;
                    addRow.Balance += en.Value;
                    addRow.CashFlowBalance += en.Balance;

                    currentManagementAccountRow.Rows.Add(addRow);
                }
                else
                {
                    addRow.Values.First(x => x.CashFlowColumnID == en.cashFlowColumnID).Value += en.Value;
                    addRow.Balance += en.Value;
                    addRow.CashFlowBalance += en.Balance;
                }
            }
        }

        /// <summary>
        /// Appends a top-level row to MonthRows and advances rowCount, which adds further gaps in
        /// month RowIDs.
        /// </summary>
        private void AddMonthRow(CashFlowRow currentRow, CashFlow cf, ref int rowCount)
        {
            cf.MonthRows.Add(currentRow);
            rowCount++;
        }

        /// <summary>
        /// Month counterpart of BuildEmptyEntryCashFlowRow, with one zero value per month column;
        /// EntryID stays at its default.
        /// </summary>
        private CashFlowRow BuildEmptyEntryCashFlowMonthRow(CashFlow cf, ref int rowCount, ref int valueCount, string name, int eventID, int entryID, bool isCredit, string personName)
        {
            CashFlowRow row = new CashFlowRow()
            {
                RowID = ++rowCount,
                Name = name,
                Balance = 0,
                PersonName = personName,
                Rows = new List<CashFlowRow>(),
                Values = new List<CashFlowValue>(),
                EventID = eventID,
                IsCredit = isCredit
            };

            foreach (CashFlowColumn col in cf.MonthColumns)
            {
                row.Values.Add(new CashFlowValue()
                {
                    CashFlowValueID = valueCount,
                    CashFlowRowID = rowCount,
                    CashFlowColumnID = col.CashFlowColumnID,
                    Value = 0
                });

                valueCount++;
            }

            rowCount++;

            return row;
        }

        #endregion

        #region [--- Export ---]

        /// <summary>
        /// Builds the report for the range across all accounts, using Get's default of 0, and
        /// returns the workbook bytes. type 1 selects the day grid; any other value, null included,
        /// selects the month grid. For ranges of 94 days or more, the day grid has columns but no
        /// rows.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, DateTime dateFrom, DateTime dateTo, int? type)
        {
            CashFlow cf = Get(dateFrom, dateTo);

            // The workbook is .xls (HSSF) by default and .xlsx (XSSF) only when the requested type
            // is Xlsx; the palette code below keys on the same test.
            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            ISheet sheet1 = workbook.CreateSheet("Plan 1");

            int tableRowNumber = 0;
            IRow row = sheet1.CreateRow(tableRowNumber);


            IFont fontHeader = workbook.CreateFont();
            fontHeader.FontHeightInPoints = 8;
            fontHeader.FontName = "Arial";
            fontHeader.IsBold = true;

            // Exactly one of these is set: xlsxPalette for .xlsx, palette for .xls. CreatRow tells
            // the formats apart by which one is non-null.
            XSSFColor[] xlsxPalette = null;
            HSSFPalette palette = null;

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                xlsxPalette = GetXlsxPalette();
            }
            else
            {
                palette = GetPalette(workbook);
            }


            ICellStyle styleHeader = workbook.CreateCellStyle();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                ((XSSFCellStyle)styleHeader).SetFillForegroundColor(xlsxPalette[0]);
            }
            else
            {
                // GetPalette reassigns index 62 to the same grey as xlsxPalette[0], so both
                // formats share the header fill.
                styleHeader.FillForegroundColor = palette.GetColor(62).Indexed;
            }

            styleHeader.FillPattern = FillPattern.SolidForeground;
            styleHeader.Alignment = HorizontalAlignment.Center;
            styleHeader.SetFont(fontHeader);


            // First header row: a blank name column, one column per grid column labelled
            // dd/MM/yyyy (the first of the month in the month grid), then a blank total column.
            // Widths are in characters.
            List<ExportColumnInfo> listColumns = new List<ExportColumnInfo>();

            listColumns.Add(new ExportColumnInfo() { Name = "", Width = 30 });

            List<CashFlowColumn> columns = type == 1 ? cf.DayColumns : cf.MonthColumns;
            List<CashFlowRow> rows = type == 1 ? cf.DayRows : cf.MonthRows;

            columns.ForEach(x => listColumns.Add(new ExportColumnInfo() { Name = x.Date.ToString("dd/MM/yyyy"), Width = 15 }));

            listColumns.Add(new ExportColumnInfo() { Name = "", Width = 30 });

            for (int i = 0; i < listColumns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(listColumns[i].Name);
                cell.CellStyle = styleHeader;
            }

            tableRowNumber++;

            // The second header row holds each column's subtitle: weekday abbreviations in the day
            // grid, month names in the month grid.
            row = sheet1.CreateRow(tableRowNumber);

            int colTableCount = 0;

            ICell cellTable = row.CreateCell(colTableCount);
            cellTable.SetCellValue("");
            cellTable.CellStyle = styleHeader;

            columns.ForEach(x =>
            {
                cellTable = row.CreateCell(++colTableCount);
                cellTable.SetCellValue(x.Subtitle);
                cellTable.CellStyle = styleHeader;
            });

            cellTable = row.CreateCell(listColumns.Count);
            cellTable.SetCellValue("");
            cellTable.CellStyle = styleHeader;


            // Writes each top-level row with its subtree. CreatRow advances tableRowNumber before
            // writing, so body rows start at sheet row 2.
            foreach (CashFlowRow item in rows)
            {
                CreatRow(item, workbook, sheet1, palette, ref tableRowNumber, 1, xlsxPalette);
            }


            // Short reports get blank rows up to index 20; longer ones are left as they are.
            while (tableRowNumber < 20)
            {
                tableRowNumber++;
                row = sheet1.CreateRow(tableRowNumber);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }


            for (int i = 0; i < listColumns.Count; i++)
            {
                // NPOI column widths are in 1/256ths of a character, hence the factor.
                sheet1.SetColumnWidth(i, listColumns[i].Width * 256);
            }

            byte[] file;

            // Serialises the whole workbook into memory and returns its bytes.
            using (var ms = new System.IO.MemoryStream())
            {
                workbook.Write(ms);
                file = ms.ToArray();
            }
            return file;
        }

        /// <summary>
        /// Overwrites six entries of the .xls custom palette with greys, from darkest to white.
        /// Only HSSF workbooks have this palette, hence the cast. The indices match those used by
        /// the header (62) and by subLavels.
        /// </summary>
        private HSSFPalette GetPalette(IWorkbook workbook)
        {
            HSSFPalette workBookPallete = ((HSSFWorkbook)workbook).GetCustomPalette();
            workBookPallete.SetColorAtIndex(62, 132, 132, 132);
            workBookPallete.SetColorAtIndex(63, 164, 164, 164);
            workBookPallete.SetColorAtIndex(23, 189, 189, 189);
            workBookPallete.SetColorAtIndex(55, 216, 216, 216);
            workBookPallete.SetColorAtIndex(22, 230, 230, 230);
            workBookPallete.SetColorAtIndex(9, 255, 255, 255);

            return workBookPallete;
        }

        /// <summary>
        /// Same greys in the same order for .xlsx, where colours are set directly. Position 0 also
        /// serves the header, and CreatRow indexes the array by nesting level.
        /// </summary>
        private XSSFColor[] GetXlsxPalette()
        {
            return new XSSFColor[] {
                           new XSSFColor(new byte[] { 132, 132, 132 }),
                           new XSSFColor(new byte[] { 164, 164, 164 }),
                           new XSSFColor(new byte[] { 189, 189, 189 }),
                           new XSSFColor(new byte[] { 216, 216, 216 }),
                           new XSSFColor(new byte[] { 230, 230, 230 }),
                           new XSSFColor(new byte[] { 255, 255, 255 })
                       };
        }

        /// <summary>
        /// Writes one row, then recurses into its children one level deeper. Balance rows are
        /// forced to level 0; top-level headers are 1, DREs 2, accounts 3 and entries 4. The level
        /// picks the fill colour and the number of "» " prefixes.
        /// </summary>
        private void CreatRow(CashFlowRow item, IWorkbook workbook, ISheet sheet, HSSFPalette palette, ref int rowNumer, int level, XSSFColor[] xlsxPalette)
        {
            rowNumer++;

            // Maps a nesting level to an .xls palette index; levels 4 and deeper share index 9,
            // which GetPalette sets to white.
            short[] subLavels = { 63, 23, 55, 22, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 };

            IRow row = sheet.CreateRow(rowNumer);
            int col = 0;

            // GetOrCreateValue adds an empty dictionary the first time a workbook is seen, so all
            // rows of one export share its styles.
            Dictionary<int, ICellStyle> styles = bodyStyles.GetOrCreateValue(workbook);

            level = (item.IsInitialBalance || item.IsFinalBalance ? 0 : level);

            int startRowNumber = rowNumer;

            // A style is created once per level per workbook; later rows at the same level reuse
            // the cached one.
            if (!styles.TryGetValue(level, out ICellStyle styleBody))
            {
                IFont fontHeader = workbook.CreateFont();
                fontHeader.FontHeightInPoints = 8;
                fontHeader.FontName = "Arial";

                styleBody = workbook.CreateCellStyle();

                // For .xlsx the array is indexed by level directly, so levels must stay within 0
                // to 5; the trees built above reach level 4.
                if (xlsxPalette != null)
                {
                    ((XSSFCellStyle)styleBody).SetFillForegroundColor(xlsxPalette[level]);
                }

                if (palette != null)
                {
                    styleBody.FillForegroundColor = palette.GetColor(subLavels[level]).Indexed;
                }

                styleBody.FillPattern = FillPattern.SolidForeground;
                styleBody.SetFont(fontHeader);
                styles[level] = styleBody;
            }

            string wildcard = "";

            for (int i = 0; i < level; i++)
            {
                wildcard += "» ";
            }

            ICell cell = row.CreateCell(col++);
            cell.SetCellValue(wildcard + item.Name);
            cell.CellStyle = styleBody;

            // Values are written in list order, which is column order, because every builder adds
            // one value per column in column order.
            item.Values.ForEach(x =>
            {
                cell = row.CreateCell(col++);
                cell.SetCellValue((double)x.Value);
                cell.CellStyle = styleBody;
            });

            // The last cell is the row's Balance, the period total or, for balance rows, the
            // opening or closing figure.
            cell = row.CreateCell(col++);
            cell.SetCellValue((double)item.Balance);
            cell.CellStyle = styleBody;

            int nextLvel = level + 1;

            foreach (CashFlowRow subitem in item.Rows)
            {
                CreatRow(subitem, workbook, sheet, palette, ref rowNumer, nextLvel, xlsxPalette);
            }

            // The parent row through its last descendant forms one outline group, left expanded. A
            // row with no children gets no group, and level 0 rows are never grouped.
            if (startRowNumber != rowNumer && level != 0)
            {
                sheet.GroupRow(startRowNumber, rowNumer);
                sheet.SetRowGroupCollapsed(startRowNumber, false);
            }
        }
        #endregion
    }
}
