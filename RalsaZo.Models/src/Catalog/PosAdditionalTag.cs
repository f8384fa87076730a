/*
 * Names a tag by TagID under its own PosAdditionalTagID key.
 */
namespace RalsaZo.Models.Catalog
{
    public class PosAdditionalTag
    {
        public int PosAdditionalTagID { get; set; }
        public int TagID { get; set; }
        public string Name { get; set; }
    }
}
