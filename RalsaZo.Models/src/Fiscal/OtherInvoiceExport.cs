/*
 * Holds one row of an other-invoice export: number, serie, status, client, total, issue date and
 * key.
 */
#region Usings

using System;

#endregion

namespace RalsaZo.Models.Fiscal
{
    public class OtherInvoiceExport
    {
        #region Properties

        public int OtherInvoiceID { get; set; }

        public long InvoiceNumber { get; set; }

        public int Serie { get; set; }

        public string Status { get; set; }

        public int ClientID { get; set; }

        /// <summary>
        /// A string here, while OtherInvoice holds a Client object, so the export carries text
        /// only.
        /// </summary>
        public string Client { get; set; }

        public decimal ValueTotal { get; set; }

        public DateTime IssueDate { get; set; }

        public string Danfe { get; set; }

        #endregion
    }
}
