/*
 * Main banner kinds 1 and 2; a zero default matches neither.
 */
namespace RalsaZo.Models.Ecommerce
{
    public enum MainBannerType
    {
        BannerFeatured = 1,
        BannerPicpay = 2
    }
}
