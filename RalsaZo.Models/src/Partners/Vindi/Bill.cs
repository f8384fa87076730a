/*
 * Describes one bill: its amount, installments, status, URL and date strings, plus its items,
 * charges, subscription, payment profile and customer id.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Vindi
{
    public class Bill
    {
        /// <summary>
        /// id, amount and installments are nullable, so null marks them as unset; customer_id is a
        /// plain int and defaults to 0.
        /// </summary>
        public int? id { get; set; }
        public string code { get; set; }
        public decimal? amount { get; set; }
        public int? installments { get; set; }
        public string status { get; set; }
        public string url { get; set; }
        /// <summary>
        /// The date fields are kept as strings and are not parsed here.
        /// </summary>
        public string due_at { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public List<BillItem> bill_items { get; set; }
        public List<Charge> charges { get; set; }
        public Subscription subscription { get; set; }
        public PaymentProfile payment_profile { get; set; }
        public int customer_id { get; set; }
        public string payment_method_code { get; set; }
    }
}
