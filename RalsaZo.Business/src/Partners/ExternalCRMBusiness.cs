using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Partners
{
    public class ExternalCRMBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ExternalCRMBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Client lookups by document are passed to GarneRoBusiness, which is built anew for each
        /// call with this install and logger, and its result is returned unchanged.
        /// </summary>
        public ServiceResult<Client> GetClientData(string document)
        {
            return new GarneRoBusiness(installAttributes, logger).GetClientData(document);
        }
    }
}
