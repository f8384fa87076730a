/*
 * Holds an order invoice payload whose lowercase properties map directly to JSON fields through
 * Newtonsoft.Json. The invoice kind is kept both as a serialized string and as a typed enum.
 * Setting either form updates the other, so callers may use whichever is convenient.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSaleOrderInvoiceRequest
    {
        private string _type;
        private InvoiceType _invoiceType;
        public string type 
        { 
            get { return _type; }
            set 
            {
                _type = value;

                // Only the exact, case-sensitive strings "Output" and "Input" change the enum. Any
                // other value, including null, still replaces the string but leaves the enum at
                // its previous value.
                switch (_type)
                {
                    case "Output":
                        _invoiceType = InvoiceType.Output;
                        break;
                    case "Input":
                        _invoiceType = InvoiceType.Input;
                        break;
                    default:
                        break;
                }
            }

        }

        [JsonIgnore]
        public InvoiceType InvoiceType { get { return _invoiceType; } set { _type = value.ToString(); _invoiceType = value; } }       
        public string issuanceDate { get; set; }
        public string invoiceNumber { get; set; }
        public int invoiceValue { get; set; }
        public string invoiceKey { get; set; }
        public string invoiceUrl { get; set; }
        public string embeddedInvoice { get; set; }
        public string courier { get; set; }
        public string trackingNumber { get; set; }
        public string trackingUrl { get; set; }
        public string dispatchedDate { get; set; }
        public List<VtexSaleOrderInvoiceItem> items { get; set; }
    }




}
