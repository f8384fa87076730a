using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.General;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.General
{
    /// <summary>
    /// What the support bot needs to know of an install; returns null for an unknown install.
    /// </summary>
    public class BotDataAccess
    {
        private readonly ILogger logger;

        public BotDataAccess(ILogger logger)
        {
            this.logger = logger;
        }

        public BotInstallInfo BotInstallInfoGet(int installID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installID);

            return Database.QueryFirstOrDefault<BotInstallInfo>("BotInstallInfoGet", parameters, logger);
        }
    }
}
