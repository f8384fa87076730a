namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Invoice OriginID of a sale returned by the customer (value is a guess, after InvoiceOriginEnum's last).
    /// </summary>
    public enum FiscalInvoiceInOut
    {
        BackSales = 23,
    }
}
