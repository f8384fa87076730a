/*
 * Sale order statuses numbered from 1, so 0 names no member.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public enum B2cSaleOrderStatusEnum
    {
        Cancelado = 1,
        Enviado = 2,
        Delivered = 3,
    }
}
