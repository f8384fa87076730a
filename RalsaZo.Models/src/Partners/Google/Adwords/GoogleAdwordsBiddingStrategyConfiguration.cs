/*
 * Pairs a campaign bidding strategy type with a list of bid values, each a single decimal wrapped
 * in GoogleAdwordsBid.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsBiddingStrategyConfiguration
    {
        public GoogleAdwordsCampaignBiddingStrategy BiddingStrategyType { get; set; }

        public List<GoogleAdwordsBid> Bids { get; set; }

        /// <summary>
        /// Leaves BiddingStrategyType at the enum's default value; both constructors start Bids as
        /// an empty list so bids can be added right away.
        /// </summary>
        public GoogleAdwordsBiddingStrategyConfiguration()
        {
            this.Bids = new List<GoogleAdwordsBid>();
        }

        public GoogleAdwordsBiddingStrategyConfiguration(GoogleAdwordsCampaignBiddingStrategy biddingStrategyType)
        {
            this.BiddingStrategyType = biddingStrategyType;
            this.Bids = new List<GoogleAdwordsBid>();
        }
    }

    public class GoogleAdwordsBid
    {
        public decimal Value { get; set; }
    }
}
