using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;

namespace RalsaZo.Business.Pos
{
    public class PosCouponBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosCouponBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Saves the coupon: a CouponID of zero inserts it (the insert sets the new ID), any other
        /// updates it. Returns the same coupon.
        /// </summary>
        public Coupon Save(Coupon coupon)
        {
            var posCouponDataAccess = new PosCouponDataAccess(this.installAttributes, this.logger);
            if (coupon.CouponID == 0)
                posCouponDataAccess.Insert(coupon);
            else
                posCouponDataAccess.Update(coupon);
            return coupon;
        }
    }
}
