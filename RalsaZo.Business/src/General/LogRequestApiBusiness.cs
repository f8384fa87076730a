/*
 * Records API request errors by handing each LogRequestApiError, unchanged, to a new
 * LogRequestApiDataAccess built from the install attributes and logger.
 */
using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;

namespace RalsaZo.Business.General
{
    public class LogRequestApiBusiness
    {
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        #region Constructor

        public LogRequestApiBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion Constructor

        #region Methods

        public void InsertErrorLog(LogRequestApiError error)
        {
            new LogRequestApiDataAccess(this.installAttributes, this.logger).InsertErrorLog(error);
        }

        #endregion
    }
}
