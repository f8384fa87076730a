/*
 * Reads the list of Bradesco Seguros plans through the stored procedure BradescoSegurosPlanoList.
 * It sends an empty DynamicParameters, so no install ID goes with the query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RequestInfoFennovio = RalsaZo.Interfaces.Logging.RequestInfoFennovio;
using RalsaZo.Models.Partners.BradescoSeguros;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners.BradescoSeguros
{
    /// <summary>
    /// The Bradesco Seguros plans registered here, shared by every install.
    /// </summary>
    public class BradescoSegurosPlanoDataAccess
    {
        private readonly ILogger logger;

        public BradescoSegurosPlanoDataAccess(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The query runs on the calling thread before the method returns, and Task.FromResult only
        /// wraps the finished list. The returned task is therefore already complete, and awaiting
        /// it does not free the thread during the database call.
        /// </summary>
        public Task<List<BradescoSegurosPlano>> GetListAsync(RequestInfoFennovio requestInfo)
        {
            return Task.FromResult(Database.Query<BradescoSegurosPlano>("BradescoSegurosPlanoList", new DynamicParameters(), logger));
        }
    }
}
