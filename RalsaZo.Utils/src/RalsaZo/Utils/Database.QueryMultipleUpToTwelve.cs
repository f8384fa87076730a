/*
 * Runs a SQL Server stored procedure that returns several result sets and returns them as one
 * typed container, with one list per result set in the order the procedure emits them. Every
 * method follows the same path: start a stopwatch, open a connection for the chosen database,
 * execute, stop the timer, log the execution time, then read each result set in turn before the
 * connection is disposed. QueryMultiplePagedList reads untyped rows and turns each set into a
 * paged list using the same page and pageSize. QueryMultiple maps each set straight to its type
 * argument. Any failure is logged with the elapsed time and replaced by the exception that
 * LogErrorAndGetNewException returns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;

namespace RalsaZo.Utils
{
    public static partial class Database
    {        
        /// <summary>
        /// Returns the first result set as a paged list of T1 and the second as a paged list of T2.
        /// Both types need a public parameterless constructor, as the constraints demand. The same
        /// page and pageSize go to both conversions, so asking for page 2 with pageSize 20 passes 2
        /// and 20 for each set.
        /// </summary>
        public static PagedListMultiple<T1, T2> QueryMultiplePagedList<T1, T2>(DatabaseEnum database, string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180) where T1 : new() where T2 : new()
        {
            // Timing starts before the connection string is fetched and the connection opened, so
            // the logged figure includes connection setup as well as execution. For example, 40 ms
            // to open plus 200 ms for the procedure logs roughly 240 ms.
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // The using block disposes the connection on every exit path, including the return
                // below and any exception, so all result sets have to be read before leaving it.
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    // The connection is opened here and passed, already open, to the query helper.
                    db.Open();
                    // Unlike the QueryMultiple overloads, which build their command inline, the
                    // paged forms pass execution to QueryGridAndKeepConnectionOpen and get back a
                    // grid reader whose result sets are read one at a time below.
                    var gridReader = QueryGridAndKeepConnectionOpen(db, commandText, parameters, logger, commandTimeoutSeconds);
                    // The timer stops before any rows are converted, so the logged time covers
                    // connecting and executing but not the building of the paged lists.
                    stopwatch.Stop();

                    // Execution is logged only on success; failures go to the catch block and are
                    // logged there instead.
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    // Read() with no type argument yields dynamic rows. Each call moves to the
                    // next result set, so this first call consumes the first set and it belongs to
                    // T1.
                    var result1 = PagedListFromDynamicList<T1>(gridReader.Read(), page, pageSize);
                    // This read has to follow the T1 read because the reader advances one set per
                    // call. If the procedure returns only one set, this second read throws and
                    // control moves to the catch block.
                    var result2 = PagedListFromDynamicList<T2>(gridReader.Read(), page, pageSize);
                    // Constructor argument order mirrors result set order: result1 comes from the
                    // first set and result2 from the second.
                    return new PagedListMultiple<T1, T2>(result1, result2);
                }
            }
            catch (Exception exception)
            {
                // Stopping a stopwatch that is already stopped has no effect. If the failure came
                // after the earlier Stop, such as during row conversion, the logged time is still
                // only the connect-and-execute time. If it came earlier, such as a failed open or
                // a timeout, it is the time until the failure.
                stopwatch.Stop();
                // LogErrorAndGetNewException receives the original exception and returns the one
                // to raise. The throw here ends the method, so the caller never gets a partial
                // result.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Six-set counterpart of the paged overload above. The procedure must return at least six
        /// result sets, which are read in order into T1 through T6, each converted with the same
        /// page and pageSize.
        /// </summary>
        public static PagedListMultiple<T1, T2, T3, T4, T5, T6> QueryMultiplePagedList<T1, T2, T3, T4, T5, T6>(DatabaseEnum database, string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180) where T1 : new() where T2 : new() where T3 : new() where T4 : new() where T5 : new() where T6 : new()
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var gridReader = QueryGridAndKeepConnectionOpen(db, commandText, parameters, logger, commandTimeoutSeconds);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    // Each of these six reads advances the reader by one set, so the lines must
                    // stay in ascending order. With pageSize 10, all six conversions receive the
                    // same page and pageSize of 10, whatever the row count of each set.
                    var result1 = PagedListFromDynamicList<T1>(gridReader.Read(), page, pageSize);
                    var result2 = PagedListFromDynamicList<T2>(gridReader.Read(), page, pageSize);
                    var result3 = PagedListFromDynamicList<T3>(gridReader.Read(), page, pageSize);
                    var result4 = PagedListFromDynamicList<T4>(gridReader.Read(), page, pageSize);
                    var result5 = PagedListFromDynamicList<T5>(gridReader.Read(), page, pageSize);
                    var result6 = PagedListFromDynamicList<T6>(gridReader.Read(), page, pageSize);

                    // Argument order matches read order, from result1 to result6, so each type
                    // argument lines up with its own result set.
                    return new PagedListMultiple<T1, T2, T3, T4, T5, T6>(result1, result2, result3, result4, result5, result6);
                }
            }
            catch (Exception exception)
            {
                // As in the two-set form, the stopwatch may already be stopped here, in which case
                // the logged time excludes row conversion.
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Maps the first two result sets to lists of T1 and T2 and returns every row, with no
        /// paging. Without a new() constraint, T can be any type Dapper can map a row to, such as a
        /// class, a type with a matching constructor, or a single-column primitive like int.
        /// </summary>
        public static ResultMultiple<T1, T2> QueryMultiple<T1, T2>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    // CommandType.StoredProcedure means commandText is sent as the name of a
                    // stored procedure, not as a SQL batch. The null argument is the transaction,
                    // so the call runs outside any explicit transaction. If commandTimeoutSeconds
                    // is null, the timeout falls back to the library defaults instead of 180
                    // seconds.
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    // QueryMultiple executes the procedure now and returns a reader over its
                    // result sets. Nothing is mapped until Read<T> is called below.
                    var gridReader = db.QueryMultiple(commandDefinition);
                    // As in the paged forms, timing stops after execution and before mapping, so
                    // mapping time never appears in the logged figure.
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    // Read<T> buffers by default, and ToList turns each set into a List<T> before
                    // the using block closes the connection. An empty result set gives an empty
                    // list, not null. Each call moves to the next set, so the order of these lines
                    // matters.
                    var result1 = gridReader.Read<T1>().ToList();
                    // Dapper matches columns to T2 members by name. If the procedure's SELECTs are
                    // reordered, the wrong columns meet each type, and unmatched members keep
                    // their default values instead of raising an error.
                    var result2 = gridReader.Read<T2>().ToList();

                    // Lists are passed in the order they were read, so the container's first list
                    // always comes from the first result set.
                    return new ResultMultiple<T1, T2>(result1, result2);
                }
            }
            catch (Exception exception)
            {
                // Reached for any failure while connecting, executing or mapping. By the time this
                // runs, the using block has already disposed the connection.
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Same flow as the two-set QueryMultiple, with a third result set read into T3. The
        /// procedure must produce at least three sets, and any sets after the third are never read.
        /// </summary>
        public static ResultMultiple<T1, T2, T3> QueryMultiple<T1, T2, T3>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    // If the procedure produced only two result sets, this third read throws, and
                    // that exception is logged and replaced through the catch block.
                    var result3 = gridReader.Read<T3>().ToList();

                    return new ResultMultiple<T1, T2, T3>(result1, result2, result3);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Four-set form: T1 to T4 receive result sets one to four, in that order.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4> QueryMultiple<T1, T2, T3, T4>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    // The fourth set has to be read last, because Dapper's grid reader moves
                    // forward only and cannot go back to an earlier set.
                    var result4 = gridReader.Read<T4>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4>(result1, result2, result3, result4);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Five-set form of the same pattern. If the procedure returns five sets and the fourth is
        /// empty, the result still has five lists, and the fourth has zero items.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5> QueryMultiple<T1, T2, T3, T4, T5>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5>(result1, result2, result3, result4, result5);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Six-set form. Unlike the six-set paged overload, it uses Dapper's typed reads and
        /// returns every row of each set.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6> QueryMultiple<T1, T2, T3, T4, T5, T6>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();
                    var result6 = gridReader.Read<T6>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6>(result1, result2, result3, result4, result5, result6);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Seven-set form with the same ordering rule: type argument n receives result set n.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7> QueryMultiple<T1, T2, T3, T4, T5, T6, T7>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();
                    var result6 = gridReader.Read<T6>().ToList();
                    var result7 = gridReader.Read<T7>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7>(result1, result2, result3, result4, result5, result6, result7);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Eight-set form. Reading stops after the eighth set, so any later sets the procedure
        /// returns never reach the caller.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();
                    var result6 = gridReader.Read<T6>().ToList();
                    var result7 = gridReader.Read<T7>().ToList();
                    var result8 = gridReader.Read<T8>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8>(result1, result2, result3, result4, result5, result6, result7, result8);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Nine-set form. If any one of the nine mappings fails, the lists already read are
        /// discarded and only the exception from the catch block reaches the caller.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();
                    var result6 = gridReader.Read<T6>().ToList();
                    var result7 = gridReader.Read<T7>().ToList();
                    var result8 = gridReader.Read<T8>().ToList();
                    var result9 = gridReader.Read<T9>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9>(result1, result2, result3, result4, result5, result6, result7, result8, result9);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Ten-set form. Each Read&lt;T&gt; is buffered and materialised, so all ten lists are held
        /// in memory together before the container is built.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();
                    var result6 = gridReader.Read<T6>().ToList();
                    var result7 = gridReader.Read<T7>().ToList();
                    var result8 = gridReader.Read<T8>().ToList();
                    var result9 = gridReader.Read<T9>().ToList();
                    var result10 = gridReader.Read<T10>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(result1, result2, result3, result4, result5, result6, result7, result8, result9, result10);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Eleven-set form, with the same flow as the ten-set version and T11 read from the
        /// eleventh result set.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();
                    var result6 = gridReader.Read<T6>().ToList();
                    var result7 = gridReader.Read<T7>().ToList();
                    var result8 = gridReader.Read<T8>().ToList();
                    var result9 = gridReader.Read<T9>().ToList();
                    var result10 = gridReader.Read<T10>().ToList();
                    var result11 = gridReader.Read<T11>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(result1, result2, result3, result4, result5, result6, result7, result8, result9, result10, result11);
                }
            }
            catch (Exception exception)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }

        /// <summary>
        /// Twelve-set form, which reads the most result sets of any overload here.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                using (var db = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    db.Open();
                    var commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure, CommandFlags.Buffered);
                    var gridReader = db.QueryMultiple(commandDefinition);
                    stopwatch.Stop();

                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    // Twelve reads in ascending order, so the procedure's twelve SELECTs must come
                    // out in the same order as T1 through T12.
                    var result1 = gridReader.Read<T1>().ToList();
                    var result2 = gridReader.Read<T2>().ToList();
                    var result3 = gridReader.Read<T3>().ToList();
                    var result4 = gridReader.Read<T4>().ToList();
                    var result5 = gridReader.Read<T5>().ToList();
                    var result6 = gridReader.Read<T6>().ToList();
                    var result7 = gridReader.Read<T7>().ToList();
                    var result8 = gridReader.Read<T8>().ToList();
                    var result9 = gridReader.Read<T9>().ToList();
                    var result10 = gridReader.Read<T10>().ToList();
                    var result11 = gridReader.Read<T11>().ToList();
                    // Last read. If the procedure returned only eleven sets, this call throws, and
                    // the eleven lists already built are discarded.
                    var result12 = gridReader.Read<T12>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(result1, result2, result3, result4, result5, result6, result7, result8, result9, result10, result11, result12);
                }
            }
            catch (Exception exception)
            {
                // The elapsed time here is either the time until the failure or, if mapping failed
                // after the earlier Stop, only the connect-and-execute time.
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, exception);
            }
        }
    }
}
