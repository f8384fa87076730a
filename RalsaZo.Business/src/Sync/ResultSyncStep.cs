using System;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Sync
{
    /// <summary>
    /// Result of the save step of a terminal sync.
    /// </summary>
    internal class ResultSyncStepSave
    {
        public string GetAdditionalInfo()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Result of the get step of a terminal sync: the data sent back and the content types asked
    /// and served.
    /// </summary>
    internal class ResultSyncStepGet
    {
        public SyncData SyncData { get; set; }
        public SyncContentTypesEnum RequestSyncContentType { get; set; }
        public DateTime? LastSyncDate { get; set; }
        public SyncContentTypesEnum ResponseSyncContentType { get; set; }

        public string GetAdditionalInfo()
        {
            return string.Format("Request={0} / Response={1} / LastSync={2:yyyy-MM-dd HH:mm:ss}", RequestSyncContentType, ResponseSyncContentType, LastSyncDate);
        }
    }
}
