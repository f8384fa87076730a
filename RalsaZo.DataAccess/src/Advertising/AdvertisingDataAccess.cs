using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Advertising;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System.Data;

namespace RalsaZo.DataAccess.Advertising
{
    public class AdvertisingDataAccess
    {
        /// <summary>
        /// Parâmetros de instalação
        /// </summary>
        private readonly InstallAttributes installAttributes;

        /// <summary>
        /// construtor da classe que instância os parâmetros necessários para o acesso
        /// ao banco de Dados
        /// </summary>
        public AdvertisingDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        private readonly ILogger logger;

        /// <summary>
        /// Returns null when the procedure yields no row; the result is scoped to the current
        /// installation through installAttributes.ClientId.
        /// </summary>
        public UpSellData HasUpSell(int userId)
        {
            DynamicParameters paramters = new DynamicParameters();
            // Parameter names must match the HasUpSell procedure's parameters, so renaming them
            // here breaks the call.
            paramters.Add("installID", installAttributes.ClientId);
            paramters.Add("userId", userId);
            return Database.QueryFirstOrDefault<UpSellData>("HasUpSell", paramters, logger, CommandType.StoredProcedure);
        }

    }
}
