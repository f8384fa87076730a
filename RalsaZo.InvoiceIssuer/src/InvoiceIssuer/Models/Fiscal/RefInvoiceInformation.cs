/*
 * Describes a referenced document: its access key, model, series, number and date, plus its tax
 * bases, totals, weight and related codes. It has no behaviour.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class RefInvoiceInformation
    {
        public int RefInvoiceInformationID { get; set; }
        public string MailingNumber { get; set; }
        public string OrderNumber { get; set; }
        public string RefAccessKey { get; set; }
        public int? RefInvoiceModelID { get; set; }
        public string RefInvoiceSerie { get; set; }
        public string RefDocNumber { get; set; }
        public DateTime? RefInvoiceDate { get; set; }  
        /// <summary>
        /// The amounts here are nullable doubles, unlike Item's decimals, so absent values stay
        /// null and any arithmetic on them uses binary floating point.
        /// </summary>
        public double? ICMSCalculationBase { get; set; }
        public double? ICMSValue { get; set; }
        public double? ICMSSTCalculationBase { get; set; }
        public double? ICMSSTValue { get; set; }
        public double? TotalProductsValue { get; set; }
        public double? InvoiceTotalValue { get; set; }
        public string CFOPIncidence { get; set; }
        public double? TotalWeight { get; set; }
        public string PINSuframa { get; set; }
        /// <summary>
        /// Both dates are nullable, so a reference with no date keeps null instead of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? RefExpectedDeliveryDate { get; set; }
        public int? RefDocumentTypeID { get; set; }
        public string RefDocumentDescription { get; set; }
        public int? RefInvoiceTypeID { get; set; }
    }
}
