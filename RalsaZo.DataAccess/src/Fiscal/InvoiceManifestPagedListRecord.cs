/*
 * Internal flat record for one row of a paged invoice manifest listing. It joins the manifest's
 * type, justification, sequence and send status with the invoice's number, serie, model, state,
 * city, CNPJ and XML URL, plus the date of the last manifest.
 */
using System;

namespace RalsaZo.DataAccess.Fiscal
{
    internal class InvoiceManifestPagedListRecord
    {
        public int InvoiceManifestID { get; set; }
        public int InvoiceID { get; set; }
        public int OrderID { get; set; }
        public int? SendStatusID { get; set; }
        public int StateCode { get; set; }
        public string StateUf { get; set; }
        public string Cnpj { get; set; }
        public string Protocol { get; set; }
        public int ManifestTypeID { get; set; }
        public string Justification { get; set; }
        public int InvoiceModel { get; set; }
        public int CityCode { get; set; }
        public int CurrentManifestSequence { get; set; }
        public string InvoiceXmlUrl { get; set; }
        public int InvoiceNumber { get; set; }
        public int InvoiceSerie { get; set; }
        public string Danfe { get; set; }
        public DateTime IssueDate { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Nullable, so an invoice with no manifest yet can carry no date. SendStatusID is nullable
        /// for the same reason.
        /// </summary>
        public DateTime? LastManifestDate { get; set; }
    }
}
