/*
 * Identifies an order by store id, number and local id, and carries its invoice: number, series,
 * the SaleOrderInvoiceDANFE string and the issue date.
 */
using System;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrderInvoice
    {
        public int OrderEcommerceId { get; set; }

        public string OrderNumber { get; set; }

        public int OrderAppId { get; set; }

        public string SaleOrderInvoiceNumber { get; set; }

        public string SaleOrderInvoiceSerie { get; set; }

        public string SaleOrderInvoiceDANFE { get; set; }

        public DateTime SaleOrderInvoiceIssueDate { get; set; }

    }
}
