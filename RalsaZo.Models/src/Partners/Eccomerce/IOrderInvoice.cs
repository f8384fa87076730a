/*
 * Describes the invoice data attached to an order: its number, series, issue date, Danfe value and
 * XML download URL.
 */
using System;

namespace RalsaZo.Models.Partners.Eccomerce
{
    public interface IOrderInvoice
    {
        int OrderID { get; set; }

        long InvoiceNumber { get; set; }

        string InvoiceSerie { get; set; }

        DateTime IssueDate { get; set; }

        string Danfe { get; set; }

        string XmlDownloadUrl { get; set; }
    }
}
