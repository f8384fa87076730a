/*
 * Names where a sale order comes from; Pedido, at zero, is the enum default.
 */
namespace RalsaZo.Models.Sale
{
public enum SaleOrderOriginEnum
{
    Pedido = 0,
    ECommerce = 1,
    Marketplace = 2,
    HIGHBOX = 3,
    Import = 4,
    Payfaster = 5,
    Plus = 6,
    SalesMan = 7,
}
}
