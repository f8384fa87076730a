/*
 * Names a tag by TagID under its own PosCombinedTagID key.
 */
namespace RalsaZo.Models.Catalog
{
    public class PosCombinedTag
    {
        public int PosCombinedTagID { get; set; }
        public int TagID { get; set; }
        public string Name { get; set; }
    }
}
