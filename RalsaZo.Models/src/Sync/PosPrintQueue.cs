/*
 * Print queue for an installation, with main, copy and contingency queue names, the quantity to
 * print and an Active flag stored as an int. LastChange and the nullable SyncDate track changes
 * against synchronization.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class PosPrintQueue
    {
        public int ID { get; set; }
        public int InstallID { get; set; }
        public string Name { get; set; }
        public string PrintQueue { get; set; }
        public string PrintQueueCopy { get; set; }
        public string PrintQueueContingency { get; set; }
        public int PrintQuantity { get; set; }
        public int Active { get; set; }
        public DateTime LastChange { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
