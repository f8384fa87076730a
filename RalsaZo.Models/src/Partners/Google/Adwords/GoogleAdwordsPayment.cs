/*
 * Records one payment for a campaign order: order id, name, method, value and credit, a payment
 * link, creation date, optional payment date and a status reused from the store transaction enum.
 */
using RalsaZo.Models.UpStore;
using System;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsPayment
    {
        public int OrderID { get; set; }
        public string Name { get; set; }
        public GoogleAdwordsPaymentType PaymentMethod { get; set; }
        public decimal Value { get; set; }
        public decimal Credit { get; set; }
        public string PaymentLink { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// PaymentDate may be null while Date always holds a value.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public string StatusDescription { get; set; }
        public UpStoreTransactionStatusEnum Status { get; set; }
        public long CampaignID { get; set; }
    }
}
