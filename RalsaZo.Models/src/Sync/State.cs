/*
 * Sync state record linked to its country by an optional CountryID, with an optional IBGE code and
 * sync time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class State
    {
        public int StateID { get; set; }
        public int? CountryID { get; set; }
        public string Name { get; set; }
        public string Acronym { get; set; }
        public int? StateIbgeCode { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
