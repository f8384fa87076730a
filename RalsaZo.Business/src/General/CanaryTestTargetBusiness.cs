/*
 * Lists canary test targets for a feature by handing the install attributes and logger to a new
 * CompanyDataAccess on each call and returning its list unchanged; the class keeps no other state.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using System.Collections.Generic;

namespace RalsaZo.Business.General
{
    public class CanaryTestTargetBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CanaryTestTargetBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<CanaryTestTarget> ListCanaryTestTarget(UseFeature feature)
        {
            return new CompanyDataAccess(installAttributes, logger).ListCanaryTestTarget(feature);
        }
    }
}
