/*
 * Loads the application configuration for an install by passing the install attributes and logger
 * to ApplicationDataAccess.
 */
using RalsaZo.DataAccess;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business {
    public class ApplicationBusiness {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ApplicationBusiness(InstallAttributes installAttributes, ILogger logger) {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Creates a new data-access object on every call; nothing is cached here.
        /// </summary>
        public ApplicationConfiguration Get() {
            ApplicationDataAccess dataAccess = new ApplicationDataAccess(installAttributes, logger);
            return dataAccess.Get();
        }
    }
}
