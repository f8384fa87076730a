/*
 * Holds data on a referenced invoice: mailing and order numbers, access key, model, serie,
 * document number, dates, tax bases and values, totals, CFOP, weight, SUFRAMA PIN and document
 * types.
 */
namespace RalsaZo.Models.Fiscal
{
    public class RefInvoiceInformation
    {
        public int RefInvoiceInformationID { get; set; }

        public string MailingNumber { get; set; }

        public string OrderNumber { get; set; }

        public string RefAccessKey { get; set; }

        /// <summary>
        /// Model, dates and type IDs are nullable, so each can be absent.
        /// </summary>
        public int? RefInvoiceModelID { get; set; }

        public string RefInvoiceSerie { get; set; }

        /// <summary>
        /// Serie and document number are strings.
        /// </summary>
        public string RefDocNumber { get; set; }

        public System.DateTime? RefInvoiceDate { get; set; }

        /// <summary>
        /// The tax amounts and totals are nullable doubles, so null means no value, distinct from
        /// zero.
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

        public System.DateTime? RefExpectedDeliveryDate { get; set; }

        public int? RefDocumentTypeID { get; set; }

        public string RefDocumentDescription { get; set; }

        public int? RefInvoiceTypeID { get; set; }
    }
}
