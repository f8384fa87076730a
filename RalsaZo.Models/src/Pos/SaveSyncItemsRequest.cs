/*
 * Sends one install's catalog item list to be synced.
 */
using System.Collections.Generic;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Pos
{
    public class SaveSyncItemsRequest
    {
        public int InstallID { get; set; }
        public List<Item> SyncItems { get; set; }
    }
}
