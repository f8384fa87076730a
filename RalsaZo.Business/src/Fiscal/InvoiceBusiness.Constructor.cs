/*
 * Keeps the install, the logger and one DebugLog per InvoiceBusiness instance, so logged steps
 * accumulate across calls on that instance until SaveLog flushes them.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly DebugLog debugLog;

        public InvoiceBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.debugLog = new DebugLog(installAttributes, logger);
        }
    }
}
