/*
 * Runs a stored procedure that returns many result sets and maps each set, in order, into a list
 * of its own type, with one overload for each count from thirteen to twenty. Each overload opens
 * its own SqlConnection from GetConnectionString and executes the procedure through Dapper's
 * QueryMultiple. It then logs the execution time through LogExecution and reads the sets one after
 * another into lists, which it bundles in a ResultMultiple. If anything fails while connecting,
 * executing or reading, the elapsed time and the exception go to LogErrorAndGetNewException, and
 * the exception that helper returns is thrown. The overloads share no state, and a connection
 * lives only for one call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;

namespace RalsaZo.Utils
{
    public static partial class Database
    {
        /// <summary>
        /// Returns thirteen lists, the Nth holding the rows of the Nth result set mapped to TN. The
        /// procedure must return at least thirteen result sets, and any sets after the thirteenth
        /// are left unread. commandTimeoutSeconds defaults to 180; passing null leaves the timeout
        /// to Dapper's default handling.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8,  T9, T10, T11, T12, T13>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            // Started before the connection opens, so the logged duration covers opening the
            // connection as well as running the command.
            var stopWatch = Stopwatch.StartNew();

            try
            {
                // The using block closes the connection on both the success path and the exception
                // path, so every row must be copied into a list before the block ends.
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    // Because the command type is StoredProcedure, commandText is treated as a
                    // procedure name, not as SQL text, and the DynamicParameters are bound as that
                    // procedure's parameters.
                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    // Executes the command and returns a grid reader positioned at the first
                    // result set; no rows have been mapped yet.
                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    // Stopping here keeps row mapping out of the logged figure. For example, a
                    // call that spends 40 ms opening and executing and 200 ms reading is logged as
                    // 40 ms.
                    stopWatch.Stop();

                    // Logging happens before any rows are read, so a successful execution is
                    // recorded even if a later Read throws.
                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    // Each Read consumes the current result set and moves to the next one, so
                    // these calls must stay in this order and match the order of the procedure's
                    // result sets. A set with no rows yields an empty list, not null.
                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    // If the procedure returned only twelve sets, this Read finds no result set
                    // left and throws, which sends control to the catch below.
                    var t13 = multi.Read<T13>().ToList();

                    // Arguments are positional: tN fills slot N, so the lists keep the order of
                    // the result sets.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13);
                }
            }
            catch (Exception e)
            {
                // For a failure during reading, the watch was already stopped, so this Stop does
                // nothing and the logged time is the execution time. For a failure while opening
                // or executing, it captures the time until the failure.
                stopWatch.Stop();

                // The original exception e is passed in for logging, and the caller receives the
                // exception the helper returns rather than e itself.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }

        /// <summary>
        /// Same flow as the thirteen-set overload, with a fourteenth result set mapped to T14.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopWatch = Stopwatch.StartNew();

            try
            {
                // A new connection is built for every call from the connection string that
                // GetConnectionString returns for the database value.
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    // The grid reader depends on this open connection, so all fourteen reads must
                    // finish inside the using block.
                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    stopWatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    // Dapper maps each result set's columns to T1's members by name; columns with
                    // no matching member are ignored.
                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    var t13 = multi.Read<T13>().ToList();
                    // A procedure that returns only thirteen sets fails here rather than yielding
                    // an empty fourteenth list.
                    var t14 = multi.Read<T14>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14);
                }
            }
            catch (Exception e)
            {
                stopWatch.Stop();

                // Throwing the returned exception means the stack trace starts at this line; the
                // details of the original failure are available only through what the helper does
                // with e.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }

        /// <summary>
        /// Fifteen-set variant: it opens a connection, executes the procedure, times and logs it,
        /// then reads fifteen result sets in order.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(
            DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopWatch = Stopwatch.StartNew();

            try
            {
                // The connection is opened synchronously, so the calling thread blocks until the
                // connection opens and the procedure returns its first result set.
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    // With the default of 180, a procedure still running after three minutes fails
                    // with a timeout, which is caught, timed and logged by the catch below.
                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    stopWatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    // ToList copies each set into a List<T>, so the returned lists stay valid
                    // after the connection is closed.
                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    var t13 = multi.Read<T13>().ToList();
                    var t14 = multi.Read<T14>().ToList();
                    // This is the last set read; any sixteenth set the procedure emits is
                    // discarded when the connection closes.
                    var t15 = multi.Read<T15>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14, t15);
                }
            }
            catch (Exception e)
            {
                stopWatch.Stop();

                // An exception raised inside LogExecution is also caught here, so it is logged as
                // a query error too.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }

        /// <summary>
        /// Sixteen-set variant with the same ordering rule: the procedure's Nth result set must
        /// match TN.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(
            DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopWatch = Stopwatch.StartNew();

            try
            {
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    // The same DynamicParameters instance is used for the call, so output
                    // parameters, if the caller declared any, can be read from it after this
                    // method returns.
                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    // The duration logged is the time the server took to start returning results,
                    // not the total time of the method.
                    stopWatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    // Reading starts only after logging, so the time spent converting rows into T1
                    // through T16 is never measured.
                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    var t13 = multi.Read<T13>().ToList();
                    var t14 = multi.Read<T14>().ToList();
                    var t15 = multi.Read<T15>().ToList();
                    // This sixteenth read throws if the procedure produced fewer sets, which stops
                    // the method before any result is returned.
                    var t16 = multi.Read<T16>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14, t15, t16);
                }
            }
            catch (Exception e)
            {
                stopWatch.Stop();

                // The caller gets no partial ResultMultiple; either all sixteen lists are returned
                // or an exception is thrown.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }

        /// <summary>
        /// Seventeen-set variant; the steps and error handling match the overloads above.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17>(
            DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopWatch = Stopwatch.StartNew();

            try
            {
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    // The timeout applies to the command, not to opening the connection, which
                    // uses the connection's own timeout.
                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    stopWatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    // Because the lists are built fully before return, a large result set is held
                    // entirely in memory.
                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    var t13 = multi.Read<T13>().ToList();
                    var t14 = multi.Read<T14>().ToList();
                    var t15 = multi.Read<T15>().ToList();
                    var t16 = multi.Read<T16>().ToList();
                    // Seventeenth read; a missing set throws here, and the catch logs that failure
                    // with the execution time captured earlier.
                    var t17 = multi.Read<T17>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14, t15, t16, t17);
                }
            }
            catch (Exception e)
            {
                stopWatch.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }

        /// <summary>
        /// Eighteen-set variant; T1 through T18 must be listed in the order the procedure emits its
        /// SELECT results.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18>(
            DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopWatch = Stopwatch.StartNew();

            try
            {
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    // No transaction is set on the command, so the procedure runs under the
                    // connection's default behaviour.
                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    stopWatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    // Reads the first set; every later Read depends on the sets before it having
                    // been consumed.
                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    var t13 = multi.Read<T13>().ToList();
                    var t14 = multi.Read<T14>().ToList();
                    var t15 = multi.Read<T15>().ToList();
                    var t16 = multi.Read<T16>().ToList();
                    var t17 = multi.Read<T17>().ToList();
                    // Eighteenth read, the last one; the procedure must emit at least eighteen
                    // result sets.
                    var t18 = multi.Read<T18>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14, t15, t16, t17, t18);
                }
            }
            catch (Exception e)
            {
                stopWatch.Stop();

                // The database, procedure name and parameters are passed so the error log
                // identifies which call failed.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }

        /// <summary>
        /// Nineteen-set variant; it behaves like the eighteen-set overload with one more trailing
        /// result set mapped to T19.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19>(
            DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopWatch = Stopwatch.StartNew();

            try
            {
                // Each call pays the cost of opening a connection, since nothing is kept between
                // calls.
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    stopWatch.Stop();

                    // Receives the same arguments as the error path, so success and failure
                    // entries describe the call in the same way.
                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    var t13 = multi.Read<T13>().ToList();
                    var t14 = multi.Read<T14>().ToList();
                    var t15 = multi.Read<T15>().ToList();
                    var t16 = multi.Read<T16>().ToList();
                    var t17 = multi.Read<T17>().ToList();
                    var t18 = multi.Read<T18>().ToList();
                    // Nineteenth read; a type mismatch between a column and T19's member raises an
                    // exception here, and the catch handles it like any other failure.
                    var t19 = multi.Read<T19>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14, t15, t16, t17, t18, t19);
                }
            }
            catch (Exception e)
            {
                stopWatch.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }

        /// <summary>
        /// Twenty-set variant, the largest count these overloads offer.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20>(
            DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopWatch = Stopwatch.StartNew();

            try
            {
                using (var sqlConnection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    sqlConnection.Open();

                    var commandDefinition = new CommandDefinition(commandText, parameters: parameters, commandType: CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds);

                    // Execution errors raised by the server while producing the first result set
                    // surface here and go straight to the catch.
                    var multi = sqlConnection.QueryMultiple(commandDefinition);

                    stopWatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds);

                    var t1 = multi.Read<T1>().ToList();
                    var t2 = multi.Read<T2>().ToList();
                    var t3 = multi.Read<T3>().ToList();
                    var t4 = multi.Read<T4>().ToList();
                    var t5 = multi.Read<T5>().ToList();
                    var t6 = multi.Read<T6>().ToList();
                    var t7 = multi.Read<T7>().ToList();
                    var t8 = multi.Read<T8>().ToList();
                    var t9 = multi.Read<T9>().ToList();
                    var t10 = multi.Read<T10>().ToList();
                    var t11 = multi.Read<T11>().ToList();
                    var t12 = multi.Read<T12>().ToList();
                    var t13 = multi.Read<T13>().ToList();
                    var t14 = multi.Read<T14>().ToList();
                    var t15 = multi.Read<T15>().ToList();
                    var t16 = multi.Read<T16>().ToList();
                    var t17 = multi.Read<T17>().ToList();
                    var t18 = multi.Read<T18>().ToList();
                    var t19 = multi.Read<T19>().ToList();
                    // Twentieth read; the lists t1 to t20 are complete only once this call
                    // returns.
                    var t20 = multi.Read<T20>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20>(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12, t13, t14, t15, t16, t17, t18, t19, t20);
                }
            }
            catch (Exception e)
            {
                // As in the other overloads, the elapsed time reflects either the execution time
                // or the time until an earlier failure.
                stopWatch.Stop();

                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopWatch.ElapsedMilliseconds, e);
            }
        }
    }
}
