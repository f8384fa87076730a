/*
 * Models one ad campaign: id, name, dates, status and type, budget and bidding settings,
 * locations, ad groups, report totals and the order payment. The constructor creates empty
 * Locations and AdGroups lists so callers can add to them at once; other reference members start
 * null.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsCampaign
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// A null EndDate leaves the campaign without an end date, while StartDate always holds a
        /// value.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public GoogleAdwordsCampaignStatus Status { get; set; }

        public GoogleAdwordsCampaignType CampaignType { get; set; }

        public GoogleAdwordsCampaignSubType CampaignSubType { get; set; }

        public GoogleAdwordsBudget Budget { get; set; }

        public GoogleAdwordsBiddingStrategyConfiguration BiddingStrategyConfiguration { get; set; }

        public List<GoogleAdwordsLocation> Locations { get; set; }

        public List<GoogleAdwordsAdGroup> AdGroups { get; set; }

        /// <summary>
        /// These totals are nullable, so a missing figure stays distinct from a real zero.
        /// </summary>
        public long? TotalImpressions { get; set; }

        public long? TotalClicks { get; set; }

        public decimal? TotalCampaignCost { get; set; }

        public decimal? AverageCTR { get; set; }

        public DateTime? LastCampaignReportDate { get; set; }

        public CampaignOrderPayment CampaignOrderPayment { get; set; }

        public GoogleAdwordsCampaign() {

            // Unless a caller or serializer later assigns null, both lists are empty rather than
            // null.
            this.AdGroups = new List<GoogleAdwordsAdGroup>();
            this.Locations = new List<GoogleAdwordsLocation>();

        }
    }
}
