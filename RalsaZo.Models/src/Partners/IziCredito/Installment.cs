/*
 * Describes one installment option in a promotions reply. Id, Total, Price, Term and Rate bind by
 * name, while both dates stay as the strings received.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.IziCredito
{
    public class Installment
    {
        public int Id { get; set; }
        public decimal Total { get; set; }
        public decimal Price { get; set; }
        public int Term { get; set; }
        public double Rate { get; set; }
        [JsonProperty("first_payment_date")]
        public string FirstPaymentDate { get; set; }
        [JsonProperty("disbursement_date")]
        public string DisbursementDate { get; set; }
    }
}
