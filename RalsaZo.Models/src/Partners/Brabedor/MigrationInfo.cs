/*
 * Migration label and optional date for one installation, keyed by InstallID; MigrationDate is
 * null when no date is set.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public class MigrationInfo
    {
        public int InstallID { get; set; }
        public string Migration { get; set; }
        public DateTime? MigrationDate { get; set; }
    }
}
