/*
 * Names one sync queue to process by its string ID.
 */
namespace RalsaZo.Models.Pos
{
    public class ProcessSyncQueueRequest
    {
        public string QueueID { get; set; }
    }
}
