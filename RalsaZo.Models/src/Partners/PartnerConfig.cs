/*
 * Partner entry naming a partner and its type, with a Name and a JSON configuration string.
 */
namespace RalsaZo.Models.Partners
{
    public class PartnerConfig
    {
        public PartnersEnum PartnerID { get; set; }
        public PartnersTypeEnum PartnerTypeID { get;set; }
        public string Name { get; set; }
        public virtual string ConfigJson { get; set; }
    }
}
