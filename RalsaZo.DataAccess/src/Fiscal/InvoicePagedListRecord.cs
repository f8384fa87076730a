/*
 * Public flat record for one row of a paged invoice listing. It carries the invoice's number,
 * serie, model and origin, the client with person type and CPF or CNPJ, the total, and flags for
 * issued, canceled and denied. For the invoice itself, its cancellation and its correction it
 * holds the XML and a URL to it, plus a protocol with its own XML and URL. SendStatusID,
 * ContingencyDate, CorrectionSequence, IsImported and InHomologation can hold null.
 */
using RalsaZo.Models.Person;
using System;

namespace RalsaZo.DataAccess.Fiscal
{
    public class InvoicePagedListRecord
    {
        public int InvoiceID { get; set; }
        /// <summary>
        /// Long here, while the manifest record keeps InvoiceNumber as int.
        /// </summary>
        public long InvoiceNumber { get; set; }
        /// <summary>
        /// A string here, unlike the int InvoiceSerie of the manifest record.
        /// </summary>
        public string InvoiceSerie { get; set; }
        public int OriginID { get; set; }
        public int InvoiceModel { get; set; }
        public string OriginName { get; set; }
        public DateTime IssueDate { get; set; }
        public int ClientID { get; set; }
        public string OfficialName { get; set; }
        public string Cpf { get; set; }
        public string Cnpj { get; set; }
        public PersonEntityTypesEnum ClientPersonType { get; set; }
        /// <summary>
        /// Held as double, not decimal.
        /// </summary>
        public double Total { get; set; }
        public DateTime CorrectionDate { get; set; }
        public bool Issued { get; set; }
        public bool Canceled { get; set; }
        public bool Denied { get; set; }
        public int? SendStatusID { get; set; }
        public int OriginKey { get; set; }
        public DateTime? ContingencyDate { get; set; }
        public string Danfe { get; set; }
        public string QRCode { get; set; }
        public string Xml { get; set; }
        public string XmlUrl { get; set; }
        public string CancelXml { get; set; }
        public string CancelXmlUrl { get; set; }
        public string Protocol { get; set; }
        public string ProtocolXml { get; set; }
        public string ProtocolXmlUrl { get; set; }
        public string CancelProtocol { get; set; }
        public string CancelProtocolXml { get; set; }
        public string CancelProtocolXmlUrl { get; set; }
        public string CorrectionProtocol { get; set; }
        public string CorrectionProtocolXml { get; set; }
        public string CorrectionProtocolXmlUrl { get; set; }
        public string CorrectionXml { get; set; }
        public string CorrectionXmlUrl { get; set; }
        public int? CorrectionSequence { get; set; }
        public int StateCode { get; set; }
        public bool InNfce { get; set; }
        public bool InCfe { get; set; }
        /// <summary>
        /// IsImported and InHomologation are nullable, so a row can leave them unknown rather than
        /// false.
        /// </summary>
        public bool? IsImported { get; set; }
        public string CompanyFatStateUF { get; set; }
        public bool? InHomologation { get; set; }
    }
}
