/*
 * Color and size variant for sync, keyed by a string ID and tied to an item by its numeric ItemID.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Grid
    {
        public string ID { get; set; }
        public int ItemID { get; set; }
        public string Color { get; set; }
        public string ColorCode { get; set; }
        public string Size { get; set; }
        public DateTime LastChange { get; set; }
    }
}
