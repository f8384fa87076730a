/*
 * Returns an operation ticket with a success flag and a message.
 */
namespace RalsaZo.Models.Pos
{
    public class SyncResponse
    {
        public string OperationTicket { get; set; }
        public bool success { get; set; }
        public string message { get; set; }
    }
}
