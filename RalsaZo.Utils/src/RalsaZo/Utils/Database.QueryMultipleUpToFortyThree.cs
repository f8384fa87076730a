/*
 * Runs one stored procedure on SQL Server through Dapper and returns all of its result sets, in
 * order, as typed lists packed into a ResultMultiple. Four overloads follow the same path and
 * differ only in how many result sets they read: 39, 40, 41 or 43. Each one opens its own
 * connection from GetConnectionString, executes the command once with QueryMultiple and logs the
 * execution time through LogExecution. It then reads every grid in turn. Any failure from
 * connecting through reading goes to LogErrorAndGetNewException, and the exception it returns is
 * thrown in place of the original.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;

namespace RalsaZo.Utils
{
    public static partial class Database
    {
        /// <summary>
        /// The type arguments are bound to result sets by position: T1 maps the first grid the
        /// procedure returns and T39 the thirty-ninth, so the procedure's SELECT order and this
        /// argument list must match. commandTimeoutSeconds defaults to 180. Passing null leaves the
        /// timeout unset on the CommandDefinition, so Dapper's setting or the provider's default
        /// applies.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            // Started before the connection string is resolved and the connection is opened, so
            // the logged duration includes connection setup as well as procedure execution.
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // Each call opens and disposes its own connection. The using block disposes it on
                // return, and also when an exception leaves the block, before the catch below
                // runs.
                using (var connection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    // Opening inside the try means a failure to connect is logged through the
                    // catch with the time spent so far, just like a failure of the query itself.
                    connection.Open();

                    // CommandType.StoredProcedure makes commandText a procedure name rather than a
                    // SQL batch, so an inline query passed here would be sent as a procedure name.
                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    // Executes the procedure and returns a grid reader positioned at the first
                    // result set; rows are pulled only by the Read calls below.
                    var reader = connection.QueryMultiple(command);

                    // Stopped before any rows are read, so the logged time covers execution but
                    // not the mapping of the 39 grids into objects. A slow read phase therefore
                    // does not show up in this log entry.
                    stopwatch.Stop();
                    // If LogExecution itself throws, the catch below handles that exception too
                    // and logs it as a query error even though the procedure ran.
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    // Each Read advances to the next result set, so these calls must stay in this
                    // order; swapping two lines would map a grid to the wrong type. An empty
                    // result set yields an empty list rather than null.
                    var item1 = reader.Read<T1>().ToList();
                    var item2 = reader.Read<T2>().ToList();
                    var item3 = reader.Read<T3>().ToList();
                    var item4 = reader.Read<T4>().ToList();
                    var item5 = reader.Read<T5>().ToList();
                    var item6 = reader.Read<T6>().ToList();
                    var item7 = reader.Read<T7>().ToList();
                    var item8 = reader.Read<T8>().ToList();
                    var item9 = reader.Read<T9>().ToList();
                    var item10 = reader.Read<T10>().ToList();
                    var item11 = reader.Read<T11>().ToList();
                    var item12 = reader.Read<T12>().ToList();
                    var item13 = reader.Read<T13>().ToList();
                    var item14 = reader.Read<T14>().ToList();
                    var item15 = reader.Read<T15>().ToList();
                    var item16 = reader.Read<T16>().ToList();
                    var item17 = reader.Read<T17>().ToList();
                    var item18 = reader.Read<T18>().ToList();
                    var item19 = reader.Read<T19>().ToList();
                    var item20 = reader.Read<T20>().ToList();
                    var item21 = reader.Read<T21>().ToList();
                    var item22 = reader.Read<T22>().ToList();
                    var item23 = reader.Read<T23>().ToList();
                    var item24 = reader.Read<T24>().ToList();
                    var item25 = reader.Read<T25>().ToList();
                    var item26 = reader.Read<T26>().ToList();
                    var item27 = reader.Read<T27>().ToList();
                    var item28 = reader.Read<T28>().ToList();
                    var item29 = reader.Read<T29>().ToList();
                    var item30 = reader.Read<T30>().ToList();
                    var item31 = reader.Read<T31>().ToList();
                    var item32 = reader.Read<T32>().ToList();
                    var item33 = reader.Read<T33>().ToList();
                    var item34 = reader.Read<T34>().ToList();
                    var item35 = reader.Read<T35>().ToList();
                    var item36 = reader.Read<T36>().ToList();
                    var item37 = reader.Read<T37>().ToList();
                    var item38 = reader.Read<T38>().ToList();
                    // If the procedure returns fewer than 39 result sets, Dapper throws on the
                    // first Read past the last grid, and the method fails through the catch.
                    // Result sets beyond the thirty-ninth are never read.
                    var item39 = reader.Read<T39>().ToList();
                    // The lists are passed positionally, item1 into the first slot and so on,
                    // matching T1 through T39.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39>(item1, item2, item3, item4, item5, item6, item7, item8, item9, item10, item11, item12, item13, item14, item15, item16, item17, item18, item19, item20, item21, item22, item23, item24, item25, item26, item27, item28, item29, item30, item31, item32, item33, item34, item35, item36, item37, item38, item39);
                }
            }
            catch (Exception exception)
            {
                // Stopping here captures the time until the failure. If the stopwatch was already
                // stopped after a successful execution, Stop has no effect and the earlier elapsed
                // value is reported.
                stopwatch.Stop();
                // The caller never receives the original exception object directly. It is handed
                // to LogErrorAndGetNewException together with the database, procedure name,
                // parameters and elapsed time, and the exception that method returns is thrown
                // from here.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }
        /// <summary>
        /// Same contract as the 39-set overload with one more grid. A procedure returning exactly
        /// 40 result sets fills T1 through T40, while one returning only 39 fails at the T40 read.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                using (var connection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    connection.Open();

                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    // The procedure runs once, and all 40 grids come from this single execution.
                    var reader = connection.QueryMultiple(command);

                    // Example: if connecting takes 50 ms, the procedure takes 1200 ms to execute
                    // and reading the 40 grids takes another 300 ms, the log records roughly 1250
                    // ms.
                    stopwatch.Stop();
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var item1 = reader.Read<T1>().ToList();
                    var item2 = reader.Read<T2>().ToList();
                    var item3 = reader.Read<T3>().ToList();
                    var item4 = reader.Read<T4>().ToList();
                    var item5 = reader.Read<T5>().ToList();
                    var item6 = reader.Read<T6>().ToList();
                    var item7 = reader.Read<T7>().ToList();
                    var item8 = reader.Read<T8>().ToList();
                    var item9 = reader.Read<T9>().ToList();
                    var item10 = reader.Read<T10>().ToList();
                    var item11 = reader.Read<T11>().ToList();
                    var item12 = reader.Read<T12>().ToList();
                    var item13 = reader.Read<T13>().ToList();
                    var item14 = reader.Read<T14>().ToList();
                    var item15 = reader.Read<T15>().ToList();
                    var item16 = reader.Read<T16>().ToList();
                    var item17 = reader.Read<T17>().ToList();
                    var item18 = reader.Read<T18>().ToList();
                    var item19 = reader.Read<T19>().ToList();
                    var item20 = reader.Read<T20>().ToList();
                    var item21 = reader.Read<T21>().ToList();
                    var item22 = reader.Read<T22>().ToList();
                    var item23 = reader.Read<T23>().ToList();
                    var item24 = reader.Read<T24>().ToList();
                    var item25 = reader.Read<T25>().ToList();
                    var item26 = reader.Read<T26>().ToList();
                    var item27 = reader.Read<T27>().ToList();
                    var item28 = reader.Read<T28>().ToList();
                    var item29 = reader.Read<T29>().ToList();
                    var item30 = reader.Read<T30>().ToList();
                    var item31 = reader.Read<T31>().ToList();
                    var item32 = reader.Read<T32>().ToList();
                    var item33 = reader.Read<T33>().ToList();
                    var item34 = reader.Read<T34>().ToList();
                    var item35 = reader.Read<T35>().ToList();
                    var item36 = reader.Read<T36>().ToList();
                    var item37 = reader.Read<T37>().ToList();
                    var item38 = reader.Read<T38>().ToList();
                    var item39 = reader.Read<T39>().ToList();
                    // T40 is the last grid read here; a forty-first result set from the procedure
                    // is left unread.
                    var item40 = reader.Read<T40>().ToList();
                    // Nothing is returned until all 40 lists have been built, so the whole result
                    // is held in memory at once.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40>(item1, item2, item3, item4, item5, item6, item7, item8, item9, item10, item11, item12, item13, item14, item15, item16, item17, item18, item19, item20, item21, item22, item23, item24, item25, item26, item27, item28, item29, item30, item31, item32, item33, item34, item35, item36, item37, item38, item39, item40);
                }
            }
            catch (Exception exception)
            {
                // Errors from any of the 40 reads also arrive here, for example a column value
                // that cannot be converted to the matching member of its T.
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }
        /// <summary>
        /// Overload for 41 result sets. It differs from the 40-set version only by the T41 read and
        /// the wider ResultMultiple.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The connection is opened per call and not shared with the other overloads, so
                // concurrent calls each hold their own connection while their reads run.
                using (var connection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    connection.Open();

                    // If the procedure runs longer than the timeout, the resulting exception
                    // reaches the catch below and is logged with the elapsed time at that point.
                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    var reader = connection.QueryMultiple(command);

                    stopwatch.Stop();
                    // Reached only after a successful execution, so a successful call produces
                    // exactly one execution log entry and a failed call produces only the error
                    // path.
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var item1 = reader.Read<T1>().ToList();
                    var item2 = reader.Read<T2>().ToList();
                    var item3 = reader.Read<T3>().ToList();
                    var item4 = reader.Read<T4>().ToList();
                    var item5 = reader.Read<T5>().ToList();
                    var item6 = reader.Read<T6>().ToList();
                    var item7 = reader.Read<T7>().ToList();
                    var item8 = reader.Read<T8>().ToList();
                    var item9 = reader.Read<T9>().ToList();
                    var item10 = reader.Read<T10>().ToList();
                    var item11 = reader.Read<T11>().ToList();
                    var item12 = reader.Read<T12>().ToList();
                    var item13 = reader.Read<T13>().ToList();
                    var item14 = reader.Read<T14>().ToList();
                    var item15 = reader.Read<T15>().ToList();
                    var item16 = reader.Read<T16>().ToList();
                    var item17 = reader.Read<T17>().ToList();
                    var item18 = reader.Read<T18>().ToList();
                    var item19 = reader.Read<T19>().ToList();
                    var item20 = reader.Read<T20>().ToList();
                    var item21 = reader.Read<T21>().ToList();
                    var item22 = reader.Read<T22>().ToList();
                    var item23 = reader.Read<T23>().ToList();
                    var item24 = reader.Read<T24>().ToList();
                    var item25 = reader.Read<T25>().ToList();
                    var item26 = reader.Read<T26>().ToList();
                    var item27 = reader.Read<T27>().ToList();
                    var item28 = reader.Read<T28>().ToList();
                    var item29 = reader.Read<T29>().ToList();
                    var item30 = reader.Read<T30>().ToList();
                    var item31 = reader.Read<T31>().ToList();
                    var item32 = reader.Read<T32>().ToList();
                    var item33 = reader.Read<T33>().ToList();
                    var item34 = reader.Read<T34>().ToList();
                    var item35 = reader.Read<T35>().ToList();
                    var item36 = reader.Read<T36>().ToList();
                    var item37 = reader.Read<T37>().ToList();
                    var item38 = reader.Read<T38>().ToList();
                    var item39 = reader.Read<T39>().ToList();
                    var item40 = reader.Read<T40>().ToList();
                    // With 41 grids, a procedure that returns 43 result sets still succeeds here,
                    // and the last two sets are ignored.
                    var item41 = reader.Read<T41>().ToList();
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41>(item1, item2, item3, item4, item5, item6, item7, item8, item9, item10, item11, item12, item13, item14, item15, item16, item17, item18, item19, item20, item21, item22, item23, item24, item25, item26, item27, item28, item29, item30, item31, item32, item33, item34, item35, item36, item37, item38, item39, item40, item41);
                }
            }
            catch (Exception exception)
            {
                // The elapsed value passed on includes everything up to the failing step,
                // including any reads that completed before it.
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }
        /// <summary>
        /// Overload for 43 result sets, following the same open, execute, log and read order as the
        /// others. A procedure returning 42 result sets fails at the T43 read.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                using (var connection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    connection.Open();

                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    // The reader is the only handle to the 43 grids. It is consumed strictly
                    // forward, so a grid cannot be read twice or passed over without being read.
                    var reader = connection.QueryMultiple(command);

                    stopwatch.Stop();
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    // The first Read consumes the procedure's first SELECT; each later line
                    // depends on every earlier one having already run.
                    var item1 = reader.Read<T1>().ToList();
                    var item2 = reader.Read<T2>().ToList();
                    var item3 = reader.Read<T3>().ToList();
                    var item4 = reader.Read<T4>().ToList();
                    var item5 = reader.Read<T5>().ToList();
                    var item6 = reader.Read<T6>().ToList();
                    var item7 = reader.Read<T7>().ToList();
                    var item8 = reader.Read<T8>().ToList();
                    var item9 = reader.Read<T9>().ToList();
                    var item10 = reader.Read<T10>().ToList();
                    var item11 = reader.Read<T11>().ToList();
                    var item12 = reader.Read<T12>().ToList();
                    var item13 = reader.Read<T13>().ToList();
                    var item14 = reader.Read<T14>().ToList();
                    var item15 = reader.Read<T15>().ToList();
                    var item16 = reader.Read<T16>().ToList();
                    var item17 = reader.Read<T17>().ToList();
                    var item18 = reader.Read<T18>().ToList();
                    var item19 = reader.Read<T19>().ToList();
                    var item20 = reader.Read<T20>().ToList();
                    var item21 = reader.Read<T21>().ToList();
                    var item22 = reader.Read<T22>().ToList();
                    var item23 = reader.Read<T23>().ToList();
                    var item24 = reader.Read<T24>().ToList();
                    var item25 = reader.Read<T25>().ToList();
                    var item26 = reader.Read<T26>().ToList();
                    var item27 = reader.Read<T27>().ToList();
                    var item28 = reader.Read<T28>().ToList();
                    var item29 = reader.Read<T29>().ToList();
                    var item30 = reader.Read<T30>().ToList();
                    var item31 = reader.Read<T31>().ToList();
                    var item32 = reader.Read<T32>().ToList();
                    var item33 = reader.Read<T33>().ToList();
                    var item34 = reader.Read<T34>().ToList();
                    var item35 = reader.Read<T35>().ToList();
                    var item36 = reader.Read<T36>().ToList();
                    var item37 = reader.Read<T37>().ToList();
                    var item38 = reader.Read<T38>().ToList();
                    var item39 = reader.Read<T39>().ToList();
                    var item40 = reader.Read<T40>().ToList();
                    var item41 = reader.Read<T41>().ToList();
                    var item42 = reader.Read<T42>().ToList();
                    // After this read all 43 grids have been consumed and every row the procedure
                    // returned is materialised in the lists.
                    var item43 = reader.Read<T43>().ToList();
                    // ResultMultiple receives the 43 lists in declaration order, and its slots
                    // correspond one to one with T1 through T43.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43>(item1, item2, item3, item4, item5, item6, item7, item8, item9, item10, item11, item12, item13, item14, item15, item16, item17, item18, item19, item20, item21, item22, item23, item24, item25, item26, item27, item28, item29, item30, item31, item32, item33, item34, item35, item36, item37, item38, item39, item40, item41, item42, item43);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                // As in the other overloads, the elapsed value spans from the start of the method
                // to the failure. For example, a connection attempt that fails after 15 seconds
                // reports about 15000 ms.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }
    }
}
