/*
 * Runs a SQL Server stored procedure through Dapper and turns its successive result sets into
 * typed lists, one per generic type argument, packed in the same order into a ResultMultiple. The
 * overloads here differ only in how many result sets they read. Each one opens its own connection
 * from GetConnectionString, builds a CommandDefinition and times the call with a Stopwatch. It
 * then passes the elapsed milliseconds to LogExecution on success or to LogErrorAndGetNewException
 * on failure. Result sets are read strictly in sequence, so type argument N always describes the
 * Nth result set the procedure emits, and no state outlives a single call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;

namespace RalsaZo.Utils
{
    public static partial class Database
    {
        /// <summary>
        /// Returns 27 lists: the first is built from the procedure's first result set, the second
        /// from the second, and so on. A result set with no rows gives an empty list, not null. The
        /// procedure must emit at least 27 result sets, and any after the 27th are never read.
        /// commandTimeoutSeconds defaults to 180; passing null leaves the timeout to Dapper's
        /// settings or the command's own default.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            // Started before the connection is opened, so the measured time includes connecting as
            // well as running the procedure.
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The using block sits inside the try, so the connection is closed and disposed on
                // return and also before the catch below runs; error logging therefore happens
                // after the connection has been released.
                using (SqlConnection sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    // A failure to connect is caught by the outer catch and reported the same way
                    // as a failure of the procedure itself.
                    sqlConnection.Open();
                    // With CommandType.StoredProcedure, commandText is sent as a procedure name
                    // rather than as SQL text, and the values in DynamicParameters are bound by
                    // name.
                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    SqlMapper.GridReader resultsReader;
                    // Executes the procedure and returns a reader positioned at the first result
                    // set; the rows are pulled later by the Read calls below.
                    resultsReader = sqlConnection.QueryMultiple(command);
                    // Stopped before any rows are mapped, so the logged time covers connecting and
                    // execution but not the materializing of the grids. For example, if the reader
                    // comes back after 400 ms and reading every grid takes another 250 ms, 400 is
                    // logged.
                    stopwatch.Stop();
                    // Called before the results are read. If LogExecution itself throws, the catch
                    // block treats that as a query failure.
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);
                    // Each Read consumes exactly one result set and moves the reader forward, so
                    // these calls must stay in this order; swapping two lines would map one grid
                    // onto the other's type. Dapper matches columns to members of T by name and
                    // ignores unmatched columns.
                    List<T1> results1 = resultsReader.Read<T1>().ToList();
                    List<T2> results2 = resultsReader.Read<T2>().ToList();
                    List<T3> results3 = resultsReader.Read<T3>().ToList();
                    List<T4> results4 = resultsReader.Read<T4>().ToList();
                    List<T5> results5 = resultsReader.Read<T5>().ToList();
                    List<T6> results6 = resultsReader.Read<T6>().ToList();
                    List<T7> results7 = resultsReader.Read<T7>().ToList();
                    List<T8> results8 = resultsReader.Read<T8>().ToList();
                    List<T9> results9 = resultsReader.Read<T9>().ToList();
                    List<T10> results10 = resultsReader.Read<T10>().ToList();
                    List<T11> results11 = resultsReader.Read<T11>().ToList();
                    List<T12> results12 = resultsReader.Read<T12>().ToList();
                    List<T13> results13 = resultsReader.Read<T13>().ToList();
                    List<T14> results14 = resultsReader.Read<T14>().ToList();
                    List<T15> results15 = resultsReader.Read<T15>().ToList();
                    List<T16> results16 = resultsReader.Read<T16>().ToList();
                    List<T17> results17 = resultsReader.Read<T17>().ToList();
                    List<T18> results18 = resultsReader.Read<T18>().ToList();
                    List<T19> results19 = resultsReader.Read<T19>().ToList();
                    List<T20> results20 = resultsReader.Read<T20>().ToList();
                    List<T21> results21 = resultsReader.Read<T21>().ToList();
                    List<T22> results22 = resultsReader.Read<T22>().ToList();
                    List<T23> results23 = resultsReader.Read<T23>().ToList();
                    List<T24> results24 = resultsReader.Read<T24>().ToList();
                    List<T25> results25 = resultsReader.Read<T25>().ToList();
                    List<T26> results26 = resultsReader.Read<T26>().ToList();
                    // If the procedure returned fewer than 27 result sets, a Read throws here or
                    // earlier, and the exception goes to the catch block.
                    List<T27> results27 = resultsReader.Read<T27>().ToList();
                    // The lists are passed by position, so the Nth slot of ResultMultiple holds
                    // the Nth result set.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27>(results1, results2, results3, results4, results5, results6, results7, results8, results9, results10, results11, results12, results13, results14, results15, results16, results17, results18, results19, results20, results21, results22, results23, results24, results25, results26, results27);
                }
            }
            catch (Exception ex)
            {
                // If the failure came after the stop above, the Stopwatch is already stopped and
                // this call changes nothing, so the reported time excludes the failed read. If the
                // failure came earlier, for example in Open, this call records the time up to that
                // point.
                stopwatch.Stop();
                // Receives the original exception together with the procedure name, parameters and
                // elapsed time. The exception it returns is thrown in place of the original one.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Follows the same flow as the 27-set overload with one more type argument. The procedure
        /// must yield at least 28 result sets, which are read in order into T1 through T28.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // Each call opens a fresh connection and releases it when the using block ends, so
                // no connection is shared between calls or between overloads.
                using (SqlConnection sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();
                    // The timeout applies to the command, not to opening the connection. With the
                    // default of 180, a procedure that runs longer than three minutes fails with a
                    // SqlException, which the catch block logs.
                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    SqlMapper.GridReader resultsReader;
                    resultsReader = sqlConnection.QueryMultiple(command);
                    stopwatch.Stop();
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);
                    // ToList produces the List<T> that the ResultMultiple constructor takes; an
                    // empty grid yields a list with Count 0.
                    List<T1> results1 = resultsReader.Read<T1>().ToList();
                    List<T2> results2 = resultsReader.Read<T2>().ToList();
                    List<T3> results3 = resultsReader.Read<T3>().ToList();
                    List<T4> results4 = resultsReader.Read<T4>().ToList();
                    List<T5> results5 = resultsReader.Read<T5>().ToList();
                    List<T6> results6 = resultsReader.Read<T6>().ToList();
                    List<T7> results7 = resultsReader.Read<T7>().ToList();
                    List<T8> results8 = resultsReader.Read<T8>().ToList();
                    List<T9> results9 = resultsReader.Read<T9>().ToList();
                    List<T10> results10 = resultsReader.Read<T10>().ToList();
                    List<T11> results11 = resultsReader.Read<T11>().ToList();
                    List<T12> results12 = resultsReader.Read<T12>().ToList();
                    List<T13> results13 = resultsReader.Read<T13>().ToList();
                    List<T14> results14 = resultsReader.Read<T14>().ToList();
                    List<T15> results15 = resultsReader.Read<T15>().ToList();
                    List<T16> results16 = resultsReader.Read<T16>().ToList();
                    List<T17> results17 = resultsReader.Read<T17>().ToList();
                    List<T18> results18 = resultsReader.Read<T18>().ToList();
                    List<T19> results19 = resultsReader.Read<T19>().ToList();
                    List<T20> results20 = resultsReader.Read<T20>().ToList();
                    List<T21> results21 = resultsReader.Read<T21>().ToList();
                    List<T22> results22 = resultsReader.Read<T22>().ToList();
                    List<T23> results23 = resultsReader.Read<T23>().ToList();
                    List<T24> results24 = resultsReader.Read<T24>().ToList();
                    List<T25> results25 = resultsReader.Read<T25>().ToList();
                    List<T26> results26 = resultsReader.Read<T26>().ToList();
                    List<T27> results27 = resultsReader.Read<T27>().ToList();
                    // This is the last Read; any result sets after the 28th stay unread when the
                    // connection is disposed.
                    List<T28> results28 = resultsReader.Read<T28>().ToList();
                    // Type arguments and lists must line up one to one. Adding a set means adding
                    // a type parameter, a Read line and a constructor argument, all at the same
                    // position.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28>(results1, results2, results3, results4, results5, results6, results7, results8, results9, results10, results11, results12, results13, results14, results15, results16, results17, results18, results19, results20, results21, results22, results23, results24, results25, results26, results27, results28);
                }
            }
            catch (Exception ex)
            {
                // Stop runs again here so that a failure before the first stop still reports the
                // time spent up to the failure.
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Reads 29 result sets into T1 through T29. The call fails unless the procedure produces
        /// at least that many.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();
                    // Each overload builds its own CommandDefinition from the same arguments, so a
                    // change to how the command is built has to be repeated in every overload
                    // here.
                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    SqlMapper.GridReader resultsReader;
                    // No rows have been mapped at this point. Mapping errors, such as a column
                    // value that cannot convert to a member type of T, show up later in the Read
                    // calls.
                    resultsReader = sqlConnection.QueryMultiple(command);
                    // The same stopped elapsed value goes to LogExecution here and to the catch
                    // block if a later step throws.
                    stopwatch.Stop();
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);
                    List<T1> results1 = resultsReader.Read<T1>().ToList();
                    List<T2> results2 = resultsReader.Read<T2>().ToList();
                    List<T3> results3 = resultsReader.Read<T3>().ToList();
                    List<T4> results4 = resultsReader.Read<T4>().ToList();
                    List<T5> results5 = resultsReader.Read<T5>().ToList();
                    List<T6> results6 = resultsReader.Read<T6>().ToList();
                    List<T7> results7 = resultsReader.Read<T7>().ToList();
                    List<T8> results8 = resultsReader.Read<T8>().ToList();
                    List<T9> results9 = resultsReader.Read<T9>().ToList();
                    List<T10> results10 = resultsReader.Read<T10>().ToList();
                    List<T11> results11 = resultsReader.Read<T11>().ToList();
                    List<T12> results12 = resultsReader.Read<T12>().ToList();
                    List<T13> results13 = resultsReader.Read<T13>().ToList();
                    List<T14> results14 = resultsReader.Read<T14>().ToList();
                    List<T15> results15 = resultsReader.Read<T15>().ToList();
                    List<T16> results16 = resultsReader.Read<T16>().ToList();
                    List<T17> results17 = resultsReader.Read<T17>().ToList();
                    List<T18> results18 = resultsReader.Read<T18>().ToList();
                    List<T19> results19 = resultsReader.Read<T19>().ToList();
                    List<T20> results20 = resultsReader.Read<T20>().ToList();
                    List<T21> results21 = resultsReader.Read<T21>().ToList();
                    List<T22> results22 = resultsReader.Read<T22>().ToList();
                    List<T23> results23 = resultsReader.Read<T23>().ToList();
                    List<T24> results24 = resultsReader.Read<T24>().ToList();
                    List<T25> results25 = resultsReader.Read<T25>().ToList();
                    List<T26> results26 = resultsReader.Read<T26>().ToList();
                    List<T27> results27 = resultsReader.Read<T27>().ToList();
                    List<T28> results28 = resultsReader.Read<T28>().ToList();
                    // Grids are read one at a time. A failure in grid 29 discards the 28 lists
                    // already built, and no partial result is returned.
                    List<T29> results29 = resultsReader.Read<T29>().ToList();
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29>(results1, results2, results3, results4, results5, results6, results7, results8, results9, results10, results11, results12, results13, results14, results15, results16, results17, results18, results19, results20, results21, results22, results23, results24, results25, results26, results27, results28, results29);
                }
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Reads 34 result sets into T1 through T34, using the same connection, timing and logging
        /// steps as the smaller overloads.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    // Open blocks until the connection is made, and that time counts toward the
                    // logged duration because the Stopwatch started earlier.
                    sqlConnection.Open();
                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    SqlMapper.GridReader resultsReader;
                    resultsReader = sqlConnection.QueryMultiple(command);
                    stopwatch.Stop();
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);
                    // T1 describes the first result set the procedure emits, and the sequence
                    // continues without gaps up to T34.
                    List<T1> results1 = resultsReader.Read<T1>().ToList();
                    List<T2> results2 = resultsReader.Read<T2>().ToList();
                    List<T3> results3 = resultsReader.Read<T3>().ToList();
                    List<T4> results4 = resultsReader.Read<T4>().ToList();
                    List<T5> results5 = resultsReader.Read<T5>().ToList();
                    List<T6> results6 = resultsReader.Read<T6>().ToList();
                    List<T7> results7 = resultsReader.Read<T7>().ToList();
                    List<T8> results8 = resultsReader.Read<T8>().ToList();
                    List<T9> results9 = resultsReader.Read<T9>().ToList();
                    List<T10> results10 = resultsReader.Read<T10>().ToList();
                    List<T11> results11 = resultsReader.Read<T11>().ToList();
                    List<T12> results12 = resultsReader.Read<T12>().ToList();
                    List<T13> results13 = resultsReader.Read<T13>().ToList();
                    List<T14> results14 = resultsReader.Read<T14>().ToList();
                    List<T15> results15 = resultsReader.Read<T15>().ToList();
                    List<T16> results16 = resultsReader.Read<T16>().ToList();
                    List<T17> results17 = resultsReader.Read<T17>().ToList();
                    List<T18> results18 = resultsReader.Read<T18>().ToList();
                    List<T19> results19 = resultsReader.Read<T19>().ToList();
                    List<T20> results20 = resultsReader.Read<T20>().ToList();
                    List<T21> results21 = resultsReader.Read<T21>().ToList();
                    List<T22> results22 = resultsReader.Read<T22>().ToList();
                    List<T23> results23 = resultsReader.Read<T23>().ToList();
                    List<T24> results24 = resultsReader.Read<T24>().ToList();
                    List<T25> results25 = resultsReader.Read<T25>().ToList();
                    List<T26> results26 = resultsReader.Read<T26>().ToList();
                    List<T27> results27 = resultsReader.Read<T27>().ToList();
                    List<T28> results28 = resultsReader.Read<T28>().ToList();
                    List<T29> results29 = resultsReader.Read<T29>().ToList();
                    List<T30> results30 = resultsReader.Read<T30>().ToList();
                    List<T31> results31 = resultsReader.Read<T31>().ToList();
                    List<T32> results32 = resultsReader.Read<T32>().ToList();
                    List<T33> results33 = resultsReader.Read<T33>().ToList();
                    // After this 34th Read the lists are complete. The connection is disposed as
                    // control leaves the using block on the return below.
                    List<T34> results34 = resultsReader.Read<T34>().ToList();
                    // For example, results34 fills the thirty-fourth slot of the returned
                    // ResultMultiple, which matches T34.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34>(results1, results2, results3, results4, results5, results6, results7, results8, results9, results10, results11, results12, results13, results14, results15, results16, results17, results18, results19, results20, results21, results22, results23, results24, results25, results26, results27, results28, results29, results30, results31, results32, results33, results34);
                }
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                // Every failure path in this overload ends in this throw, so callers never receive
                // a partly filled ResultMultiple.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Reads 35 result sets into T1 through T35. This is the widest overload here and follows
        /// the same steps as the others.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The logger goes to GetConnectionString as well as to both logging helpers, so
                // one ILogger instance serves the whole call.
                using (SqlConnection sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();
                    // commandTimeoutSeconds is a nullable int, so a caller may pass null. A value
                    // of 0 means no time limit for SqlCommand.
                    var command = new CommandDefinition(commandText, parameters, commandTimeout: commandTimeoutSeconds, commandType: CommandType.StoredProcedure);
                    SqlMapper.GridReader resultsReader;
                    resultsReader = sqlConnection.QueryMultiple(command);
                    stopwatch.Stop();
                    // The DynamicParameters instance that is logged here is the same one used to
                    // run the procedure.
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);
                    List<T1> results1 = resultsReader.Read<T1>().ToList();
                    List<T2> results2 = resultsReader.Read<T2>().ToList();
                    List<T3> results3 = resultsReader.Read<T3>().ToList();
                    List<T4> results4 = resultsReader.Read<T4>().ToList();
                    List<T5> results5 = resultsReader.Read<T5>().ToList();
                    List<T6> results6 = resultsReader.Read<T6>().ToList();
                    List<T7> results7 = resultsReader.Read<T7>().ToList();
                    List<T8> results8 = resultsReader.Read<T8>().ToList();
                    List<T9> results9 = resultsReader.Read<T9>().ToList();
                    List<T10> results10 = resultsReader.Read<T10>().ToList();
                    List<T11> results11 = resultsReader.Read<T11>().ToList();
                    List<T12> results12 = resultsReader.Read<T12>().ToList();
                    List<T13> results13 = resultsReader.Read<T13>().ToList();
                    List<T14> results14 = resultsReader.Read<T14>().ToList();
                    List<T15> results15 = resultsReader.Read<T15>().ToList();
                    List<T16> results16 = resultsReader.Read<T16>().ToList();
                    List<T17> results17 = resultsReader.Read<T17>().ToList();
                    List<T18> results18 = resultsReader.Read<T18>().ToList();
                    List<T19> results19 = resultsReader.Read<T19>().ToList();
                    List<T20> results20 = resultsReader.Read<T20>().ToList();
                    List<T21> results21 = resultsReader.Read<T21>().ToList();
                    List<T22> results22 = resultsReader.Read<T22>().ToList();
                    List<T23> results23 = resultsReader.Read<T23>().ToList();
                    List<T24> results24 = resultsReader.Read<T24>().ToList();
                    List<T25> results25 = resultsReader.Read<T25>().ToList();
                    List<T26> results26 = resultsReader.Read<T26>().ToList();
                    List<T27> results27 = resultsReader.Read<T27>().ToList();
                    List<T28> results28 = resultsReader.Read<T28>().ToList();
                    List<T29> results29 = resultsReader.Read<T29>().ToList();
                    List<T30> results30 = resultsReader.Read<T30>().ToList();
                    List<T31> results31 = resultsReader.Read<T31>().ToList();
                    List<T32> results32 = resultsReader.Read<T32>().ToList();
                    List<T33> results33 = resultsReader.Read<T33>().ToList();
                    List<T34> results34 = resultsReader.Read<T34>().ToList();
                    // If the procedure emits exactly 35 result sets, this Read consumes the last
                    // one.
                    List<T35> results35 = resultsReader.Read<T35>().ToList();
                    // The order of the constructor arguments must match the order of the Read
                    // calls above, or lists would land in slots typed for other result sets.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35>(results1, results2, results3, results4, results5, results6, results7, results8, results9, results10, results11, results12, results13, results14, results15, results16, results17, results18, results19, results20, results21, results22, results23, results24, results25, results26, results27, results28, results29, results30, results31, results32, results33, results34, results35);
                }
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                // When the exception came from a Read, the elapsed value here equals the one
                // already logged as a successful execution, because both come from the same
                // stopped Stopwatch.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }
    }
}
