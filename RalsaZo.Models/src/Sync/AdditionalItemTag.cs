/*
 * Plain data record that links a tag ID to an item ID and carries a name.
 */
namespace RalsaZo.Models.Sync
{
    public class AdditionalItemTag
    {
        public int AdditionalItemTagID { get; set; }

        public int TagID { get; set; }

        public int ItemID { get; set; }

        public string Name { get; set; }
    }
}
