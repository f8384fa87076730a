/*
 * Plain data record for one CEST entry: numeric ID, code string, description and change time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class CEST
    {
        public long ID { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public DateTime LastChange { get; set; }
    }
}
