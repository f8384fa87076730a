/*
 * Gives the data access classes Erp-bound forms of the Database helpers, and all but one pass
 * their arguments unchanged to the overload of the same name, with DatabaseEnum.Erp added first.
 * Each form with a commandTimeout defaults it to 180 and passes the caller's value through as
 * given. ExecutePagedList is the one that does its own work: it opens an Erp connection, reads one
 * grid into a PagedList, and on failure logs with the elapsed time and throws what the logging
 * helper returns. None of these members read or write any shared field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

using Dapper;

using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;

namespace RalsaZo.Utils
{
    /// <summary>
    /// The forms without a DatabaseEnum that the data access classes call: like the 41-45 result
    /// set overloads, each one targets the Erp database and hands over to the matching overload.
    /// </summary>
    public static partial class Database
    {
        /// <summary>
        /// The 180 default applies only when the caller leaves the argument out, so a caller
        /// passing null passes null on to the Erp overload unchanged.
        /// </summary>
        public static void Execute(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            // Arguments keep the order of this signature after the added DatabaseEnum.Erp, so
            // adding a parameter here means adding it at the same place in the call.
            Execute(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        /// <summary>
        /// Returns an int; use ExecuteScalar&lt;T&gt; below when the scalar needs another type.
        /// </summary>
        public static int ExecuteScalar(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return ExecuteScalar(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static T ExecuteScalar<T>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            // T is passed straight through, so the Erp overload decides how the scalar is turned
            // into T.
            return ExecuteScalar<T>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static IDataReader ExecuteReader(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            // The reader is returned as the Erp overload gives it. Nothing here wraps it, reads it
            // or disposes it.
            return ExecuteReader(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static List<T> Query<T>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return Query<T>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        /// <summary>
        /// Unlike QueryFirstOrDefault below, this form keeps the commandTimeout parameter and has
        /// no commandType parameter.
        /// </summary>
        public static T QuerySingleOrDefault<T>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QuerySingleOrDefault<T>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        /// <summary>
        /// This is the only form here that takes a commandType instead of a commandTimeout. It
        /// defaults to StoredProcedure, so a caller sending plain SQL must pass CommandType.Text.
        /// </summary>
        public static T QueryFirstOrDefault<T>(string commandText, DynamicParameters parameters, ILogger logger, CommandType commandType = CommandType.StoredProcedure)
        {
            // commandType is passed by name so it binds to the Erp overload's parameter of that
            // name whatever its position. No timeout is given here, so that overload's own default
            // for it applies.
            return QueryFirstOrDefault<T>(DatabaseEnum.Erp, commandText, parameters, logger, commandType: commandType);
        }

        /// <summary>
        /// The new() constraint is repeated on every type argument because a caller's type
        /// parameters must meet the constraints of the generic method it calls. Removing it here
        /// breaks the build if the Erp overload keeps it.
        /// </summary>
        public static PagedList<T> QueryPagedList<T>(string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180) where T : new()
        {
            // page and pageSize pass through unchanged, for example page 3 and pageSize 20 reach
            // the Erp overload as 3 and 20. Any check on their range happens there.
            return QueryPagedList<T>(DatabaseEnum.Erp, commandText, page, pageSize, parameters, logger, commandTimeout);
        }

        public static PagedListAndResultMultiple<T1, T2> QueryPagedList<T1, T2>(string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
            where T1 : new()
            where T2 : new()
        {
            // The two type arguments stay in the same order, so T1 and T2 mean the same thing in
            // both calls.
            return QueryPagedList<T1, T2>(DatabaseEnum.Erp, commandText, page, pageSize, parameters, logger, commandTimeout);
        }

        public static PagedListAndResultMultiple<T1, T2, T3> QueryPagedList<T1, T2, T3>(string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
            where T1 : new()
            where T2 : new()
            where T3 : new()
        {
            // Same pattern with three type arguments, each still constrained to new().
            return QueryPagedList<T1, T2, T3>(DatabaseEnum.Erp, commandText, page, pageSize, parameters, logger, commandTimeout);
        }

        public static PagedListAndResultMultiple<T1, T2, T3, T4> QueryPagedList<T1, T2, T3, T4>(string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
            where T1 : new()
            where T2 : new()
            where T3 : new()
            where T4 : new()
        {
            // Same pattern with four type arguments. Their order in this call must match the
            // declaration, or the results come back under the wrong types.
            return QueryPagedList<T1, T2, T3, T4>(DatabaseEnum.Erp, commandText, page, pageSize, parameters, logger, commandTimeout);
        }

        /// <summary>
        /// Runs a paged-list procedure on the Erp database: its first result set is the page, and
        /// the TotalRows column of its first row is the total count of rows (0 when the set is
        /// empty).
        /// </summary>
        public static PagedList<T> ExecutePagedList<T>(string commandText, int page, int pageSize, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            // Started before the connection string is fetched and the connection is opened, so the
            // time logged on failure includes connecting as well as running the command.
            Stopwatch sw = Stopwatch.StartNew();

            // The try covers the connection string lookup, opening, running and reading. A failure
            // in any of them goes through the same logging path.
            try
            {
                // The usings are nested, so the grid is disposed first and then the connection.
                // The connection has to stay open while the grid is read.
                using (var connection = new SqlConnection(GetConnectionString(DatabaseEnum.Erp, logger, true)))
                using (var result = QueryGridAndKeepConnectionOpen(connection, commandText, parameters, logger, commandTimeout))
                {
                    // Both usings dispose as soon as this return runs, so PagedListFromReader must
                    // read everything it needs from the grid before it returns. The page and
                    // pageSize passed here are the caller's values.
                    return PagedListFromReader<T>(result, page, pageSize);
                }
            }
            catch (Exception ex)
            {
                // Stopped only on this path. A successful call never reads sw, so a change that
                // logs timing for successes would need to stop it there too.
                sw.Stop();

                // The logger gets the database, command text, parameters, elapsed milliseconds and
                // the original exception. The exception thrown is the one the helper returns, not
                // ex itself.
                throw LogErrorAndGetNewException(logger, DatabaseEnum.Erp, commandText, parameters, sw.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Each QueryMultiple form below passes its type arguments to the Erp overload in the same
        /// order. Because of that, the type at each position describes the same result set in both
        /// calls.
        /// </summary>
        public static ResultMultiple<T1, T2> QueryMultiple<T1, T2>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3> QueryMultiple<T1, T2, T3>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4> QueryMultiple<T1, T2, T3, T4>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5> QueryMultiple<T1, T2, T3, T4, T5>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        /// <summary>
        /// Same forwarding with six type arguments. No new() constraint is required on these,
        /// unlike the paged forms.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6> QueryMultiple<T1, T2, T3, T4, T5, T6>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7> QueryMultiple<T1, T2, T3, T4, T5, T6, T7>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            // Ten type arguments, forwarded in order.
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        /// <summary>
        /// Thirteen type arguments. A caller needing an arity not declared here has to call the
        /// DatabaseEnum overload directly, if one exists for it.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            // Nineteen type arguments, forwarded in order like the rest.
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }

        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28>(string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeout = 180)
        {
            // The widest form, with twenty-eight type arguments. A new arity is added by copying
            // one of these methods and extending both type lists the same way.
            return QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28>(DatabaseEnum.Erp, commandText, parameters, logger, commandTimeout);
        }
    }
}
