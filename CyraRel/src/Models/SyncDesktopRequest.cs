/*
 * Sync payload as a single string, plus a flag marking a full sync.
 */
namespace CyraRel.Models
{
    public class SyncDesktopRequest : BaseRequest
    {
        public string SyncData { get; set; }

        public bool IsSyncFull { get; set; }
    }
}
