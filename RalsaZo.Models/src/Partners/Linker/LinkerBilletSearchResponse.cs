/*
 * One billet as listed by a Linker search, with payment, fine, interest, discount, cancellation
 * and protest terms.
 */
using RalsaZo.Models.Partners.Linker.Enums;

namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerBilletSearchResponse
    {
        public int id { get; set; }

        public string id_linker { get; set; }

        /// <summary>
        /// Typed as the enum directly, so FromString's UNKNOWN fallback is not applied when this is
        /// filled.
        /// </summary>
        public BilletStatusEnum status { get; set; }
        public string billet_type { get; set; }
        public string billet_due_date { get; set; }
        public string billet_payment_date { get; set; }
        /// <summary>
        /// The original value is a string while the paid value is a nullable decimal, so comparing
        /// them needs parsing.
        /// </summary>
        public string billet_original_value { get; set; }
        public decimal? billet_paid_value { get; set; }
        public decimal? billet_contestation_days { get; set; }
        public string billet_barcode { get; set; }
        public string billet_transaction_code { get; set; }
        public string fine_type { get; set; }
        public string fine_date { get; set; }
        public string number { get; set; }
        public string interest_type { get; set; }
        public string interest_date { get; set; }
        public decimal? interest_value { get; set; }
        public string discount_type { get; set; }
        public string discount_date { get; set; }
        public decimal? discount_value { get; set; }
        public string acceptance { get; set; }
        public string automatic_cancellation { get; set; }
        /// <summary>
        /// Nullable day counts let a billet omit cancellation or protest periods.
        /// </summary>
        public int? automatic_cancellation_days { get; set; }
        public string protest { get; set; }
        public int? protest_days { get; set; }
        /// <summary>
        /// A plain bool, so a missing value reads as false.
        /// </summary>
        public bool email_notification { get; set; }
        public string billet_description { get; set; }
    }
}
