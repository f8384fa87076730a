/*
 * Issued billet details returned by Linker, extending LinkerBaseModel with bank, barcode,
 * beneficiary and payer fields.
 */
namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerBilletResponse : LinkerBaseModel
    {
        public string official_name { get; set; }
        public string bank { get; set; }
        public string bar_code { get; set; }
        public string id_document { get; set; }
        public string linker_number { get; set; }
        /// <summary>
        /// Dates here are plain strings; callers parse them if they need date values.
        /// </summary>
        public string issue_date { get; set; }
        public string beneficiary_name { get; set; }
        public string beneficiary_doc { get; set; }
        /// <summary>
        /// Fine, interest and value are non-nullable decimals, so a missing key leaves them at 0.
        /// </summary>
        public decimal fine_value { get; set; }
        public decimal interest_rate { get; set; }
        public string expiration_date { get; set; }
        public decimal value { get; set; }
        public string payer_name { get; set; }
        public string payer_doc { get; set; }
        public string payer_street { get; set; }
        public string payer_neighborhood { get; set; }
        public string payer_city { get; set; }
        public string payer_state { get; set; }
        public string payer_zipcode { get; set; }
        /// <summary>
        /// The barcode image is held as a string, separate from bar_code.
        /// </summary>
        public string barcode_img { get; set; }
    }
}
