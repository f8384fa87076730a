/*
 * Sends a deliveryman list and its related operations for one install.
 */
using System.Collections.Generic;
using RalsaZo.Models.Sync;

namespace RalsaZo.Models.Pos
{
    public class SaveSyncDeliverymanListRequest
    {
        public int InstallID { get; set; }
        public List<Deliveryman> SyncDeliverymanList { get; set; }
        public List<Operation> SyncOperations { get; set; }
    }
}
