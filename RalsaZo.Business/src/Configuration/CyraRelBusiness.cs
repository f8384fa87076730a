using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.CyraRel;

namespace RalsaZo.Business.Configuration
{
    /// <summary>
    /// The installation's desktop client (CyraRel), as the sync sends it to the PDV. An install
    /// without a record gets an empty one (not enabled).
    /// </summary>
    public class CyraRelBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CyraRelBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public CompanyDesktopClientInfo GetDesktopClientInfo()
        {
            return new CompanyDesktopClientInfoDataAccess(installAttributes, logger).Get() ?? new CompanyDesktopClientInfo();
        }
    }
}
