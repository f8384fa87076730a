/*
 * One row of a paged invoice-disagreement list: the invoice's access key, number, series, model,
 * issue date, justification, disagreement and send status, and the link to its stored XML.
 */
using System;

namespace RalsaZo.DataAccess.Fiscal
{
    public class InvoiceDisagreementPagedListRecord
    {
        public int InvoiceDisagreementID { get; set; }
        public string AccessKey { get; set; }
        public int InvoiceNumber { get; set; }
        public string InvoiceSerie { get; set; }
        public string Justification { get; set; }
        public DateTime? IssueDate { get; set; }
        public string DisagreementStatus { get; set; }
        public int SendStatusID { get; set; }
        public int InvoiceModel { get; set; }
        public string XmlUrl { get; set; }
    }
}
