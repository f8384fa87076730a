/*
 * Describes one invoice manifest: the invoice and order it belongs to, tax-authority codes,
 * protocol and status, the current manifest sequence, the XML and its URL, and invoice summary
 * data.
 */
#region Usings

using System;

#endregion

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceManifest
    {
        #region Properties

        public int InvoiceManifestID { get; set; }

        /// <summary>
        /// InvoiceID and OrderID are both nullable, so a manifest can exist without either link.
        /// </summary>
        public int? InvoiceID { get; set; }

        public int? OrderID { get; set; }

        public int? SendStatusID { get; set; }

        public int StateCode { get; set; }

        public string StateUf { get; set; }

        public string Cnpj { get; set; }

        public string Protocol { get; set; }

        public int ManifestTypeID { get; set; }

        /// <summary>
        /// A plain bool, so false is also what an unset record reads as.
        /// </summary>
        public bool CanIssueNewManifest { get; set; }

        public string Justification { get; set; }

        public int InvoiceModel { get; set; }

        public int CityCode { get; set; }

        /// <summary>
        /// An int counter; nothing here raises it, so callers update it themselves when they issue
        /// a manifest.
        /// </summary>
        public int CurrentManifestSequence { get; set; }

        public string Xml { get; set; }

        public string XmlUrl { get; set; }

        public int InvoiceNumber { get; set; }

        public int InvoiceSerie { get; set; }

        /// <summary>
        /// A double, unlike the decimal amounts in the financial models.
        /// </summary>
        public double InvoiceValue { get; set; }

        public string Danfe { get; set; }

        /// <summary>
        /// IssueDate is non-nullable and defaults to DateTime.MinValue, while LastManifestDate is
        /// nullable and stays null until a manifest is recorded.
        /// </summary>
        public DateTime IssueDate { get; set; }

        public string Status { get; set; }

        public DateTime? LastManifestDate { get; set; }

        public string SupplierName { get; set; }

        #endregion

    }
}
