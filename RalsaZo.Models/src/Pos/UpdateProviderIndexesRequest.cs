/*
 * Sends one install's operations and PDV data to update provider indexes.
 */
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class UpdateProviderIndexesRequest
    {
        public int InstallID { get; set; }
        public List<Operation> SyncOperations { get; set; }
        public Pdv PosData { get; set; }
    }
}
