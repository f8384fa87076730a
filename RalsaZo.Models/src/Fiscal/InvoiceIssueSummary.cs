/*
 * Flat, mutable snapshot with no behavior that gathers identifiers, company address fields,
 * protocol and QR values, boolean flags and optional codes in one object. Issued, Canceled,
 * Processing and Denied are independent properties, so nothing here stops several from being true
 * at once; callers decide how to combine them.
 */
using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceIssueSummary
    {
        public int InvoiceID { get; set; }
        public long InvoiceNumber { get; set; }
        public string InvoiceSerie { get; set; }
        public int InvoiceModel { get; set; }
        public DateTime IssueDate { get; set; }
        public string CompanyOfficialName { get; set; }
        public string CompanyCnpj { get; set; }
        public string CompanyStreetName { get; set; }
        public string CompanyStreetNumber { get; set; }
        public string CompanyAddressComplement { get; set; }
        public string CompanyQuarter { get; set; }
        public string CompanyZipCode { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyStateUF { get; set; }
        public string Protocol { get; set; }
        public string CancelProtocol { get; set; }
        public string QRCode { get; set; }
        public string QRCodeUrl { get; set; }
        public bool Issued { get; set; }
        public bool Canceled { get; set; }
        public bool Processing { get; set; }
        public bool Denied { get; set; }
        public bool HasTriedToIssue { get; set; }
        public bool HasSourceBeenCanceled { get; set; }
        public string Danfe { get; set; }
        /// <summary>
        /// Non-nullable, so when never assigned it holds DateTime.MinValue, and that default cannot
        /// be told apart from a real date without checking another field.
        /// </summary>
        public DateTime CancelDate { get; set; }
        public string DanfeBarCode { get; set; }
        public string AdditionalInformation { get; set; }
        public string AdditionalInformationTax { get; set; }
        public int? ConsumerPresenceCode { get; set; }
        public int? IntermediaryCode { get; set; }
        public string IntermediaryCNPJ { get; set; }
        public string IntermediaryIdentification { get; set; }
        public int CorrectionSequence { get; set; }
        public int CfopDefaultId { get; set; }
        public string ReturnAccessKey { get; set; }
        /// <summary>
        /// IsImported and InHomologation are nullable bools with three states, where null differs
        /// from false, while IsExterior is a plain bool that defaults to false.
        /// </summary>
        public bool? IsImported { get; set; }
        public int? ShippingTypeID { get; set; }
        public DateTime? ContingencyDate { get; set; }
        public bool IsExterior { get; set; }
        public bool? InHomologation { get; set; }
    }
}
