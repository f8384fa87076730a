using System.Collections.Generic;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;

namespace RalsaZo.Business.Configuration
{
    public class InstallSegmentBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public InstallSegmentBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<InstallSegment> List()
        {

            return new InstallSegmentDataAccess(installAttributes, logger).List();
        }
        /// <summary>
        /// The cnpj argument is not used; the lookup receives an empty segment with an empty CNAE
        /// list.
        /// </summary>
        public InstallSegment GetSegmentByCnae(string cnpj)
        {
            InstallSegment installSegment = new InstallSegment();
            installSegment.InstallCnaeList = new List<InstallCnae>();
            return installSegment = new InstallSegmentDataAccess(installAttributes, logger).GetSegmentByCnae(installSegment);
        }
        public InstallSegment Update(InstallSegment installSegment)
        {
            return new InstallSegmentDataAccess(installAttributes, logger).Update(installSegment);
        }
    }
}
