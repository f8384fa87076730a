/*
 * Keeps the injected logger, configuration and totem sales configuration data access in read-only
 * fields; the constructor only assigns them.
 */
using RalsaZo.Interfaces.Logging;
using RalsaZo.Common.Models;
using RalsaZo.DataAccess.Totem;
using RalsaZo.Models.Totem;
using System.Transactions;

namespace RalsaZo.Business.Totem
{
    /// <summary>
    /// Business layer para configuração de vendas via Totem.
    /// </summary>
    public class TotemSalesConfigBusiness
    {

        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly TotemSalesConfigDataAccess totemSalesConfigDataAccess;


        /// <summary>
        /// Assigns the three fields independently, reading no configuration and checking no
        /// argument for null, so construction itself does no work that can fail.
        /// </summary>
        public TotemSalesConfigBusiness(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio,
            TotemSalesConfigDataAccess totemSalesConfigDataAccess)
        {

            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.totemSalesConfigDataAccess = totemSalesConfigDataAccess;

        }
    }
}
