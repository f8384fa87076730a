/*
 * Links a campaign and a campaign target to one message id and its list of status entries.
 */
namespace RalsaZo.Models.Partners
{
    using System.Collections.Generic;

    public class ZenviaCampaignMessage
    {
        public int ID { get; set; }

        public int CampaignID { get; set; }

        public int CampaignTargetID { get; set; }

        public List<ZenviaMessageStatus> Status { get; set; }
    }
}
