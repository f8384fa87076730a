/*
 * Carries one sync call from a PDV: its ID and key, the sync payload, a target URL, a server sync
 * date and a content type code.
 */
namespace RalsaZo.Models.Pos
{
    public class SyncRequest
    {
        public int PdvID { get; set; }
        public string PdvKeyControl { get; set; }
        public string SyncData { get; set; }
        public string SyncRequestUrl { get; set; }
        public string RequestServerSyncDate { get; set; }
        public int RequestSyncContentType { get; set; }

        /// <summary>
        /// Builds a new SyncRequest holding the same six values. The strings are shared, but
        /// assigning properties on the copy leaves this instance unchanged.
        /// </summary>
        public SyncRequest ToSyncBusinessSyncRequest()
        {
            return new SyncRequest
            {
                PdvID = PdvID,
                PdvKeyControl = PdvKeyControl,
                SyncData = SyncData,
                SyncRequestUrl = SyncRequestUrl,
                RequestServerSyncDate = RequestServerSyncDate,
                RequestSyncContentType = RequestSyncContentType
            };
        }
    }
}
