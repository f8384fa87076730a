/*
 * Describes one transaction: amount is an int, balance is a nullable decimal and created_at is a
 * nullable DateTime. value_date stays a string whose format this class does not check.
 */
using System;
namespace RalsaZo.Models.Partners.Belvo
{
    public class Transaction
    {
        public string internal_identification { get; set; }
        public string type { get; set; }
        public string value_date { get; set; }
        public int amount { get; set; }
        public string description { get; set; }
        public string id { get; set; }
        public DateTime? created_at { get; set; }
        public decimal? balance { get; set; }
    }
}
