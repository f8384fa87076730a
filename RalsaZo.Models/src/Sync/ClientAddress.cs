using System;

namespace RalsaZo.Models.Sync
{
    public class ClientAddress
    {
        public string ID { get; set; }
        public int ClientAddressID { get; set; }
        public string ClientID { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Quarter { get; set; }
        public string ZipCode { get; set; }
        public string CityName { get; set; }
        public string StateName { get; set; }
        public string CountryName { get; set; }
        public string CityIbgeCode { get; set; }
        public string SyncDate { get; set; }
        public DateTime LastChange { get; set; }

        /// <summary>
        /// An address the terminal sent with no street or no city cannot be used and is not saved.
        /// </summary>
        public bool IsValidAddress()
        {
            return !string.IsNullOrWhiteSpace(Address) && !string.IsNullOrWhiteSpace(CityName);
        }
    }
}
