/*
 * Plain data record for a reason: type, name, install ID, active, open-text and predefined flags,
 * and an optional last-change time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class BarTabChangeReason
    {
        public string ID { get; set; }

        public int TypeID { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public bool IsOpenText { get; set; }

        public int InstallID { get; set; }

        public DateTime? LastChange { get; set; }

        public bool IsPredefined { get; set; }
    }
}
