/*
 * Holds a city with a nullable state id, IBGE code and sync date.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class City
    {
        public int CityID { get; set; }
        public int? StateID { get; set; }
        public string Name { get; set; }
        public int? CityIbgeCode { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
