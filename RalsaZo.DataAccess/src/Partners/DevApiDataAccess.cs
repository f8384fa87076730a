/*
 * Wraps the stored procedures for partner marketplace job requests, marketplace pools and the
 * marketplace list. Each call builds Dapper DynamicParameters and passes them, with the shared
 * logger, to the Database helper. Install scoping differs by method: some read the injected
 * ClientId, some take an explicit installID, and GetRequestForExecute, GetPools, GetPool and
 * PartnerMarketplaceGet send no install at all. Insert and PartnerMarketplaceInsert write first
 * and then read back, so they return what the database holds rather than the object passed in.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.DevApi.BusinessModel;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Partners
{
    public class DevApiDataAccess
    {
        readonly private InstallAttributes _installAttributes;
        readonly private Erp.Interfaces.Logging.ILogger logger; 

        public DevApiDataAccess(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            _installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Always sends the injected ClientId as InstallID; use the two-argument overload when the
        /// request belongs to another install.
        /// </summary>
        public PartnerMarketplaceJobsRequest Get(int partnerMarketplaceJobsRequestID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", _installAttributes.ClientId);
            parameters.Add("PartnerMarketplaceJobsRequestID", partnerMarketplaceJobsRequestID);

            return Database.QueryFirstOrDefault<PartnerMarketplaceJobsRequest>("PartnerMarketplaceJobsRequestGet", parameters,logger, CommandType.StoredProcedure);
        }
        
        public PartnerMarketplaceJobsRequest Get(long installID, int partnerMarketplaceJobsRequestID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installID);
            parameters.Add("PartnerMarketplaceJobsRequestID", partnerMarketplaceJobsRequestID);

            return Database.QueryFirstOrDefault<PartnerMarketplaceJobsRequest>("PartnerMarketplaceJobsRequestGet", parameters,logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// The scalar from the insert procedure is passed to Get(int) as the new
        /// PartnerMarketplaceJobsRequestID, so the read-back is scoped to the injected ClientId and
        /// not to partnerMarketplaceJobsRequest.InstallID.
        /// </summary>
        public PartnerMarketplaceJobsRequest Insert(PartnerMarketplaceJobsRequest partnerMarketplaceJobsRequest)
        {
            var parameters = new DynamicParameters();
            parameters.Add("PartnerMarketplaceID", partnerMarketplaceJobsRequest.PartnerMarketplaceID);
            parameters.Add("TenantID", partnerMarketplaceJobsRequest.TenantID);
            parameters.Add("RequestDate", partnerMarketplaceJobsRequest.RequestDate);
            parameters.Add("ExecuteDate", partnerMarketplaceJobsRequest.ExecuteDate);
            parameters.Add("FinishDate", partnerMarketplaceJobsRequest.FinishDate);
            parameters.Add("InstallID", partnerMarketplaceJobsRequest.InstallID);
            parameters.Add("Domain", partnerMarketplaceJobsRequest.Domain);

            return Get(Database.ExecuteScalar("PartnerMarketplaceJobsRequestInsert", parameters,logger));
        }

        /// <summary>
        /// Returns the same instance it was given, so values the procedure computes are not
        /// reflected in the result; unlike Insert it sends no Domain.
        /// </summary>
        public PartnerMarketplaceJobsRequest Update(PartnerMarketplaceJobsRequest partnerMarketplaceJobsRequest)
        {
            var parameters = new DynamicParameters();
            parameters.Add("PartnerMarketplaceJobsRequestID", partnerMarketplaceJobsRequest.PartnerMarketplaceJobsRequestID);
            parameters.Add("PartnerMarketplaceID", partnerMarketplaceJobsRequest.PartnerMarketplaceID);
            parameters.Add("TenantID", partnerMarketplaceJobsRequest.TenantID);
            parameters.Add("RequestDate", partnerMarketplaceJobsRequest.RequestDate);
            parameters.Add("ExecuteDate", partnerMarketplaceJobsRequest.ExecuteDate);
            parameters.Add("FinishDate", partnerMarketplaceJobsRequest.FinishDate);
            parameters.Add("InstallID", partnerMarketplaceJobsRequest.InstallID);

            Database.Execute("PartnerMarketplaceJobsRequestUpdate", parameters,logger, 180);
            return partnerMarketplaceJobsRequest;
        }

        /// <summary>
        /// The enum is sent as its int value, so its numbering must match PartnerMarketplaceID in
        /// the database.
        /// </summary>
        public bool ExistsRequestForStartJob(PartnerMarketplaceEnum partnerMarketplaceEnum)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", _installAttributes.ClientId);
            parameters.Add("PartnerMarketplaceID", (int)partnerMarketplaceEnum);

            return Database.QueryFirstOrDefault<bool>("PartnerMarketplaceExistsRequestForStartJob", parameters,logger, CommandType.StoredProcedure);
        }
        /// <summary>
        /// Sends no parameters, so the request it picks is not limited to the injected install; the
        /// result's InstallID shows which install it belongs to, and the two-argument Get takes
        /// that value.
        /// </summary>
        public PartnerMarketplaceJobsRequest GetRequestForExecute()
        {
            var parameters = new DynamicParameters();

            return Database.QueryFirstOrDefault<PartnerMarketplaceJobsRequest>("PartnerMarketplaceJobsRequestGetForExecute", parameters,logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// No InstallID is sent, so the pools for the marketplace are listed across all installs.
        /// </summary>
        public List<PartnerMarketplacePools> GetPools(PartnerMarketplaceEnum partnerMarketplaceEnum)
        {
            var parameters = new DynamicParameters();
            parameters.Add("PartnerMarketplaceID", (int)partnerMarketplaceEnum);

            return Database.Query<PartnerMarketplacePools>("PartnerMarketplacePoolsGetByMarketplaceID", parameters,logger);
        }

        /// <summary>
        /// Pool ID and InstallID come from the pool object itself, not from the injected install.
        /// </summary>
        public void UpdateMarketplacePools(PartnerMarketplacePools partnerMarketplacePools)
        {
            var parameters = new DynamicParameters();
            parameters.Add("CurrentRequestID", partnerMarketplacePools.CurrentRequestID);
            parameters.Add("PartnerMarketplacePoolID", partnerMarketplacePools.PartnerMarketplacePoolID);
            parameters.Add("InstallID", partnerMarketplacePools.InstallID);

            Database.Execute("PartnerMarketplacePoolsUpdate", parameters,logger, 180);
        }

        /// <summary>
        /// Returns the procedure's scalar result, as an int, for pools tied to currentRequestId in
        /// the given install.
        /// </summary>
        public int GetPoolsByCurrentRequestID(long installID, int currentRequestId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installID);
            parameters.Add("CurrentRequestId", currentRequestId);

            return Database.ExecuteScalar("PartnerMarketplacePoolsGetByCurrentRequestID", parameters,logger);
        }

        /// <summary>
        /// Matches on the external job ID alone, with no install filter.
        /// </summary>
        public PartnerMarketplacePools GetPool(string jobID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("externalJobID", jobID);

            return Database.QueryFirstOrDefault<PartnerMarketplacePools>("PartnerMarketplacePoolsGetByExternalJobID", parameters,logger, CommandType.StoredProcedure);
        }
        public List<PartnerMarketplace> PartnerMarketplaceGet()
        {
            var parameters = new DynamicParameters();

            return Database.Query<PartnerMarketplace>("PartnerMarketplaceGet", parameters,logger);
        }

        /// <summary>
        /// Returns the full marketplace list, read again after the insert, rather than only the new
        /// row.
        /// </summary>
        public List<PartnerMarketplace> PartnerMarketplaceInsert(PartnerMarketplace partnerMarketplace)
        {
            var parameters = new DynamicParameters();
            parameters.Add("Name", partnerMarketplace.Name);

            Database.Execute("PartnerMarketplaceInsert", parameters,logger, 180);
            return PartnerMarketplaceGet();
        }
    }
}
