/*
 * Order origins numbered 1 to 6; None is 6, not 0, so an unset field matches no member.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.ZapSign
{
    public enum OrderOriginEnum
    {
        SaleOrder = 1, 
        Coupon = 2 ,
        PurchaseOrder = 3,
        PurchaseBudget = 4,
        SaleBudget = 5,
        None = 6,
    }
}
