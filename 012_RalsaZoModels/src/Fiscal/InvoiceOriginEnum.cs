namespace RalsaZo.Models.Fiscal
{
    public enum InvoiceOriginEnum
    {
        /// <summary>
        /// Value 4 is skipped.
        /// </summary>
        SaleOrder = 1,
        Coupon = 2,
        Invoice = 3,
        Purchase = 5,
        WorkOrder = 6
    }
}
