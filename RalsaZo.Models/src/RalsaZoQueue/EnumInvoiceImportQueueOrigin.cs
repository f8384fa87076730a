/*
 * Invoice import queue origins numbered 0 to 4; XmlToSaleOrder is 0 and the default.
 */
namespace RalsaZo.Models.RalsaZoQueue
{
    public enum EnumInvoiceImportQueueOrigin
    {
        XmlToSaleOrder = 0,
        XmlToInvoice = 1,
        EmailInvoiceAdded = 2,
        SaleOrderXMLImportFeature = 3,
        XML = 4,
    }
}
