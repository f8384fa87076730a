/*
 * Wraps segment data access for one install: listing segments, updating one, and picking a segment
 * from a company's CNAE codes. GetSegmentByCnae fetches the CNPJ's CNAE list, copies it into a new
 * InstallSegment that carries nothing else, and passes that to the data layer to resolve.
 */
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
        /// The lookup receives the CNAE list found for the cnpj; it stays empty when no CNPJ
        /// service answers.
        /// </summary>
        public InstallSegment GetSegmentByCnae(string cnpj)
        {
            InstallSegment installSegment = new InstallSegment();
            installSegment.InstallCnaeList = new List<InstallCnae>();
            // Each CNAE's code, description and main flag are copied unchanged; the
            // null-conditional chain skips copying when the service result or its list is null.
            new General.CnpjServiceBusiness(logger).GetCnpjData(cnpj)?.CnaeList?.ForEach(c => installSegment.InstallCnaeList.Add(new InstallCnae { Code = c.Code, Description = c.Description, IsMain = c.IsMain }));
            // The caller gets the object the data layer returns, not the one built above.
            return installSegment = new InstallSegmentDataAccess(installAttributes, logger).GetSegmentByCnae(installSegment);
        }
        public InstallSegment Update(InstallSegment installSegment)
        {
            return new InstallSegmentDataAccess(installAttributes, logger).Update(installSegment);
        }
    }
}
