/*
 * Describes one deal record. The order, expiry and cancel dates and the order and signature IDs
 * are nullable, so missing values stay null. The install, user and store IDs and the Win flag are
 * non-nullable and default to 0 or false.
 */
using System;
using RalsaZo.Models.Partners.RDStation.CRM;

namespace RalsaZo.Models.Partners.RDStation.CRM
{
    public class DealInfo
    {
        public string Subscription { get; set; }
        public string Url { get; set; }
        public string Deal { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public int? OrderID { get; set; }
        public int? SignatureID { get; set; }
        public long InstallID { get; set; }
        public int UserID { get; set; }
        public int UPStoreID { get; set; }
        public bool Win { get; set; }
    }
}
