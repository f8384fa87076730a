/*
 * Reads and writes user queue records through named stored procedures, building Dapper parameter
 * sets and passing them with the injected logger to the shared Database helper. Every call adds an
 * InstallID taken from the install attributes' ClientId, so each procedure gets the install scope
 * alongside its own keys. Records are found by numeric ID or by operation ticket, listed per user
 * and type, or paged with optional filters. Writes insert a request, then later record the
 * response or only the status against its ticket.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Queue;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess
{
    public class UserQueueDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that is sent as InstallID with every procedure call.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UserQueueDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Requires queue.OperationType to be set, because its QueueOperationTypeID is read. The
        /// insert procedure's scalar result is written back to queue.UserQueueID, so the caller's
        /// object gains its key.
        /// </summary>
        public void Insert(UserQueue queue)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("UserID", queue.UserID);
            param.Add("OperationTicket", queue.OperationTicket);
            param.Add("OperationTypeID", queue.OperationType.QueueOperationTypeID);
            param.Add("RequestDate", queue.RequestDate);
            param.Add("RequestJsonUrl", queue.RequestJsonUrl);
            param.Add("Status", queue.Status);
            var id = Database.ExecuteScalar("UserQueueInsert", param, logger);
            queue.UserQueueID = id;
        }

        /// <summary>
        /// Matches the row by OperationTicket, not by UserQueueID.
        /// </summary>
        public void Update(UserQueue queue)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("OperationTicket", queue.OperationTicket);
            param.Add("ResponseUrl", queue.ResponseUrl);
            param.Add("ResponseDate", queue.ResponseDate);
            // When the response message equals this exact text, the status becomes Emty on the
            // caller's object before it is bound, so the stored row and the in-memory queue both
            // show it.
            if (queue.ResponseMessage == "Não existem dados para esse período")
                queue.Status = QueueOperationStatusEnum.Emty;
            param.Add("Status", queue.Status);
            Database.Execute("UserQueueUpdate", param, logger, 180);
        }

        public void UpdateStatus(QueueOperationStatusEnum status, string operationTicket)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("Status", status);
            param.Add("OperationTicket", operationTicket);
            // The scalar result is discarded.
            Database.ExecuteScalar("UserQueueUpdateStatus", param, logger);
        }

        public UserQueue Get(int userQueueID)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("UserQueueID", userQueueID);
            // The procedure returns two result sets: the queue row first, then its operation type.
            var response = Database.QueryMultiple<UserQueue, QueueOperationType>("UserQueueGet", param, logger, 180);
            var queue = response.Result1.FirstOrDefault();
            // OperationType is attached only when a row came back; with no row, null is returned.
            if (queue != null)
                queue.OperationType = response.Result2.FirstOrDefault();
            return queue;                          
        }

        public PagedList<UserQueue> GetPagedList(int page, int pageSize, int? type, int? status, string searchTerm)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("Page", page);
            param.Add("PageSize", pageSize);
            // Each filter is added only when given, so an empty search term or a null type or
            // status leaves that parameter out. For example, type null and status 2 sends only
            // QueueOperationStatus.
            if (!string.IsNullOrEmpty(searchTerm))
                param.Add("SearchTerm", searchTerm);
            if (type.HasValue)
                param.Add("QueueOperationType", type.Value);
            if (status.HasValue)
                param.Add("QueueOperationStatus", status.Value);
            return Database.ExecutePagedList<UserQueue>("UserQueuePagedList", page, pageSize, param, logger);
        }

        public UserQueue GetByOperationTicket(string operationTicket)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("OperationTicket", operationTicket);
            var response = Database.QueryMultiple<UserQueue, QueueOperationType>("UserQueueGetByOperationTicket", param, logger, 180);
            var queue = response.Result1.FirstOrDefault();
            // Same two-set assembly as Get, but keyed by ticket.
            if (queue != null)
                queue.OperationType = response.Result2.FirstOrDefault();
            return queue;
        }

        public List<UserQueue> GetList(int userID, QueueOperationTypes operationTypeID)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("UserID", userID);
            param.Add("OperationTypeID", operationTypeID);
            return Database.Query<UserQueue>("userQueueGetList", param, logger);
        }
    }
}
