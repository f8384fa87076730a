/*
 * ERP redirect targets; implicit values make Home 0, the default, and PurchaseOrders 1.
 */
namespace RalsaZo.Models.Common.Erp
{
    public enum RedirectTargetsEnum
    {
        Home,
        PurchaseOrders
    }
}
