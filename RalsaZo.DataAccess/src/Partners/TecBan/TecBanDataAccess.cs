/*
 * Stores and looks up cash withdrawal records, each returned as a CashWithdraw mapped from a
 * single row. AddWithdrawIntention inserts a record and returns the row that the insert command
 * yields. The two lookups filter by the current install's ClientId and an internal transaction ID.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.TecBan;
using RalsaZo.Utils;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;

namespace RalsaZo.DataAccess.Partners.TecBan
{
    public class TecBanDataAccess
    {
        private readonly InstallAttributes _installAttributes;
        private readonly ILogger logger;

        public TecBanDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            _installAttributes = installAttributes;
            this.logger = logger;
        }

        public CashWithdraw AddWithdrawIntention(CashWithdraw obj)
        {
            DynamicParameters parameters = new DynamicParameters();
            // Unlike the two lookups, this method takes the install ID from obj rather than from
            // InstallAttributes. The record is therefore filed under whatever install the object
            // carries.
            parameters.Add("installId", obj.InstallID);
            parameters.Add("internalTransactionId", obj.InternalTransactionId);
            parameters.Add("amount", obj.Amount);
            parameters.Add("status", (int)obj.Status);

            return Database.QuerySingleOrDefault<CashWithdraw>("CashWithdrawInsert", parameters, logger);
        }

        public CashWithdraw GetLastTransaction(string internalTransactionId)
        {
            DynamicParameters parameters = new DynamicParameters();
            // The InstallAttributes ClientId limits the lookup to the install this instance was
            // built for.
            parameters.Add("InstallID", _installAttributes.ClientId);
            parameters.Add("InternalTransactionId", internalTransactionId);

            return Database.QuerySingleOrDefault<CashWithdraw>("CashWithdrawGetLastTransaction", parameters, logger);
        }

        public CashWithdraw Get(string internalId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", _installAttributes.ClientId);
            parameters.Add("InternalTransactionId", internalId);

            // Takes the same parameters as GetLastTransaction but runs PartnerTransactionGet
            // instead.
            return Database.QuerySingleOrDefault<CashWithdraw>("PartnerTransactionGet",
                parameters,
                logger);
        }
    }
}
