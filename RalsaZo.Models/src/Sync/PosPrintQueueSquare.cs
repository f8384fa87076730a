/*
 * Links a POS square to a print queue. It repeats both names and carries its own main, copy and
 * contingency queue targets, print quantity and int Active flag. LastChange and a nullable
 * SyncDate follow the same pattern as PosPrintQueue and PosSquare.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class PosPrintQueueSquare
    {
        public int ID { get; set; }
        public int InstallID { get; set; }
        public int PosSquareID { get; set; }
        public string PosSquareName { get; set; }
        public int PosPrintQueueID { get; set; }
        public string PosPrintQueueName { get; set; }
        public string PrintQueue { get; set; }
        public string PrintQueueCopy { get; set; }
        public string PrintQueueContingency { get; set; }
        public int PrintQuantity { get; set; }
        public int Active { get; set; }
        public DateTime LastChange { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
