/*
 * Email content tied to one discount campaign: subject, title, message and description texts, an
 * image URL, colors, and a button's text, color and link.
 */
namespace RalsaZo.Models.Catalog
{
    public class DiscountCampaignEmail
    {
        public int DiscountCampaignEmailID { get; set; }
        public int DiscountCampaignID { get; set; }
        public string EmailColor { get; set; }
        public string EmailColorButton { get; set; }
        public string EmailDescription { get; set; }
        public string EmailLinkButton { get; set; }
        public string EmailMessage { get; set; }
        public string EmailSubject { get; set; }
        public string EmailTextButton { get; set; }
        public string EmailTitle { get; set; }
        public string EmailUrlImage { get; set; }
    }
}
