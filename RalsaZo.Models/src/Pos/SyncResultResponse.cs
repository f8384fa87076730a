/*
 * Reports on a ticketed sync: whether the operation is done, a response URL, a success flag, and
 * error and general messages.
 */
namespace RalsaZo.Models.Pos
{
    public class SyncResultResponse
    {
        public string SyncResponseUrl { get; set; }
        public bool OperationDone { get; set; }
        public string OperationTicket { get; set; }
        public bool success { get; set; }
        public string errorMessage { get; set; }
        public string message { get; set; }
    }
}
