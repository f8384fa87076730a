/*
 * Records a partner menu backup with a URL, an Int64 TSControl value and a free-text backup type.
 */
using System;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsMenuBackupHistory
    {
        public int DeliveryAppsMenuBackupHistoryID { get; set; }
        public PartnersEnum Partner { get; set; }
        public String Url { get; set; }
        public Int64 TSControl { get; set; }
        public string TypeOfBackup { get; set; }
    }
}
