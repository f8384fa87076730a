/*
 * Plain data record that ties a tag ID to an item ID, with a name.
 */
namespace RalsaZo.Models.Sync
{
    public class CombinedItemTag
    {
        public int CombinedItemTagID { get; set; }

        public int TagID { get; set; }

        public int ItemID { get; set; }

        public string Name { get; set; }
    }
}
