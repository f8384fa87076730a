/*
 * Holds four layout color strings and a full image URL for a user's custom layout.
 */
namespace RalsaZo.Models.UpStore
{
    public class UserCustomLayout
    {
        #region Properties
        public string LayoutColor { get; set; }
        public string LayoutColor2 { get; set; }
        public string LayoutColor3 { get; set; }
        public string LayoutColor4 { get; set; }
        public string FullImageUrl { get; set; }
        #endregion
    }
}
