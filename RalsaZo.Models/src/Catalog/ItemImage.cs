/*
 * Stores an image's image, thumb, zoom and original URL strings, plus flags for where it shows:
 * main, featured, marketplace or spotlight.
 */
namespace RalsaZo.Models.Catalog
{
    public class ItemImage
    {
        public int ItemID { get; set; }
        public int ImageID { get; set; }
        public string Image { get; set; }
        public string Thumb { get; set; }
        public string Zoom { get; set; }
        public bool InMain { get; set; }
        public bool InFeatured { get; set; }
        public bool InMarketplace { get; set; }
        public string OriginalUrlImage { get; set; }
        public bool InSpotlight { get; set; }
        public string Spotlight { get; set; }
    }
}
