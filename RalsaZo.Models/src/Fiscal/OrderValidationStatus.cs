/*
 * Holds the outcome of checking an order before fiscal documents are issued, serialized to JSON
 * with Newtonsoft. Validation code in the same assembly records problems through AddError, which
 * both raises the error flag and appends to errorList, so the two stay consistent. The remaining
 * members carry the order's client, status, item counts, delivery and billing addresses, and
 * per-document-type flags, invoice ids, send statuses and protocols with nfe, nfse and nfce
 * suffixes.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are written, which is why the public fields
    /// error and errorList carry the attribute too.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OrderValidationStatus
    {
        /// <summary>
        /// Set to true by either AddError overload and never set back to false in this class, so
        /// once any error is recorded the status stays flagged.
        /// </summary>
        [JsonProperty]
        public bool error;

        [JsonProperty]
        public string currentDate { get; set; }

        internal void AddError(ErrorInfo error)
        {
            this.error = true;
            this.errorList.Add(error);
        }
        /// <summary>
        /// Because of params, a call with no arguments still sets error to true while adding
        /// nothing to errorList.
        /// </summary>
        internal void AddError(params ErrorInfo[] error)
        {
            this.error = true;
            this.errorList.AddRange(error);
        }

        [JsonProperty]
        public bool certificate_A1_enabled { get; set; }

        [JsonProperty]
        public bool certificate_A3_enabled { get; set; }

        [JsonProperty]
        public string attribute_id_nfse_target { get; set; }

        [JsonProperty]
        public int id_sale_order_status { get; set; }

        [JsonProperty]
        public int id_client { get; set; }
        [JsonProperty]
        public int qtd_products { get; set; }

        [JsonProperty]
        public int qtd_services { get; set; }

        /// <summary>
        /// Computed on every read and serialized like the other properties; it has no setter, so
        /// JSON input cannot change it. For example, 2 products and 3 services give 5.
        /// </summary>
        [JsonProperty]
        public int qtd_itens { get { return (qtd_products + qtd_services); }  }

        
        [JsonProperty]
        public bool in_use_nfs { get; set; }
      
        [JsonProperty]
        public bool in_use_nfe { get; set; }
     
        [JsonProperty]
        public bool in_use_nfce { get; set; }


      
        [JsonProperty]
        public string ds_address_delivery { get; set; }
      
        [JsonProperty]
        public string ds_complement_delivery { get; set; }
       
        [JsonProperty]
        public string ds_number_delivery { get; set; }
      
        [JsonProperty]
        public string ds_quarter_delivery { get; set; }
       
        [JsonProperty]
        public string ds_zip_code_delivery { get; set; }
      
        [JsonProperty]
        public string ds_city_delivery { get; set; }
       
        [JsonProperty]
        public string ds_state_delivery { get; set; }
       
        [JsonProperty]
        public string ds_country_delivery { get; set; }
       
        [JsonProperty]
        public int id_address_delivery { get; set; }


        
        [JsonProperty]
        public string ds_address_billing { get; set; }
      
        [JsonProperty]
        public string ds_complement_billing { get; set; }
      
        [JsonProperty]
        public string ds_number_billing { get; set; }
      
        [JsonProperty]
        public string ds_quarter_billing { get; set; }
       
        [JsonProperty]
        public string ds_zip_code_billing { get; set; }
       
        [JsonProperty]
        public string ds_city_billing { get; set; }
      
        [JsonProperty]
        public string ds_state_billing { get; set; }

        [JsonProperty]
        public string ds_country_billing { get; set; }

        [JsonProperty]
        public int id_address_billing { get; set; }

      
        /// <summary>
        /// Nullable so an order without an invoice serializes as null, unlike the plain int ids
        /// above, which default to 0.
        /// </summary>
        [JsonProperty]
        public int? id_invoice_nfe { get; set; }
       
        [JsonProperty]
        public int? id_invoice_nfse { get; set; }
     
        [JsonProperty]
        public int? id_invoice_nfce { get; set; }


      
        [JsonProperty]
        public int? id_send_status_nfe { get; set; }
       
        [JsonProperty]
        public int? id_send_status_nfse { get; set; }
       
        [JsonProperty]
        public int? id_send_status_nfce { get; set; }

     
        [JsonProperty]
        public string ds_protocol_nfe { get; set; }
      
        [JsonProperty]
        public string ds_protocol_nfse { get; set; }
     
        [JsonProperty]
        public string ds_protocol_nfce { get; set; }

        /// <summary>
        /// Created with the object so AddError can append right away; errors keep the order in
        /// which they were added.
        /// </summary>
        [JsonProperty]
        public List<ErrorInfo> errorList = new List<ErrorInfo>();


    }
}
