/*
 * Per-profile, per-page permission record whose visible, insert, update, delete and offline rights
 * are each stored as int flags.
 */
namespace RalsaZo.Models.Security
{
    public class PagePermission
    {
        public int ProfileID { get; set; }

        public int PageID { get; set; }

        public int VisibleFlag { get; set; }

        public int InsertFlag { get; set; }

        public int UpdateFlag { get; set; }

        public int DeleteFlag { get; set; }

        public int OfflineFlag { get; set; }
    }
}
