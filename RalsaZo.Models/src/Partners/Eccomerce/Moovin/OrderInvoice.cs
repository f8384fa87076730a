/*
 * Holds the invoice data of one order: its number and series, the issue date, the Danfe text and
 * the XML download link, exposed through IOrderInvoice.
 */
using System;

namespace RalsaZo.Models.Partners.Eccomerce.Moovin
{
    public class OrderInvoice : IOrderInvoice
    {
        public int OrderID { get; set; }
        public long InvoiceNumber { get; set; }
        public string InvoiceSerie { get; set; }
        public DateTime IssueDate { get; set; }
        public string Danfe { get; set; }
        public string XmlDownloadUrl { get; set; }


        public OrderInvoice()
        {

        }
    }
}
