/*
 * Pairs an InstallID with a pending date for partner transactions.
 */
using System;

namespace RalsaZo.Models.Partners
{
    public class PartnerTransactionPendingInstallDate
    {
        public int InstallID { get; set; }
        public DateTime PendingDate { get; set; }
    }
}
