/*
 * Keeps the injected logger, configuration and audit log data access in read-only fields for the
 * class's members to use.
 */
using RalsaZo.Common.Models;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Models.Pos;
using RalsaZo.Interfaces.Logging;

namespace RalsaZo.Business.Pos
{
    /// <summary>
    /// Business layer para operações de log de auditoria do PDV.
    /// </summary>
    public class AuditLogBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly AuditLogDataAccess auditLogDataAccess;

        /// <summary>
        /// Assigns each dependency as given, without null checks, and reads nothing from
        /// configuration during construction, unlike services that load settings up front.
        /// </summary>
        public AuditLogBusiness(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, AuditLogDataAccess auditLogDataAccess)
        {
            this.loggerFennovio      = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.auditLogDataAccess = auditLogDataAccess;
        }
    }
}
