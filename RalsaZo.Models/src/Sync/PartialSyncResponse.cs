/*
 * Reports a sync outcome as a success flag, two message texts, and sync data kept as one string.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Sync
{
    public class PartialSyncResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string errorMessage { get; set; }
        public string SyncData { get; set; }
    }
}
