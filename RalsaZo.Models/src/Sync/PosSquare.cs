/*
 * A named POS square for an installation, with an int Active flag, a LastChange time and a
 * nullable SyncDate.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class PosSquare
    {
        public int ID { get; set; }
        public int InstallID { get; set; }
        public string Name { get; set; }
        public int Active { get; set; }
        public DateTime LastChange { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
