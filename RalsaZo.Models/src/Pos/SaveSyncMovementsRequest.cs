/*
 * Sends one install's operation list together with its PDV data for syncing.
 */
using System.Collections.Generic;
using RalsaZo.Models.Sync;

namespace RalsaZo.Models.Pos
{
    public class SaveSyncMovementsRequest
    {
        public int InstallID { get; set; }
        public List<Operation> SyncOperations { get; set; }
        public Pdv PosData { get; set; }
    }
}
