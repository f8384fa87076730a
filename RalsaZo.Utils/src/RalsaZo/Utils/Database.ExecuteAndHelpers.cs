/*
 * Runs stored procedures on SQL Server through Dapper, times each call, and logs the duration and
 * parameters when it succeeds. On failure it logs the error and throws an
 * InvalidOperationException whose message depends on the error text and the environment. Each
 * public entry point builds a buffered StoredProcedure CommandDefinition with a default 180-second
 * timeout and gets its connection string from GetConnectionString. The elapsed time then goes to
 * LogExecution or to LogErrorAndGetNewException. Private helpers turn Dapper grids, data readers,
 * data tables and dynamic rows into PagedList instances, and render parameters as log text.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RalsaZo.Utils
{
    public static partial class Database
    {
        /// <summary>
        /// Reads exactly 45 result sets from one procedure call, in order, one per type argument,
        /// and returns them as lists. The procedure must emit at least 45 result sets, because
        /// reading past the last grid raises an exception, which the catch below logs and wraps.
        /// Extra result sets beyond the 45th are never read.
        /// </summary>
        public static ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45> QueryMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // The using disposes the connection only after every grid has been copied into a
                // list by ToList, so nothing reads from the grid reader once the connection is
                // gone.
                using (var connection = new SqlConnection(GetConnectionString(database, logger, true)))
                {
                    connection.Open();
                    var command = new CommandDefinition(commandText, parameters, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds, flags: CommandFlags.Buffered);
                    var result = connection.QueryMultiple(command);

                    // The stopwatch stops before the grids are read, so the logged time covers the
                    // execution only, not the mapping of rows into lists.
                    stopwatch.Stop();
                    LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                    // Each Read consumes the next grid, so the type arguments must follow the
                    // order in which the procedure returns its result sets; swapping two of them
                    // maps rows onto the wrong type.
                    var list1 = result.Read<T1>().ToList();
                    var list2 = result.Read<T2>().ToList();
                    var list3 = result.Read<T3>().ToList();
                    var list4 = result.Read<T4>().ToList();
                    var list5 = result.Read<T5>().ToList();
                    var list6 = result.Read<T6>().ToList();
                    var list7 = result.Read<T7>().ToList();
                    var list8 = result.Read<T8>().ToList();
                    var list9 = result.Read<T9>().ToList();
                    var list10 = result.Read<T10>().ToList();
                    var list11 = result.Read<T11>().ToList();
                    var list12 = result.Read<T12>().ToList();
                    var list13 = result.Read<T13>().ToList();
                    var list14 = result.Read<T14>().ToList();
                    var list15 = result.Read<T15>().ToList();
                    var list16 = result.Read<T16>().ToList();
                    var list17 = result.Read<T17>().ToList();
                    var list18 = result.Read<T18>().ToList();
                    var list19 = result.Read<T19>().ToList();
                    var list20 = result.Read<T20>().ToList();
                    var list21 = result.Read<T21>().ToList();
                    var list22 = result.Read<T22>().ToList();
                    var list23 = result.Read<T23>().ToList();
                    var list24 = result.Read<T24>().ToList();
                    var list25 = result.Read<T25>().ToList();
                    var list26 = result.Read<T26>().ToList();
                    var list27 = result.Read<T27>().ToList();
                    var list28 = result.Read<T28>().ToList();
                    var list29 = result.Read<T29>().ToList();
                    var list30 = result.Read<T30>().ToList();
                    var list31 = result.Read<T31>().ToList();
                    var list32 = result.Read<T32>().ToList();
                    var list33 = result.Read<T33>().ToList();
                    var list34 = result.Read<T34>().ToList();
                    var list35 = result.Read<T35>().ToList();
                    var list36 = result.Read<T36>().ToList();
                    var list37 = result.Read<T37>().ToList();
                    var list38 = result.Read<T38>().ToList();
                    var list39 = result.Read<T39>().ToList();
                    var list40 = result.Read<T40>().ToList();
                    var list41 = result.Read<T41>().ToList();
                    var list42 = result.Read<T42>().ToList();
                    var list43 = result.Read<T43>().ToList();
                    var list44 = result.Read<T44>().ToList();
                    var list45 = result.Read<T45>().ToList();

                    return new ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45>(
                        list1, list2, list3, list4, list5, list6, list7, list8, list9, list10,
                        list11, list12, list13, list14, list15, list16, list17, list18, list19, list20,
                        list21, list22, list23, list24, list25, list26, list27, list28, list29, list30,
                        list31, list32, list33, list34, list35, list36, list37, list38, list39, list40,
                        list41, list42, list43, list44, list45);
                }
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Returns the first column of the first row as an int. Dapper yields null for no rows or a
        /// DBNull value, and GetValueOrDefault turns that into 0. The cast is an unboxing, so a
        /// column of another type such as bigint or decimal fails here and goes to the catch.
        /// </summary>
        public static int ExecuteScalar(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var command = new CommandDefinition(commandText, parameters, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds, flags: CommandFlags.Buffered);
                // The connection is not opened explicitly; Dapper opens a closed connection for
                // the command and closes it afterwards.
                var result = (int?)new SqlConnection(GetConnectionString(database, logger, true)).ExecuteScalar(command);

                stopwatch.Stop();
                LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                return result.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Same flow as the int overload, but Dapper converts the scalar to T, giving default(T)
        /// when there is no row or the value is DBNull.
        /// </summary>
        public static T ExecuteScalar<T>(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var command = new CommandDefinition(commandText, parameters, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds, flags: CommandFlags.Buffered);
                var result = new SqlConnection(GetConnectionString(database, logger, true)).ExecuteScalar<T>(command);

                stopwatch.Stop();
                LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                return result;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Runs the procedure for its side effects only; Dapper's affected-row count is discarded.
        /// </summary>
        public static void Execute(DatabaseEnum database, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var command = new CommandDefinition(commandText, parameters, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds, flags: CommandFlags.Buffered);
                new SqlConnection(GetConnectionString(database, logger, true)).Execute(command);

                stopwatch.Stop();
                LogExecution(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Builds a T through its parameterless constructor and copies each dictionary entry whose
        /// key matches a public property name exactly (case-sensitive). Keys with no matching
        /// property are skipped. A value whose type the property cannot take makes SetValue throw.
        /// </summary>
        private static T GetObject<T>(IDictionary<string, object> dict)
        {
            Type type = typeof(T);
            var obj = Activator.CreateInstance(type);

            foreach (var kv in dict)
            {
                if (type.GetProperty(kv.Key) != null)
                {
                    type.GetProperty(kv.Key).SetValue(obj, kv.Value);
                }
            }
            return (T)obj;
        }

        private static string GetParametersText(DynamicParameters parameters)
        {
            if (parameters == null) { return null; }

            var text = new StringBuilder();
            foreach (var name in parameters.ParameterNames)
            {
                if (text.Length > 0)
                {
                    text.Append(", ");
                }
                try
                {
                    var value = parameters.Get<object>(name);
                    text.Append("@" + name + "=" + JsonHelper.Serialize(value, false, false, false));
                }
                catch (Exception)
                {
                    text.Append(name + "=?");
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Opens the connection only when it is Closed; a connection in any other state is used as
        /// it is. The returned grid reader still reads from that connection, so the caller must
        /// keep the connection open until all grids are consumed, and then dispose both. Logging
        /// uses the connection's own Database name rather than a DatabaseEnum value.
        /// </summary>
        private static SqlMapper.GridReader QueryGridAndKeepConnectionOpen(SqlConnection connection, string commandText, DynamicParameters parameters, ILogger logger, int? commandTimeoutSeconds = 180)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                var command = new CommandDefinition(commandText, parameters, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: commandTimeoutSeconds, flags: CommandFlags.Buffered);
                var result = connection.QueryMultiple(command);

                stopwatch.Stop();
                LogExecution(logger, connection.Database, commandText, parameters, stopwatch.ElapsedMilliseconds);

                return result;
            }
            catch (Exception ex)
            {
                stopwatch.Stop();
                throw LogErrorAndGetNewException(logger, connection.Database, commandText, parameters, stopwatch.ElapsedMilliseconds, ex);
            }
        }

        /// <summary>
        /// Copies every row of the reader into a DataTable first, then maps the table's rows to T
        /// with Dapper's Parse. The total row count is passed as 0.
        /// </summary>
        private static PagedList<T> PagedListFromReader<T>(IDataReader dt, int page, int pageSize)
        {
            var dataTable = new DataTable();
            dataTable.Load(dt);
            var totalRow = 0;
            // page and pageSize pass straight through; no rows are skipped or limited here.
            return new PagedList<T>(page, pageSize, totalRow, dataTable.CreateDataReader().Parse<T>().ToList());
        }

        private static PagedList<T> PagedListFromDataTable<T>(DataTable tb, int page, int pageSize)
        {
            var totalRow = 0;
            return new PagedList<T>(page, pageSize, totalRow, tb.CreateDataReader().Parse<T>().ToList());
        }

        /// <summary>
        /// Reads the next grid as dynamic rows, takes the total from the TotalRows column of the
        /// first row (0 when the grid is empty or the value is null), and maps every row to T with
        /// GetObject. For example, 3 rows each carrying TotalRows=120 give a total of 120 and a
        /// list of 3. TotalRows lands on T only if T has a property with that name.
        /// </summary>
        private static PagedList<T> PagedListFromReader<T>(SqlMapper.GridReader result, int page, int pageSize)
        {
            var dynamicResult = result.Read();
            int totalRow = Convert.ToInt32(dynamicResult.ToList().FirstOrDefault()?.TotalRows ?? 0);
            var list = new List<T>();
            foreach (var row in dynamicResult)
            {
                list.Add(GetObject<T>((IDictionary<string, object>)row));
            }
            return new PagedList<T>(page, pageSize, totalRow, list);
        }

        /// <summary>
        /// Turns dynamic rows into a DataTable and maps it to T through PagedListFromDataTable, so
        /// the result also carries a total of 0. An empty input returns an empty page at once.
        /// </summary>
        private static PagedList<T> PagedListFromDynamicList<T>(IEnumerable<dynamic> listDynamic, int page, int pageSize)
        {
            DataTable table = null;
            if (listDynamic.Count() == 0) { return new PagedList<T>(page, pageSize, 0, new List<T>()); }

            var dicTypes = new Dictionary<string, Type>();
            // Maps each property name of T to its type, unwrapping Nullable<T> to its underlying
            // type, because DataColumn does not accept Nullable types.
            var properties = TypeDescriptor.GetProperties(typeof(T)); //<< class with type info
            for (int i = 0; i < properties.Count; i++)
            {
                var descriptor = properties[i];
                if (descriptor.PropertyType.IsGenericType && descriptor.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    dicTypes.Add(descriptor.Name, descriptor.PropertyType.GetGenericArguments()[0]);
                }
                else
                {
                    dicTypes.Add(descriptor.Name, descriptor.PropertyType);
                }
            }

            foreach (var item in listDynamic)
            {
                var dic = (IDictionary<string, object>)item;
                // Columns are defined from the first row only. A column takes the type of T's
                // property with the same name; otherwise it takes the runtime type of the first
                // row's value, or object when that value is null. For example, {Id=1, Note=null}
                // with an int? Id property gives an int column Id and an object column Note.
                if (table == null)
                {
                    table = new DataTable();

                    foreach (var column in dic)
                    {
                        var type = dicTypes.ContainsKey(column.Key) ? dicTypes[column.Key] : null;
                        if (type == null && column.Value != null) { type = column.Value.GetType(); }
                        if (type == null) { type = typeof(object); }
                        table.Columns.Add(column.Key, type);
                    }
                }

                // Values are added by position, so every row must have the same columns in the
                // same order as the first row.
                var values = dic.Select(a => a.Value).ToArray();
                table.Rows.Add(values.ToArray());
            }
            return PagedListFromDataTable<T>(table, page, pageSize);
        }

        private static string GetRalsaZoErrorMessage(string errorMessage)
        {
            // Esse método retorna a execeção treatada vindo da stored procedure. Com informação mais apurada de erro
            // no lado cliente
            if (string.IsNullOrEmpty(errorMessage)) { return null; }
            // Tests for the codes in this order by substring. A code such as FENNOVIO_ERROR_CODE_1 also
            // matches inside FENNOVIO_ERROR_CODE_10, so a new code added later must be placed before
            // any code it contains.
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_0") != -1) { return "Serviço indispónível no momento. Tente novamente mais tarde."; }
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_1") != -1) { return "Local de estoque de ORIGEM/DESTINO em INVENTARIO. Tente novamente mais tarde"; }
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_2") != -1) { return "Já existe um cliente cadastrado com o mesmo CPF ou CNPJ"; }
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_3") != -1) { return "Já existe uma conta gerencial com esse código referência."; }
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_4") != -1) { return "Lançamento já conciliado"; }
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_5") != -1) { return "Não foi possível encontrar este documento."; }
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_6") != -1) { return "Já existe um cliente cadastrado com o mesmo nome/razão social ou apelido/nome fantasia."; }
            if (errorMessage.IndexOf("FENNOVIO_ERROR_CODE_7") != -1) { return "Já existe um fornecedor cadastrado com o mesmo CPF ou CNPJ."; }

            // No known code was found, so the caller falls through to the generic handling by
            // environment.
            return null;
        }

        /// <summary>
        /// Uses the enum member's name as the database name in the log line.
        /// </summary>
        private static void LogExecution(ILogger logger, DatabaseEnum database, string commandText, DynamicParameters parameters, long elaspsedTime)
        {
            LogExecution(logger, database.ToString(), commandText, parameters, elaspsedTime);
        }

        /// <summary>
        /// Writes one line of the form "&lt;database&gt; &lt;procedure&gt;", with the parameter
        /// text and elapsed milliseconds.
        /// </summary>
        private static void LogExecution(ILogger logger, string databaseName, string commandText, DynamicParameters parameters, long elaspsedTime)
        {
            logger.WriteDbExecution(databaseName + " " + commandText, GetParametersText(parameters), null, elaspsedTime);
        }

        private static Exception LogErrorAndGetNewException(ILogger logger, DatabaseEnum database, string commandText, DynamicParameters parameters, long elaspsedTime, Exception exception)
        {
            return LogErrorAndGetNewException(logger, database.ToString(), commandText, parameters, elaspsedTime, exception);
        }

        /// <summary>
        /// Always logs the failure and returns, never throws, an InvalidOperationException that
        /// wraps the original exception. The message takes one of three forms: a known procedure
        /// error message, full details outside production, or a short reference.
        /// </summary>
        private static Exception LogErrorAndGetNewException(ILogger logger, string databaseName, string commandText, DynamicParameters parameters, long elaspsedTime, Exception exception)
        {
            // Caso seja um exceção já tratada vinda da stored procedure apenas repassar para o cliente,
            // sem gerar hashref e etc.
            var messageRalsaZo = GetRalsaZoErrorMessage(exception.Message);
            if (messageRalsaZo != null)
            {
                logger.WriteError(exception, "Erro na execução do comando: " + commandText + " no Database: " + databaseName + " -- " + exception.Message, GetParametersText(parameters), MethodBase.GetCurrentMethod(), elaspsedTime);
                return new System.InvalidOperationException(messageRalsaZo, exception);
            }

            string messageToReturn;

            // The environment comes from the logger's AppSettings when it holds at least one
            // entry; otherwise it comes from Configuration.
            var environment = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Configuration.GetString("Environment") : Configuration.GetStringFromDictionary(logger.AppSettings, "Environment");
            // In Development or Homologation (compared case-insensitively) the caller gets the
            // procedure name, the database and the raw error text.
            if (environment != null && (environment.Equals("Development", System.StringComparison.CurrentCultureIgnoreCase) || environment.Equals("Homologation", System.StringComparison.CurrentCultureIgnoreCase)))
            {
                messageToReturn = "Erro na execução do comando: " + commandText + " no Database: " + databaseName + " -- " + exception.Message;
                logger.WriteError(exception, messageToReturn, GetParametersText(parameters), MethodBase.GetCurrentMethod(), elaspsedTime);
                return new System.InvalidOperationException(messageToReturn, exception);
            }

            // In other environments a short hash of the database, command and message goes into
            // both the log line and the returned message, so a reported ErrorRef can be matched to
            // the logged details.
            var hashRef = CryptographyHelper.GetShortHashString(databaseName + "_" + commandText + "_" + exception.Message);
            logger.WriteError(exception, "Erro na execução do comando: " + commandText + " no Database: " + databaseName + " -- ErrorRef: " + hashRef + " -- " + exception.Message, GetParametersText(parameters), MethodBase.GetCurrentMethod(), elaspsedTime);
            // A message containing "timeout expired", in any case, gets a retry-later message that
            // also names the command. Every other error returns only the reference.
            if (exception.Message.IndexOf("timeout expired", StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                messageToReturn = "O processamento de sua solicitação demorou muito para ser executada no banco de dados, por favor tente novamente em alguns minutos -- ErrorRef: " + hashRef + ", command: " + commandText;
            }
            else
            {
                messageToReturn = "Erro na execução de um comando no banco de dados -- ErrorRef: " + hashRef;
            }

            return new System.InvalidOperationException(messageToReturn, exception); ;
        }
    }
}
