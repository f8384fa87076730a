/*
 * Runs one of four stored procedures that update an accumulated index, chosen by the queue
 * operation ID, and maps the single returned row to an UpdateIndexResult.
 * AccumulatedIndexUpdateAsync and AccumulatedIndexUpdate follow the same steps, one awaiting the
 * reader and one blocking. Each picks the procedure name, opens an ERP connection, and sends the
 * install ID, both dates and the observation. It then reads the first row and converts its
 * IndexUpdated and LastUpdate columns. The two methods share only the install attributes and
 * logger given to the constructor and the 900-second command timeout, and they report execution
 * failures as an InvalidOperationException that names the procedure.
 */
using RalsaZo.Erp.Interfaces.Logging;
using System;
using RalsaZo.Models.Common;
using RalsaZo.Models.AccumulatedIndex;
using Dapper;
using System.Threading.Tasks;
using RalsaZo.Utils;
using System.Data;
using RalsaZo.Library;
using System.Diagnostics;
using System.Data.SqlClient;

namespace RalsaZo.DataAccess
{
    public class AccumulatedIndexDataAccess
    {
        #region Readonly

        /// <summary>
        /// Set on each SqlCommand below; without it the ADO.NET default of 30 seconds would apply,
        /// and procedures running longer than that would fail.
        /// </summary>
        private const int COMMAND_TIMEOUT_SECONDS = 900; // 15 min

        /// <summary>
        /// Supplies ClientId, which is sent as the installID parameter of every procedure call.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Only passed on to Database.GetConnectionString; the methods here do not write to it
        /// themselves.
        /// </summary>
        private readonly ILogger logger;

        #endregion

        public AccumulatedIndexDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns a non-null result whenever it completes, because every path either fills result
        /// from the first row or throws. Null dates and a null observation are sent as
        /// DBNull.Value, so the procedure receives SQL NULL rather than a missing parameter.
        /// </summary>
        public async Task<UpdateIndexResult> AccumulatedIndexUpdateAsync(DateTime? indexDate, DateTime? requestDate, int accumulatedIndexQueueOperationID, string observation)
        {
            UpdateIndexResult result = null;
            string storedProceduresName;

            //Executa a procedure correspondente ao índice que está na fila.  
            switch (accumulatedIndexQueueOperationID)
            {
                // Maps the queue operation ID to a procedure name. For example, the value of
                // QueueOperationsEnum.Coupon selects AccumulatedIndexCouponUpdate.
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.Financial:
                    storedProceduresName = "AccumulatedIndexFinancialUpdate";
                    break;
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.SaleOrder:
                    storedProceduresName = "AccumulatedIndexSaleOrderUpdate";
                    break;
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.Coupon:
                    storedProceduresName = "AccumulatedIndexCouponUpdate";
                    break;
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.Purchase:
                    storedProceduresName = "AccumulatedIndexPurchaseUpdate";
                    break;
                // An ID that matches none of the four cases throws here, before any connection is
                // opened.
                default:
                    throw new InvalidOperationException($"Nome da Stored Procedure para processar esse indice acumulado não definido. (accumulatedIndexQueueOperationID={accumulatedIndexQueueOperationID})");
            }

            using (var connection = new SqlConnection(Database.GetConnectionString(DatabaseEnum.ERP, logger, true)))
            {
                // Opened outside the try block, so a failure to connect reaches the caller
                // unwrapped instead of as the InvalidOperationException built below.
                connection.Open();

                using (SqlCommand command = new SqlCommand(storedProceduresName, connection))
                {
                    // With CommandType.StoredProcedure the command text is taken as a procedure
                    // name, so each name chosen above has to exist in the ERP database.
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = COMMAND_TIMEOUT_SECONDS;

                    //Passando os parametros
                    command.Parameters.Add(new SqlParameter("installID", installAttributes.ClientId));
                    command.Parameters.Add(new SqlParameter("indexDate", indexDate.HasValue ? indexDate.Value : DBNull.Value));
                    command.Parameters.Add(new SqlParameter("requestDate", requestDate.HasValue ? requestDate.Value : DBNull.Value));
                    // A non-null observation goes through Text.MaxLength with a limit of 300
                    // before it is sent; a null one is sent as NULL.
                    command.Parameters.Add(new SqlParameter("observation", observation == null ? DBNull.Value : Text.MaxLength(observation, 300)));

                    try
                    {
                        Stopwatch stopWatch = Stopwatch.StartNew();

                        using (var reader = await command.ExecuteReaderAsync())
                        {
                            stopWatch.Stop();

                            //Validações
                            if (!await reader.ReadAsync())
                            {
                                // An empty result counts as an error. This exception is itself
                                // caught below and wrapped again, so its message ends up inside
                                // the outer message.
                                throw new InvalidOperationException($"Procedure \"{storedProceduresName}\" retornou 0 linhas");
                            }

                            //Montando retorno.
                            result = new UpdateIndexResult();
                            // Only the first row is read, and any further rows are ignored. A NULL
                            // in either column makes Convert throw, and a missing column makes the
                            // reader indexer throw; the catch below wraps both.
                            result.IndexUpdated = Convert.ToBoolean(reader["IndexUpdated"]);
                            result.LastUpdate = Convert.ToDateTime(reader["LastUpdate"]);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Wraps every failure from execution, reading and conversion. The original
                        // is kept as InnerException and its message is copied next to the
                        // procedure name.
                        throw new InvalidOperationException($"Erro ao executar SP: {storedProceduresName} -- Exception: {ex.Message}", ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Blocking counterpart of AccumulatedIndexUpdateAsync, with the same mapping, parameters,
        /// row check and wrapping written out separately, so a change made in one method does not
        /// carry over to the other.
        /// </summary>
        public UpdateIndexResult AccumulatedIndexUpdate(DateTime? indexDate, DateTime? requestDate, int accumulatedIndexQueueOperationID, string observation)
        {
            UpdateIndexResult result = null;
            string storedProceduresName;

            //Executa a procedure correspondente ao índice que está na fila.  
            switch (accumulatedIndexQueueOperationID)
            {
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.Financial:
                    storedProceduresName = "AccumulatedIndexFinancialUpdate";
                    break;
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.SaleOrder:
                    storedProceduresName = "AccumulatedIndexSaleOrderUpdate";
                    break;
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.Coupon:
                    storedProceduresName = "AccumulatedIndexCouponUpdate";
                    break;
                case (int)RalsaZo.Models.AccumulatedIndex.QueueOperationsEnum.Purchase:
                    storedProceduresName = "AccumulatedIndexPurchaseUpdate";
                    break;
                default:
                    throw new InvalidOperationException($"Nome da Stored Procedure para processar esse indice acumulado não definido. (accumulatedIndexQueueOperationID={accumulatedIndexQueueOperationID})");
            }

            using (var connection = new SqlConnection(Database.GetConnectionString(DatabaseEnum.ERP, logger, true)))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand(storedProceduresName, connection))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = COMMAND_TIMEOUT_SECONDS;

                    //Passando os parametros
                    command.Parameters.Add(new SqlParameter("installID", installAttributes.ClientId));
                    command.Parameters.Add(new SqlParameter("indexDate", indexDate.HasValue ? indexDate.Value : DBNull.Value));
                    command.Parameters.Add(new SqlParameter("requestDate", requestDate.HasValue ? requestDate.Value : DBNull.Value));
                    command.Parameters.Add(new SqlParameter("observation", observation == null ? DBNull.Value : Text.MaxLength(observation, 300)));

                    try
                    {
                        Stopwatch stopWatch = Stopwatch.StartNew();

                        // Executes synchronously and holds the calling thread while the procedure
                        // runs, still bounded by the 900-second timeout.
                        using (var reader = command.ExecuteReader())
                        {
                            stopWatch.Stop();

                            //Validações
                            if (!reader.Read())
                            {
                                throw new InvalidOperationException($"Procedure \"{storedProceduresName}\" retornou 0 linhas");
                            }

                            //Montando retorno.
                            result = new UpdateIndexResult();
                            result.IndexUpdated = Convert.ToBoolean(reader["IndexUpdated"]);
                            result.LastUpdate = Convert.ToDateTime(reader["LastUpdate"]);
                        }

                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException($"Erro ao executar SP: {storedProceduresName} -- Exception: {ex.Message}", ex);
                    }
                }
            }

            return result;
        }
    }
}
