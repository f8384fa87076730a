/*
 * Holds a VTEX brand record: id and name, display and search text, active and home-menu flags, an
 * image URL, a link id, and an optional Score that is null when absent.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexBrand
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Keywords { get; set; }
        public bool IsActive { get; set; }
        public bool MenuHome { get; set; }
        public string Title { get; set; }
        public string SiteTitle { get; set; }
        public string MetaTagDescription { get; set; }
        public string AdWordsRemarketingCode { get; set; }
        public string LomadeeCampaignCode { get; set; }
        public string ImageUrl { get; set; }
        public int? Score { get; set; }
        public string LinkId { get; set; }
    }
}
