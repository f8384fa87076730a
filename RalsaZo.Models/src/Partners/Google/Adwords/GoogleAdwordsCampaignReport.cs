/*
 * Pairs a campaign with its report entries; the constructor stores the given campaign as-is, null
 * included, and starts Entries empty.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsCampaignReport
    {
        public GoogleAdwordsCampaign Campaign { get; set; }
        public List<GoogleAdwordsCampaignReportEntry> Entries { get; set; }

        /// <summary>
        /// No parameterless constructor exists, so serializers that require one cannot build this
        /// type.
        /// </summary>
        public GoogleAdwordsCampaignReport(GoogleAdwordsCampaign campaign)
        {
            this.Campaign = campaign;
            this.Entries = new List<GoogleAdwordsCampaignReportEntry>();
        }
    }
}
