/*
 * Looks up a registration lead by its token through the RegisterLeadGetByToken command.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Configuration
{
    public class RegisterLeadDataAccess
    {

        #region Private Fields

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #endregion Private Fields

        #region Constructors

        public RegisterLeadDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion Constructors

        /// <summary>
        /// Only the token is sent; the install's client ID is held but not added as a parameter, so
        /// the lookup is not scoped to this install the way the brand and POS commands are.
        /// </summary>
        public RegisterLead GetRegisterLead(string token)
        {
            var parameters = new DynamicParameters();
            parameters.Add("Token", token);

            return Database.QueryFirstOrDefault<RegisterLead>("RegisterLeadGetByToken", parameters, logger);
        }
    }
}
