/*
 * Holds one billet line for a report: the client, due and received dates, value, received and
 * balance amounts, description and partner.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class MiniBillet
    {
        public string ClientName { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime? ReceivedAt { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// BalanceValue is stored as given and is not derived here from Value and ReceivedValue.
        /// </summary>
        public decimal ReceivedValue { get; set; }
        public decimal BalanceValue { get; set; }
        public string Description { get; set; }
        public string PartnerName { get; set; }
    }
}
