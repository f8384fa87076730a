/*
 * Binds one partner to one install, with its settings and credentials kept as raw JSON strings,
 * the PartnerConfig entry it refers to, and a list of per-POS configurations.
 */
namespace RalsaZo.Models.Partners
{
    public class CompanyPartnerConfig
    {
        public int? InstallID { get; set; }
        public PartnersEnum PartnerID { get; set; }
        public PartnersTypeEnum PartnerTypeID { get; set; }
        public virtual string ConfigJson { get; set; }
        public string CredentialJson { get; set; }
        public bool Active { get; set; }

        public PartnerConfig PartnerConfig { get; set; }
        public System.Collections.Generic.List<CompanyPosPartnerConfig> CompanyPosPartnerConfigList { get; set; }
    }
}
