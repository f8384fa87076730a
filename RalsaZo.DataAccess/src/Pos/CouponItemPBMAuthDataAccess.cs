/*
 * Links a coupon item to a stored PBM authorization by inserting the pair of IDs under the current
 * install's ClientId.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Pos
{
    public class CouponItemPBMAuthDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CouponItemPBMAuthDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void Insert(CouponItemPBMAuth couponItemPBMAuth)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("couponItemID", couponItemPBMAuth.CouponItemID);
            // PBMAuthBdID is the value PBMAuthDataAccess.Insert writes back after its own insert.
            // That call must run first, or this sends whatever the property held before.
            parameters.Add("pbmAuthBdID", couponItemPBMAuth.PBMAuthBdID);

            Database.Execute(DatabaseEnum.RalsaZo, "CouponItemPBMAuthInsert", parameters, this.logger, 180);

        }
    }
}
