/*
 * Asks for a sync result by ticket. ToSyncBusinessSyncRequest returns a new instance holding the
 * same ticket.
 */
namespace RalsaZo.Models.Pos
{
    public class SyncResultRequest
    {
        public string OperationTicket { get; set; }

        public SyncResultRequest ToSyncBusinessSyncRequest()
        {
            return new SyncResultRequest { OperationTicket = OperationTicket };
        }
    }
}
