/*
 * Country record for sync: id, name, acronym, optional Bacen code and optional sync time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Country
    {
        public int CountryID { get; set; }
        public string Name { get; set; }
        public string Acronym { get; set; }
        public int? CountryBacenCode { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
