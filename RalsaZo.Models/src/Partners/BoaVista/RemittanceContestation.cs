/*
 * Carries one contestation of an invoice: its type, date, occurrence code and description, and the
 * justification text.
 */
using Ardalis.SmartEnum;
using System;

namespace RalsaZo.Models.Partners.BoaVista
{
    public class RemittanceContestation
    {
        public long ContestationID { get; set; }
        public string Document { get; set; }
        public int InvoiceID { get; set; }
        public string ContestationType { get; set; }
        /// <summary>
        /// Nullable, so a contestation may carry no date.
        /// </summary>
        public DateTime? ContestationDate { get; set; }
        public int ContestationCode { get; set; }
        /// <summary>
        /// Field description is a NVARCHAR(20)
        /// </summary>
        public string Ocurrency { get; set; }
        public string Justification { get; set; }
    }
}
