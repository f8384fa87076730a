/*
 * Plain data record for a named seller with commission percentage and Cpf; OfflineID falls back to
 * ID.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Seller
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public double CommissionPerc { get; set; }

        public DateTime LastChange { get; set; }

        private string offlineID;
        public string OfflineID
        {
            get
            {
                // A null or empty value is replaced by ID and stored on read. For example, if ID
                // is "7" and OfflineID is unset, a read gives "7"; if ID later becomes "8", it
                // still reads "7".
                if (string.IsNullOrEmpty(offlineID))
                {
                    offlineID = ID;
                }

                return offlineID;
            }
            set
            {
                offlineID = value;
            }
        }

        public string Cpf { get; set; }
    }
}
