/*
 * Runs a stored procedure that returns many result sets and maps each set, in order, into a typed
 * list inside one ResultMultiple object, with one overload for each count from twenty-one to
 * twenty-six. Every overload follows the same path: fetch a connection string for the chosen
 * database, open a SqlConnection, execute through Dapper's QueryMultiple, log the elapsed time,
 * then read the grids one by one and pass the lists to the matching ResultMultiple constructor.
 * Any exception along that path lands in one catch, which stops the timer and throws whatever
 * LogErrorAndGetNewException returns. The overloads share no state, since each call creates and
 * owns its own connection and stopwatch.
 */
namespace RalsaZo.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using Dapper;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Common;

    public static partial class Database
    {
        #region QueryMultiple

        /// <summary>
        /// Fetches exactly twenty-one result sets from the procedure named by commandText. T1
        /// receives the first set the procedure emits and T21 the last, so the order of type
        /// arguments must match the order in which the procedure produces its SELECT results. The
        /// timeout defaults to 180 seconds; passing null leaves the timeout to Dapper and the
        /// provider default.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21>
        QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21>
        (DatabaseEnum database,
            string commandText,
            DynamicParameters parameters,
            ILogger logger,
            int? commandTimeoutSeconds = 180)
        {
            // Timing starts before the connection string is fetched and the connection opened, so
            // the logged figure includes setup. For example, 40 ms to open plus 900 ms to execute
            // is logged as roughly 940 ms.
            var _stopwatch = Stopwatch.StartNew();
            // One try covers connection, execution, logging and reading alike, so a failure at any
            // of those steps reaches the single catch below.
            try
            {
                // The using block disposes the connection on the normal return and also while an
                // exception unwinds, and that disposal runs before the outer catch body, so errors
                // are logged after the connection is already closed.
                using (var _conn = new System.Data.SqlClient.SqlConnection(Database.GetConnectionString(database, logger, true)))
                {
                    // The connection is opened explicitly and used only by this call, never shared
                    // with another caller.
                    _conn.Open();

                    // CommandType.StoredProcedure makes commandText a procedure name rather than
                    // SQL text, so raw SQL passed here would be sent as a procedure name. The null
                    // argument runs the command outside any transaction.
                    var _commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure);

                    // Executes the procedure and returns a forward-only reader over its result
                    // sets; no rows have been mapped into objects yet.
                    SqlMapper.GridReader _result = SqlMapper.QueryMultiple(_conn, _commandDefinition);

                    // The timer is stopped before any grid is read, so the logged duration covers
                    // connection and execution but not the mapping of rows.
                    _stopwatch.Stop();
                    // Written only once execution succeeds. If a later Read fails, this entry
                    // already exists and the catch adds an error entry for the same call.
                    LogExecution(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds);

                    // Grids must be read strictly in order, one Read per set, because the reader
                    // cannot move back. Each ToList copies the rows into memory while the
                    // connection is still open, which is required because the connection is
                    // disposed the moment the method returns. An empty set gives an empty list. If
                    // the procedure emits fewer than twenty-one sets, a Read past the last one
                    // throws and ends in the catch; sets after the twenty-first are never read.
                    List<T1> _resultSet1 = _result.Read<T1>().ToList();
                    List<T2> _resultSet2 = _result.Read<T2>().ToList();
                    List<T3> _resultSet3 = _result.Read<T3>().ToList();
                    List<T4> _resultSet4 = _result.Read<T4>().ToList();
                    List<T5> _resultSet5 = _result.Read<T5>().ToList();
                    List<T6> _resultSet6 = _result.Read<T6>().ToList();
                    List<T7> _resultSet7 = _result.Read<T7>().ToList();
                    List<T8> _resultSet8 = _result.Read<T8>().ToList();
                    List<T9> _resultSet9 = _result.Read<T9>().ToList();
                    List<T10> _resultSet10 = _result.Read<T10>().ToList();
                    List<T11> _resultSet11 = _result.Read<T11>().ToList();
                    List<T12> _resultSet12 = _result.Read<T12>().ToList();
                    List<T13> _resultSet13 = _result.Read<T13>().ToList();
                    List<T14> _resultSet14 = _result.Read<T14>().ToList();
                    List<T15> _resultSet15 = _result.Read<T15>().ToList();
                    List<T16> _resultSet16 = _result.Read<T16>().ToList();
                    List<T17> _resultSet17 = _result.Read<T17>().ToList();
                    List<T18> _resultSet18 = _result.Read<T18>().ToList();
                    List<T19> _resultSet19 = _result.Read<T19>().ToList();
                    List<T20> _resultSet20 = _result.Read<T20>().ToList();
                    List<T21> _resultSet21 = _result.Read<T21>().ToList();

                    // Lists are passed in the positions they were read, so position n in the
                    // result holds the n-th set from the procedure.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21>(
                        _resultSet1,
                        _resultSet2,
                        _resultSet3,
                        _resultSet4,
                        _resultSet5,
                        _resultSet6,
                        _resultSet7,
                        _resultSet8,
                        _resultSet9,
                        _resultSet10,
                        _resultSet11,
                        _resultSet12,
                        _resultSet13,
                        _resultSet14,
                        _resultSet15,
                        _resultSet16,
                        _resultSet17,
                        _resultSet18,
                        _resultSet19,
                        _resultSet20,
                        _resultSet21);
                }
            }
            catch (Exception _ex)
            {
                // Calling Stop on a stopwatch that is already stopped has no effect. After a
                // failure while reading grids, the elapsed time therefore stays at the value
                // already logged. After a failure during open or execution, it reports the time up
                // to that failure.
                _stopwatch.Stop();
                // The exception returned by LogErrorAndGetNewException is thrown instead of
                // rethrowing _ex, so the caller sees that returned exception's type and stack. _ex
                // is handed over together with the database, command, parameters and timing.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds, _ex);
            }
        }

        /// <summary>
        /// Same flow as the twenty-one-set overload, with a twenty-second type argument for the set
        /// that follows T21. The count is fixed: the procedure must emit at least twenty-two sets,
        /// in the order T1 to T22.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>
        QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>
        (DatabaseEnum database,
            string commandText,
            DynamicParameters parameters,
            ILogger logger,
            int? commandTimeoutSeconds = 180)
        {
            // The timer runs from here until after execution, so a slow connection open is counted
            // in the logged time.
            var _stopwatch = Stopwatch.StartNew();
            try
            {
                // GetConnectionString is called inside the try, so a failure to resolve the
                // database's connection string is logged and thrown through the same catch as a
                // query failure.
                using (var _conn = new System.Data.SqlClient.SqlConnection(Database.GetConnectionString(database, logger, true)))
                {
                    _conn.Open();

                    // The timeout is given in seconds. With the default of 180, a procedure still
                    // running after three minutes fails, and that failure surfaces from the
                    // QueryMultiple call below.
                    var _commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure);

                    // Execution errors raised by the procedure's first statements surface here,
                    // before the log call, so no success entry is written for them.
                    SqlMapper.GridReader _result = SqlMapper.QueryMultiple(_conn, _commandDefinition);

                    _stopwatch.Stop();
                    // Logging happens before reading, so a success entry can exist for a call that
                    // still fails while mapping rows.
                    LogExecution(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds);

                    // Reading the sets into lists inside the using block is what keeps the data
                    // usable after the connection closes. A column-to-property mismatch in any T
                    // makes that Read throw, and the lists already built are discarded.
                    List<T1> _resultSet1 = _result.Read<T1>().ToList();
                    List<T2> _resultSet2 = _result.Read<T2>().ToList();
                    List<T3> _resultSet3 = _result.Read<T3>().ToList();
                    List<T4> _resultSet4 = _result.Read<T4>().ToList();
                    List<T5> _resultSet5 = _result.Read<T5>().ToList();
                    List<T6> _resultSet6 = _result.Read<T6>().ToList();
                    List<T7> _resultSet7 = _result.Read<T7>().ToList();
                    List<T8> _resultSet8 = _result.Read<T8>().ToList();
                    List<T9> _resultSet9 = _result.Read<T9>().ToList();
                    List<T10> _resultSet10 = _result.Read<T10>().ToList();
                    List<T11> _resultSet11 = _result.Read<T11>().ToList();
                    List<T12> _resultSet12 = _result.Read<T12>().ToList();
                    List<T13> _resultSet13 = _result.Read<T13>().ToList();
                    List<T14> _resultSet14 = _result.Read<T14>().ToList();
                    List<T15> _resultSet15 = _result.Read<T15>().ToList();
                    List<T16> _resultSet16 = _result.Read<T16>().ToList();
                    List<T17> _resultSet17 = _result.Read<T17>().ToList();
                    List<T18> _resultSet18 = _result.Read<T18>().ToList();
                    List<T19> _resultSet19 = _result.Read<T19>().ToList();
                    List<T20> _resultSet20 = _result.Read<T20>().ToList();
                    List<T21> _resultSet21 = _result.Read<T21>().ToList();
                    // The twenty-second Read is the last. Anything the procedure returns beyond it
                    // stays unread.
                    List<T22> _resultSet22 = _result.Read<T22>().ToList();

                    // Constructor arguments follow read order, so T22's list lands in the last
                    // slot.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>(
                        _resultSet1,
                        _resultSet2,
                        _resultSet3,
                        _resultSet4,
                        _resultSet5,
                        _resultSet6,
                        _resultSet7,
                        _resultSet8,
                        _resultSet9,
                        _resultSet10,
                        _resultSet11,
                        _resultSet12,
                        _resultSet13,
                        _resultSet14,
                        _resultSet15,
                        _resultSet16,
                        _resultSet17,
                        _resultSet18,
                        _resultSet19,
                        _resultSet20,
                        _resultSet21,
                        _resultSet22);
                }
            }
            catch (Exception _ex)
            {
                // The timer may already be stopped at this point; stopping it again leaves the
                // elapsed value unchanged.
                _stopwatch.Stop();
                // The caller receives the exception returned here, thrown in place of a rethrow of
                // _ex.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds, _ex);
            }
        }

        /// <summary>
        /// Reads exactly twenty-three result sets. The type order must match the procedure's output
        /// order, because each Read simply takes the next set whatever its columns are.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23>
        QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23>
        (DatabaseEnum database,
            string commandText,
            DynamicParameters parameters,
            ILogger logger,
            int? commandTimeoutSeconds = 180)
        {
            // Measured from before the connection is created, so the figure passed to both log
            // calls includes connection setup.
            var _stopwatch = Stopwatch.StartNew();
            try
            {
                // The connection lives only for this call. Disposal at the end of the using closes
                // it even when a Read throws partway through.
                using (var _conn = new System.Data.SqlClient.SqlConnection(Database.GetConnectionString(database, logger, true)))
                {
                    _conn.Open();

                    // The parameters object goes to Dapper as passed, together with the procedure
                    // name, a null transaction and the timeout.
                    var _commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure);

                    // Dapper runs the command here. The reader it returns yields one grid per
                    // Read, in sequence.
                    SqlMapper.GridReader _result = SqlMapper.QueryMultiple(_conn, _commandDefinition);

                    _stopwatch.Stop();
                    // The success entry records the time up to execution, before any of the
                    // twenty-three sets are mapped.
                    LogExecution(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds);

                    // Each set becomes a List before the next Read, since the reader cannot go
                    // back to a grid it has passed. A procedure that emits only twenty sets fails
                    // at the Read for T21.
                    List<T1> _resultSet1 = _result.Read<T1>().ToList();
                    List<T2> _resultSet2 = _result.Read<T2>().ToList();
                    List<T3> _resultSet3 = _result.Read<T3>().ToList();
                    List<T4> _resultSet4 = _result.Read<T4>().ToList();
                    List<T5> _resultSet5 = _result.Read<T5>().ToList();
                    List<T6> _resultSet6 = _result.Read<T6>().ToList();
                    List<T7> _resultSet7 = _result.Read<T7>().ToList();
                    List<T8> _resultSet8 = _result.Read<T8>().ToList();
                    List<T9> _resultSet9 = _result.Read<T9>().ToList();
                    List<T10> _resultSet10 = _result.Read<T10>().ToList();
                    List<T11> _resultSet11 = _result.Read<T11>().ToList();
                    List<T12> _resultSet12 = _result.Read<T12>().ToList();
                    List<T13> _resultSet13 = _result.Read<T13>().ToList();
                    List<T14> _resultSet14 = _result.Read<T14>().ToList();
                    List<T15> _resultSet15 = _result.Read<T15>().ToList();
                    List<T16> _resultSet16 = _result.Read<T16>().ToList();
                    List<T17> _resultSet17 = _result.Read<T17>().ToList();
                    List<T18> _resultSet18 = _result.Read<T18>().ToList();
                    List<T19> _resultSet19 = _result.Read<T19>().ToList();
                    List<T20> _resultSet20 = _result.Read<T20>().ToList();
                    List<T21> _resultSet21 = _result.Read<T21>().ToList();
                    List<T22> _resultSet22 = _result.Read<T22>().ToList();
                    List<T23> _resultSet23 = _result.Read<T23>().ToList();

                    // Twenty-three lists, passed in read order.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23>(
                        _resultSet1,
                        _resultSet2,
                        _resultSet3,
                        _resultSet4,
                        _resultSet5,
                        _resultSet6,
                        _resultSet7,
                        _resultSet8,
                        _resultSet9,
                        _resultSet10,
                        _resultSet11,
                        _resultSet12,
                        _resultSet13,
                        _resultSet14,
                        _resultSet15,
                        _resultSet16,
                        _resultSet17,
                        _resultSet18,
                        _resultSet19,
                        _resultSet20,
                        _resultSet21,
                        _resultSet22,
                        _resultSet23);
                }
            }
            catch (Exception _ex)
            {
                // Stops the timer if execution did not get far enough to stop it, so the error
                // entry reports time up to the failure.
                _stopwatch.Stop();
                // Hands the exception, the database, the procedure name, the parameters and the
                // elapsed milliseconds to LogErrorAndGetNewException, then throws its result.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds, _ex);
            }
        }

        /// <summary>
        /// Twenty-four-set version of the same call. It differs only in the number of Read steps
        /// and the arity of the returned ResultMultiple.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24>
        QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24>
        (DatabaseEnum database,
            string commandText,
            DynamicParameters parameters,
            ILogger logger,
            int? commandTimeoutSeconds = 180)
        {
            // The stopwatch is local to this call, so concurrent calls keep separate timings.
            var _stopwatch = Stopwatch.StartNew();
            try
            {
                // A new SqlConnection is created per call from the resolved connection string;
                // nothing is cached on the class.
                using (var _conn = new System.Data.SqlClient.SqlConnection(Database.GetConnectionString(database, logger, true)))
                {
                    _conn.Open();

                    // Because the command type is StoredProcedure, parameter names in the
                    // parameters object must match the procedure's parameter names.
                    var _commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure);

                    // Returns once the procedure has started producing results. Grids are consumed
                    // later, one at a time.
                    SqlMapper.GridReader _result = SqlMapper.QueryMultiple(_conn, _commandDefinition);

                    _stopwatch.Stop();
                    // Logged before reading, so the duration excludes the time spent materialising
                    // twenty-four lists.
                    LogExecution(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds);

                    // Sets are consumed from first to last. Reading them into lists here, while
                    // the connection is open, is required because the data cannot be read after
                    // disposal.
                    List<T1> _resultSet1 = _result.Read<T1>().ToList();
                    List<T2> _resultSet2 = _result.Read<T2>().ToList();
                    List<T3> _resultSet3 = _result.Read<T3>().ToList();
                    List<T4> _resultSet4 = _result.Read<T4>().ToList();
                    List<T5> _resultSet5 = _result.Read<T5>().ToList();
                    List<T6> _resultSet6 = _result.Read<T6>().ToList();
                    List<T7> _resultSet7 = _result.Read<T7>().ToList();
                    List<T8> _resultSet8 = _result.Read<T8>().ToList();
                    List<T9> _resultSet9 = _result.Read<T9>().ToList();
                    List<T10> _resultSet10 = _result.Read<T10>().ToList();
                    List<T11> _resultSet11 = _result.Read<T11>().ToList();
                    List<T12> _resultSet12 = _result.Read<T12>().ToList();
                    List<T13> _resultSet13 = _result.Read<T13>().ToList();
                    List<T14> _resultSet14 = _result.Read<T14>().ToList();
                    List<T15> _resultSet15 = _result.Read<T15>().ToList();
                    List<T16> _resultSet16 = _result.Read<T16>().ToList();
                    List<T17> _resultSet17 = _result.Read<T17>().ToList();
                    List<T18> _resultSet18 = _result.Read<T18>().ToList();
                    List<T19> _resultSet19 = _result.Read<T19>().ToList();
                    List<T20> _resultSet20 = _result.Read<T20>().ToList();
                    List<T21> _resultSet21 = _result.Read<T21>().ToList();
                    List<T22> _resultSet22 = _result.Read<T22>().ToList();
                    List<T23> _resultSet23 = _result.Read<T23>().ToList();
                    // Last expected set. With more than twenty-four sets from the procedure, the
                    // extras are ignored.
                    List<T24> _resultSet24 = _result.Read<T24>().ToList();

                    // The result keeps the read order: the n-th list is the n-th set.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24>(
                        _resultSet1,
                        _resultSet2,
                        _resultSet3,
                        _resultSet4,
                        _resultSet5,
                        _resultSet6,
                        _resultSet7,
                        _resultSet8,
                        _resultSet9,
                        _resultSet10,
                        _resultSet11,
                        _resultSet12,
                        _resultSet13,
                        _resultSet14,
                        _resultSet15,
                        _resultSet16,
                        _resultSet17,
                        _resultSet18,
                        _resultSet19,
                        _resultSet20,
                        _resultSet21,
                        _resultSet22,
                        _resultSet23,
                        _resultSet24);
                }
            }
            catch (Exception _ex)
            {
                // Repeats Stop for failures raised before the success-path Stop was reached.
                _stopwatch.Stop();
                // The caller gets the exception produced by LogErrorAndGetNewException rather than
                // _ex rethrown.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds, _ex);
            }
        }

        /// <summary>
        /// Reads twenty-five result sets into typed lists. A missing set anywhere in the sequence
        /// shifts every later one, so a procedure change must keep the type order in step.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25>
        QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25>
        (DatabaseEnum database,
            string commandText,
            DynamicParameters parameters,
            ILogger logger,
            int? commandTimeoutSeconds = 180)
        {
            // The elapsed time covers connection string lookup, opening and execution.
            var _stopwatch = Stopwatch.StartNew();
            try
            {
                // Closed by the using on both the success and failure paths, before the catch body
                // runs.
                using (var _conn = new System.Data.SqlClient.SqlConnection(Database.GetConnectionString(database, logger, true)))
                {
                    _conn.Open();

                    // Built with no transaction and the given timeout; null disables the
                    // 180-second default in favour of the library default.
                    var _commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure);

                    // Errors from the procedure's early statements surface at this call.
                    SqlMapper.GridReader _result = SqlMapper.QueryMultiple(_conn, _commandDefinition);

                    _stopwatch.Stop();
                    // The success entry is written once the procedure has returned its first
                    // results, ahead of all twenty-five Reads.
                    LogExecution(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds);

                    // Each Read advances to the next set and each ToList buffers it. The order is
                    // required, and any failure here, such as too few sets, goes to the catch with
                    // the connection then disposed.
                    List<T1> _resultSet1 = _result.Read<T1>().ToList();
                    List<T2> _resultSet2 = _result.Read<T2>().ToList();
                    List<T3> _resultSet3 = _result.Read<T3>().ToList();
                    List<T4> _resultSet4 = _result.Read<T4>().ToList();
                    List<T5> _resultSet5 = _result.Read<T5>().ToList();
                    List<T6> _resultSet6 = _result.Read<T6>().ToList();
                    List<T7> _resultSet7 = _result.Read<T7>().ToList();
                    List<T8> _resultSet8 = _result.Read<T8>().ToList();
                    List<T9> _resultSet9 = _result.Read<T9>().ToList();
                    List<T10> _resultSet10 = _result.Read<T10>().ToList();
                    List<T11> _resultSet11 = _result.Read<T11>().ToList();
                    List<T12> _resultSet12 = _result.Read<T12>().ToList();
                    List<T13> _resultSet13 = _result.Read<T13>().ToList();
                    List<T14> _resultSet14 = _result.Read<T14>().ToList();
                    List<T15> _resultSet15 = _result.Read<T15>().ToList();
                    List<T16> _resultSet16 = _result.Read<T16>().ToList();
                    List<T17> _resultSet17 = _result.Read<T17>().ToList();
                    List<T18> _resultSet18 = _result.Read<T18>().ToList();
                    List<T19> _resultSet19 = _result.Read<T19>().ToList();
                    List<T20> _resultSet20 = _result.Read<T20>().ToList();
                    List<T21> _resultSet21 = _result.Read<T21>().ToList();
                    List<T22> _resultSet22 = _result.Read<T22>().ToList();
                    List<T23> _resultSet23 = _result.Read<T23>().ToList();
                    List<T24> _resultSet24 = _result.Read<T24>().ToList();
                    List<T25> _resultSet25 = _result.Read<T25>().ToList();
                    
                    // Twenty-five lists, handed over in read order.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25>(
                        _resultSet1,
                        _resultSet2,
                        _resultSet3,
                        _resultSet4,
                        _resultSet5,
                        _resultSet6,
                        _resultSet7,
                        _resultSet8,
                        _resultSet9,
                        _resultSet10,
                        _resultSet11,
                        _resultSet12,
                        _resultSet13,
                        _resultSet14,
                        _resultSet15,
                        _resultSet16,
                        _resultSet17,
                        _resultSet18,
                        _resultSet19,
                        _resultSet20,
                        _resultSet21,
                        _resultSet22,
                        _resultSet23,
                        _resultSet24,
                        _resultSet25);
                }
            }
            catch (Exception _ex)
            {
                // Keeps the timing correct for failures that occurred before the first Stop.
                _stopwatch.Stop();
                // Throws the exception returned by LogErrorAndGetNewException, so the caller never
                // sees _ex rethrown directly from here.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds, _ex);
            }
        }

        /// <summary>
        /// Largest overload here, reading twenty-six result sets. The procedure must emit at least
        /// twenty-six, in the order T1 to T26.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26>
        QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26>
        (DatabaseEnum database,
            string commandText,
            DynamicParameters parameters,
            ILogger logger,
            int? commandTimeoutSeconds = 180)
        {
            // Started before the connection is built, so connection cost is part of every logged
            // duration.
            var _stopwatch = Stopwatch.StartNew();
            try
            {
                // The database argument selects which connection string is used. Resolving it
                // inside the try routes its failures through the catch.
                using (var _conn = new System.Data.SqlClient.SqlConnection(Database.GetConnectionString(database, logger, true)))
                {
                    _conn.Open();

                    // The procedure name, the parameters, no transaction, the timeout in seconds
                    // and the StoredProcedure type form the whole command.
                    var _commandDefinition = new CommandDefinition(commandText, parameters, null, commandTimeoutSeconds, CommandType.StoredProcedure);

                    // After this call the reader is positioned before the first grid. No rows are
                    // mapped until the first Read.
                    SqlMapper.GridReader _result = SqlMapper.QueryMultiple(_conn, _commandDefinition);

                    _stopwatch.Stop();
                    // Success is logged at this point, so a failure in any of the twenty-six Reads
                    // leaves both a success entry and an error entry.
                    LogExecution(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds);

                    // The grids are read forward, one per type argument. Buffering every set into
                    // a list here keeps the results usable once the using block closes the
                    // connection. An empty set gives an empty list.
                    List<T1> _resultSet1 = _result.Read<T1>().ToList();
                    List<T2> _resultSet2 = _result.Read<T2>().ToList();
                    List<T3> _resultSet3 = _result.Read<T3>().ToList();
                    List<T4> _resultSet4 = _result.Read<T4>().ToList();
                    List<T5> _resultSet5 = _result.Read<T5>().ToList();
                    List<T6> _resultSet6 = _result.Read<T6>().ToList();
                    List<T7> _resultSet7 = _result.Read<T7>().ToList();
                    List<T8> _resultSet8 = _result.Read<T8>().ToList();
                    List<T9> _resultSet9 = _result.Read<T9>().ToList();
                    List<T10> _resultSet10 = _result.Read<T10>().ToList();
                    List<T11> _resultSet11 = _result.Read<T11>().ToList();
                    List<T12> _resultSet12 = _result.Read<T12>().ToList();
                    List<T13> _resultSet13 = _result.Read<T13>().ToList();
                    List<T14> _resultSet14 = _result.Read<T14>().ToList();
                    List<T15> _resultSet15 = _result.Read<T15>().ToList();
                    List<T16> _resultSet16 = _result.Read<T16>().ToList();
                    List<T17> _resultSet17 = _result.Read<T17>().ToList();
                    List<T18> _resultSet18 = _result.Read<T18>().ToList();
                    List<T19> _resultSet19 = _result.Read<T19>().ToList();
                    List<T20> _resultSet20 = _result.Read<T20>().ToList();
                    List<T21> _resultSet21 = _result.Read<T21>().ToList();
                    List<T22> _resultSet22 = _result.Read<T22>().ToList();
                    List<T23> _resultSet23 = _result.Read<T23>().ToList();
                    List<T24> _resultSet24 = _result.Read<T24>().ToList();
                    List<T25> _resultSet25 = _result.Read<T25>().ToList();
                    // The twenty-sixth and last Read. A twenty-fifth set that ends the stream
                    // makes this call throw.
                    List<T26> _resultSet26 = _result.Read<T26>().ToList();

                    // The lists are placed in the order they were read, so T26's list is last.
                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26>(
                        _resultSet1,
                        _resultSet2,
                        _resultSet3,
                        _resultSet4,
                        _resultSet5,
                        _resultSet6,
                        _resultSet7,
                        _resultSet8,
                        _resultSet9,
                        _resultSet10,
                        _resultSet11,
                        _resultSet12,
                        _resultSet13,
                        _resultSet14,
                        _resultSet15,
                        _resultSet16,
                        _resultSet17,
                        _resultSet18,
                        _resultSet19,
                        _resultSet20,
                        _resultSet21,
                        _resultSet22,
                        _resultSet23,
                        _resultSet24,
                        _resultSet25,
                        _resultSet26);
                }
            }
            catch (Exception _ex)
            {
                // Has no effect if the timer was already stopped after execution; otherwise it
                // fixes the time to the point of failure.
                _stopwatch.Stop();
                // The exception built from this context is what propagates to the caller, in place
                // of _ex.
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, _stopwatch.ElapsedMilliseconds, _ex);
            }
        }
        #endregion
    }
}
