/*
 * Summarises ad activity as today and all-time pairs of impressions, clicks, cost, CTR,
 * conversions and conversion value, plus the active campaign count, total campaign credit and
 * lists of campaigns and payments.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsDashboard
    {
        public int ActiveCampaigns { get; set; }
        public long ImpressionsToday { get; set; }
        public long TotalImpressions { get; set; }
        public long ClicksToday { get; set; }
        public long TotalClicks { get; set; }
        public decimal CostToday { get; set; }
        public decimal TotalCost { get; set; }
        public decimal CTRToday { get; set; }
        public decimal TotalCTR { get; set; }
        public decimal ConversionsToday { get; set; }
        public decimal TotalConversion { get; set; }
        public decimal ConversionValueToday { get; set; }
        public decimal TotalConversionValue { get; set; }
        public decimal TotalCampaignCredit { get; set; }
        /// <summary>
        /// Campaigns and Payments are not initialised here, so they stay null until filled.
        /// </summary>
        public List<GoogleAdwordsCampaign> Campaigns { get; set; }
        public List<GoogleAdwordsPayment> Payments { get; set; }
    }
}
