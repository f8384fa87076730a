/*
 * Describes one POS sync with install and POS IDs, a server sync date, provider name, optional
 * CFOP and platform IDs, a fiscal document flag and a state code.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class SyncDataRequest
    {
        public int InstallID { get; set; }
        public int PosID { get; set; }
        public DateTime ServerSyncDate { get; set; }
        public string ProviderName { get; set; }
        public int? CfopDefaultID { get; set; }
        public int? PlatformId { get; set; }
        public bool UseFiscalDocument { get; set; }
        public string UF { get; set; }
    }
}
