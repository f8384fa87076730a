/*
 * Sync result carrying the count of affected records.
 */
namespace CyraRel.Models
{
    public class SyncDesktopResponse : BaseResponse
    {
        public long AffectedRecords { get; set; }
    }
}
