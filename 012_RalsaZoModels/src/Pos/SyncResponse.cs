namespace RalsaZo.Models.Pos
{
    /// <summary>
    /// Ticket handed back so the result can be polled later.
    /// </summary>
    public class SyncResponse
    {
        public string OperationTicket { get; set; }
    }
}
