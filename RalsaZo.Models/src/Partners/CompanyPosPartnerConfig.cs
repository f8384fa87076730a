/*
 * Holds a partner's JSON settings for one POS within an install, keyed by InstallID, PartnerID and
 * PosID, with an Active flag.
 */
namespace RalsaZo.Models.Partners
{
    public class CompanyPosPartnerConfig
    {
        public int? InstallID { get; set; }
        public PartnersEnum PartnerID { get; set; }
        public int PosID { get; set; }
        public virtual string ConfigJson { get; set; }
        public bool Active { get; set; }
    }
}
