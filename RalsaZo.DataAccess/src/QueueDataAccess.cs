/*
 * Reads and writes rows of a work queue on the database named by the "queue" connection through
 * ADO.NET stored procedures. A producer calls Insert with a queue id and request URL. A worker
 * takes a row with GetNext, records the outcome with UpdateResult or moves it along with
 * UpdateStatus, and a caller reads it back with Get or GetResult. Each call opens and disposes its
 * own connection, so nothing is shared between calls but the injected settings. All reads map only
 * the first row returned to a Queue, and return null when there is none.
 */
namespace RalsaZo.DataAccess
{
   using RalsaZo.Erp.Interfaces.Logging;
   using RalsaZo.Models.Common;
   using RalsaZo.Models.RalsaZoQueue;
   using RalsaZo.Models.Queue;
   using System;
   using System.Configuration;
   using System.Data;
   using System.Data.SqlClient;
   using System.Diagnostics;

   public class QueueDataAccess
   {
      /// <summary>
      /// Key looked up both in the logger's ConnectionStrings dictionary and in the application
      /// configuration file.
      /// </summary>
      private const string CONNECTION_NAME = "queue";
      private const int COMMAND_TIMEOUT_SECONDS = 900; // 15 minutos
      /// <summary>
      /// Read only by UpdateStatus, which takes the install id from here; Insert takes it as an
      /// argument instead.
      /// </summary>
      private readonly InstallAttributes installAttributes;
      private readonly ILogger logger;

      public QueueDataAccess(InstallAttributes installAttributes, ILogger logger)
      {
         this.installAttributes = installAttributes;
         this.logger = logger;
      }

      /// <summary>
      /// Resolves the connection string on every call, so a changed source is picked up on the next
      /// command.
      /// </summary>
      private string GetConnectionString()
      {
         // A non-empty logger dictionary takes precedence. If it lacks "queue" or holds an empty
         // value, the method throws instead of falling back to the configuration file.
         if (this.logger != null && this.logger.ConnectionStrings != null && this.logger.ConnectionStrings.Count > 0)
         {
            var conn = this.logger.ConnectionStrings.ContainsKey(CONNECTION_NAME) ? this.logger.ConnectionStrings[CONNECTION_NAME] : null;
            if (string.IsNullOrEmpty(conn))
               throw new InvalidOperationException($"Connection \"{CONNECTION_NAME}\" não preenchida no arquivo de configuração da aplicação");

            return conn;
         }
         else
         {
            // Used when the logger is null or its dictionary is null or empty; a missing entry
            // throws InvalidOperationException.
            var settings = ConfigurationManager.ConnectionStrings[CONNECTION_NAME];
            if (settings == null)
               throw new InvalidOperationException($"Connection \"{CONNECTION_NAME}\" não preenchida no arquivo de configuração da aplicação");

            return settings.ConnectionString;
         }
      }

      /// <summary>
      /// Creates a queue row for the given operation and install through QueueInsert. queueID is
      /// supplied by the caller and later used as the key by Get, GetResult, UpdateResult and
      /// UpdateStatus.
      /// </summary>
      public void Insert(QueueOperationTypes operation, string queueID, int installID, string requestUrl)
      {
         using (var con = new SqlConnection(this.GetConnectionString()))
         {
            con.Open();

            using (var cmd = new SqlCommand("QueueInsert", con))
            {
               cmd.CommandType = CommandType.StoredProcedure;
               cmd.CommandTimeout = QueueDataAccess.COMMAND_TIMEOUT_SECONDS;
               cmd.Parameters.AddWithValue("@queueId", queueID);
               // The enum is sent as its underlying integer, so the database side must use the
               // same numbering as QueueOperationTypes.
               cmd.Parameters.AddWithValue("@queueOperationId", (int)operation);
               cmd.Parameters.AddWithValue("@installId", installID);
               cmd.Parameters.AddWithValue("@requestUrl", requestUrl);

               var timer = Stopwatch.StartNew();
               cmd.ExecuteNonQuery();
               timer.Stop();
            }
         }
      }

      /// <summary>
      /// Reads one queue row by id through QueueGet without changing it, and returns null when the
      /// procedure yields no row.
      /// </summary>
      public Queue Get(string queueId)
      {
         Queue queue = null;
         using (var con = new SqlConnection(this.GetConnectionString()))
         {
            con.Open();

            using (var cmd = new SqlCommand("QueueGet", con))
            {
               cmd.CommandType = CommandType.StoredProcedure;
               cmd.CommandTimeout = QueueDataAccess.COMMAND_TIMEOUT_SECONDS;
               cmd.Parameters.AddWithValue("@queueId", queueId);

               var timer = Stopwatch.StartNew();
               using (SqlDataReader reader = cmd.ExecuteReader())
               {

                  timer.Stop();
                  // The break leaves after the first row, so extra rows are ignored; queue stays
                  // null when there are none.
                  while (reader.Read())
                  {
                     queue = new Queue();
                     queue.QueueId = reader["QueueId"].ToString();
                     // Each column is converted through its string form. For a NULL in any column
                     // mapped here without a DBNull check, ToString gives an empty string, and the
                     // Convert call then throws FormatException.
                     queue.QueueOperationId = Convert.ToInt32(reader["QueueOperationId"].ToString());
                     queue.RequestDate = Convert.ToDateTime(reader["RequestDate"].ToString());
                     queue.QueueStatusId = Convert.ToInt32(reader["QueueStatusId"].ToString());
                     queue.InstallId = Convert.ToInt32(reader["InstallId"].ToString());
                     // ResponseDate stays null until a result is recorded, and the DBNull check
                     // keeps the conversion from failing on it.
                     queue.ResponseDate = reader["ResponseDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["ResponseDate"].ToString());
                     queue.IsSuccess = Convert.ToBoolean(reader["IsSuccess"].ToString());
                     queue.ResponseMessage = reader["ResponseMessage"] != DBNull.Value ? reader["ResponseMessage"].ToString() : null;
                     queue.RequestUrl = reader["RequestUrl"] != DBNull.Value ? reader["RequestUrl"].ToString() : null;
                     queue.ResponseUrl = reader["ResponseUrl"] != DBNull.Value ? reader["ResponseUrl"].ToString() : null;
                     break;
                  }
               }
            }
         }

         return queue;
      }

      /// <summary>
      /// Takes the next row chosen by QueueGetNext. With changeStatus true, the procedure is asked
      /// to change that row's status as it is handed out. The mapping and null-on-empty behavior
      /// match Get.
      /// </summary>
      public Queue GetNext(QueueOperationTypes operation = QueueOperationTypes.None, bool changeStatus = true)
      {
         Queue queue = null;
         using (var con = new SqlConnection(this.GetConnectionString()))
         {
            con.Open();

            using (var cmd = new SqlCommand("QueueGetNext", con))
            {
               cmd.CommandType = CommandType.StoredProcedure;
               cmd.CommandTimeout = QueueDataAccess.COMMAND_TIMEOUT_SECONDS;
               // For QueueOperationTypes.None, @queueOperationId is left out of the call, leaving
               // the choice of operation to the procedure.
               if (operation != QueueOperationTypes.None)
               {
                  cmd.Parameters.AddWithValue("@queueOperationId", (int)operation);
               }
               cmd.Parameters.AddWithValue("@changeStatus", changeStatus);

               var timer = Stopwatch.StartNew();
               using (SqlDataReader reader = cmd.ExecuteReader())
               {

                  timer.Stop();
                  while (reader.Read())
                  {
                     queue = new Queue();
                     queue.QueueId = reader["QueueId"].ToString();
                     queue.QueueOperationId = Convert.ToInt32(reader["QueueOperationId"].ToString());
                     queue.RequestDate = Convert.ToDateTime(reader["RequestDate"].ToString());
                     queue.QueueStatusId = Convert.ToInt32(reader["QueueStatusId"].ToString());
                     queue.InstallId = Convert.ToInt32(reader["InstallId"].ToString());
                     queue.ResponseDate = reader["ResponseDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["ResponseDate"].ToString());
                     queue.IsSuccess = Convert.ToBoolean(reader["IsSuccess"].ToString());
                     queue.ResponseMessage = reader["ResponseMessage"] != DBNull.Value ? reader["ResponseMessage"].ToString() : null;
                     queue.RequestUrl = reader["RequestUrl"] != DBNull.Value ? reader["RequestUrl"].ToString() : null;
                     queue.ResponseUrl = reader["ResponseUrl"] != DBNull.Value ? reader["ResponseUrl"].ToString() : null;
                     break;
                  }
               }
            }
         }

         return queue;
      }

      /// <summary>
      /// Stores the outcome of a queue item through QueueUpdateResult. The response argument is not
      /// among the parameters sent.
      /// </summary>
      public void UpdateResult(string queueId, bool isSuccess, string responseMessage, string response, string responseUrl)
      {
         using (var con = new SqlConnection(this.GetConnectionString()))
         {
            con.Open();

            Stopwatch timer = Stopwatch.StartNew();
            using (var cmd = new SqlCommand("QueueUpdateResult", con))
            {
               timer.Stop();
               cmd.CommandType = CommandType.StoredProcedure;
               cmd.CommandTimeout = QueueDataAccess.COMMAND_TIMEOUT_SECONDS;
               cmd.Parameters.AddWithValue("@queueId", queueId);
               cmd.Parameters.AddWithValue("@isSuccess", isSuccess);
               // A null string value would leave the SqlParameter without a value, so null is
               // mapped to DBNull to send SQL NULL.
               cmd.Parameters.AddWithValue("@responseMessage", (object)responseMessage ?? DBNull.Value);
               cmd.Parameters.AddWithValue("@responseUrl", (object)responseUrl ?? DBNull.Value);

               cmd.ExecuteNonQuery();
            }
         }
      }

      /// <summary>
      /// Reads a queue row through QueueGetResult and passes changeStatus so the procedure can
      /// update the row's status as it is read. The row is mapped like Get, and null means no row.
      /// </summary>
      public Queue GetResult(string queueId, bool changeStatus = true)
      {
         Queue queue = null;
         using (var con = new SqlConnection(this.GetConnectionString()))
         {
            con.Open();

            Stopwatch timer = Stopwatch.StartNew();
            using (var cmd = new SqlCommand("QueueGetResult", con))
            {
               timer.Stop();
               cmd.CommandType = CommandType.StoredProcedure;
               cmd.CommandTimeout = QueueDataAccess.COMMAND_TIMEOUT_SECONDS;
               cmd.Parameters.AddWithValue("@queueId", queueId);
               cmd.Parameters.AddWithValue("@changeStatus", changeStatus);

               using (SqlDataReader reader = cmd.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     queue = new Queue();
                     queue.QueueId = reader["QueueId"].ToString();
                     queue.QueueOperationId = Convert.ToInt32(reader["QueueOperationId"].ToString());
                     queue.RequestDate = Convert.ToDateTime(reader["RequestDate"].ToString());
                     queue.QueueStatusId = Convert.ToInt32(reader["QueueStatusId"].ToString());
                     queue.InstallId = Convert.ToInt32(reader["InstallId"].ToString());
                     queue.ResponseDate = reader["ResponseDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["ResponseDate"].ToString());
                     queue.IsSuccess = Convert.ToBoolean(reader["IsSuccess"].ToString());
                     queue.ResponseMessage = reader["ResponseMessage"] != DBNull.Value ? reader["ResponseMessage"].ToString() : null;
                     queue.RequestUrl = reader["RequestUrl"] != DBNull.Value ? reader["RequestUrl"].ToString() : null;
                     queue.ResponseUrl = reader["ResponseUrl"] != DBNull.Value ? reader["ResponseUrl"].ToString() : null;
                     break;
                  }
               }
            }
         }

         return queue;
      }

      /// <summary>
      /// Sets the status of a queue row through QueueUpdateStatus, sending both enums as integers
      /// together with the install id of this instance.
      /// </summary>
      public void UpdateStatus(string queueId, QueueOperationTypes queueOperationId, QueueStatusEnum queueStatusId)
      {
         using (var con = new SqlConnection(this.GetConnectionString()))
         {
            con.Open();

            Stopwatch timer = Stopwatch.StartNew();
            using (var cmd = new SqlCommand("QueueUpdateStatus", con))
            {
               timer.Stop();
               cmd.CommandType = CommandType.StoredProcedure;
               cmd.CommandTimeout = QueueDataAccess.COMMAND_TIMEOUT_SECONDS;
               // The install id comes from InstallAttributes.ClientId, so a status can only be
               // written under the configured client.
               cmd.Parameters.AddWithValue("@InstallId", this.installAttributes.ClientId);
               cmd.Parameters.AddWithValue("@QueueId", queueId);
               cmd.Parameters.AddWithValue("@QueueOperationId", (int)queueOperationId);
               cmd.Parameters.AddWithValue("@QueueStatusId", (int)queueStatusId);

               cmd.ExecuteNonQuery();
            }
         }
      }
   }
}
