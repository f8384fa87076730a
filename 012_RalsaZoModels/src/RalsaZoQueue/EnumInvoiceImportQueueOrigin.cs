namespace RalsaZo.Models.RalsaZoQueue
{
    public enum EnumInvoiceImportQueueOrigin
    {
        /// <summary>
        /// XmlToSaleOrder is 0 and so the default.
        /// </summary>
        XmlToSaleOrder = 0,
        XmlToInvoice = 1
    }
}
