/*
 * Sends lists of buttons, button groups, button items and items for one install, using IList so
 * any list implementation fits.
 */
using RalsaZo.Models.Sync;
using System.Collections;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class SaveSyncButtonsRequest
    {
        public int InstallID { get; set; }

        public IList<Button> SyncButtons { get; set; }

        public IList<ButtonGroup> SyncButtonGroups { get; set; }

        public IList<ButtonItem> SyncButtonItems { get; set; }

        public IList<Item> SyncItems { get; set; }
    }
}
