/*
 * Order origins 1 to 3, matching the first three names and values of ZapSign's OrderOriginEnum.
 */
namespace RalsaZo.Models.TEF
{
    public enum OrderOriginEnum
    {
        SaleOrder = 1,

        Coupon = 2,

        PurchaseOrder = 3
    }
}
