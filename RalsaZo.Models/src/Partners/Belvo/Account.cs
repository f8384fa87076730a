/*
 * Describes one account tied to a link, with its institution, creation and collection times, name,
 * type, category, currency, numbers and identifiers, and a nested balance. loan_data, credit_data,
 * bank_product_id and last_accessed_at are typed object, so their shape is left open.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.Belvo
{
    public class Account: BaseResponse
    {
        public string id { get; set; }
        public string link { get; set; }
        public Institution institution { get; set; }
        public DateTime created_at { get; set; }
        public DateTime collected_at { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string agency { get; set; }
        public string number { get; set; }
        public Balance balance { get; set; }
        public string category { get; set; }
        public string currency { get; set; }
        public Object loan_data { get; set; }
        public Object credit_data { get; set; }
        public Object bank_product_id  { get; set; }
        public string public_identification_name { get; set; }
        public string public_identification_value { get; set; }
        public Object last_accessed_at { get; set; }
        public string internal_identification { get; set; }
        public string balance_type { get; set; }
        /// <summary>
        /// Hides BaseResponse.code with a second string property of the same name.
        /// </summary>
        public string code { get; set; }
    }
}
