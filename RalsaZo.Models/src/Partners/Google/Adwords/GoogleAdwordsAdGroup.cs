/*
 * Ad group record tied to a campaign by CampaignId, with type, status and rotation mode enums and
 * child lists of keywords, search ads, shopping ads and product partitions.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsAdGroup
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long CampaignId { get; set; }
        public GoogleAdwordsAdGroupType Type { get; set; }
        public GoogleAdwordsAdGroupStatus Status { get; set; }
        public GoogleAdwordsAdGroupRotationMode RotationMode { get; set; }
        public List<GoogleAdwordsAdKeyword> ListAdKeyword { get; set; }
        public List<GoogleAdwordsSearchAd> ListSearchAd { get; set; }
        public List<GoogleAdwordsShoppingAd> ListShoppingAd { get; set; }
        public List<GoogleAdwordsProductPartition> ListProductPartitions { get; set; }

        /// <summary>
        /// Creates empty keyword, search-ad and shopping-ad lists; ListProductPartitions is not
        /// created here and stays null until assigned, so check it before adding to it.
        /// </summary>
        public GoogleAdwordsAdGroup()
        {
            this.ListAdKeyword = new List<GoogleAdwordsAdKeyword>();
            this.ListSearchAd = new List<GoogleAdwordsSearchAd>();
            this.ListShoppingAd = new List<GoogleAdwordsShoppingAd>();
        }
    }
}
