/*
 * The main storefront banner: image, title, subtitle, text and link, a window from StartDate to
 * EndDate, and an active flag. It also has redirect type and name fields, with its types kept as
 * strings.
 */
using System;

namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceMainBanner
    {
        public DateTime EndDate { get; set; }
        public string Image { get; set; }
        public bool IsActive { get; set; }
        public string Link { get; set; }
        public int MainBannerID { get; set; }
        public string RedirectBannerType { get; set; }
        public string RedirectName { get; set; }
        public DateTime StartDate { get; set; }
        public string SubTitle { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }
}
