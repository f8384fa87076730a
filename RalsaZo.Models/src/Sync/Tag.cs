/*
 * Plain data record for a tag with its own IDs, plus an item tag ID, item ID, active flag and
 * external code.
 */
namespace RalsaZo.Models.Sync
{
    public class Tag
    {
        public string ID { get; set; }

        public int TagID { get; set; }

        public string Name { get; set; }

        public int ItemTagID { get; set; }

        public int ItemID { get; set; }

        public bool IsActive { get; set; }
        public string ExternalCode { get; set; }
    }
}
