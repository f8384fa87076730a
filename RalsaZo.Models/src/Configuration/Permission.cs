/*
 * Gives one profile view, insert, delete and update rights on one page, each as a separate flag,
 * plus an IsMaster flag.
 */
using RalsaZo.Models.Location;

namespace RalsaZo.Models.Configuration
{
    public class Permission
    {
        public int PermissionID { get; set; }
        public int ProfileID { get; set; }
        public int PageID { get; set; }
        public bool CanView { get; set; }
        public bool CanInsert { get; set; }
        public bool CanDelete { get; set; }
        public bool CanUpdate { get; set; }
        public bool IsMaster { get; set; }
    }
}
