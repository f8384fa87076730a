/*
 * Plain data record for a tag attached to a combo item, with active and extra flags.
 */
namespace RalsaZo.Models.Sync
{
    public class ComboItemTag
    {
        public string ID { get; set; }

        public int ComboItemTagID { get; set; }

        public int ComboItemID { get; set; }

        public int TagID { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public bool IsExtra { get; set; }
    }
}
