/*
 * Plain data record for a named, optionally ordered group that carries its buttons as a list, with
 * change and optional sync dates.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class ButtonGroup
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public DateTime LastChange { get; set; }

        public int? OrderNumber { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public virtual List<Button> ButtonList { get; set; }

        public DateTime? SyncDate { get; set; }
    }
}
