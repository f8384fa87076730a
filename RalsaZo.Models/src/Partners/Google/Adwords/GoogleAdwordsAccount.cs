/*
 * Ads account record with a client customer ID, a start date, an optional budget order ID and its
 * conversion trackers; the constructor starts the tracker list empty instead of null.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsAccount
    {
        

        public string ClientCustomerID { get; set; }

        public DateTime StartDate { get; set; }

        public long? BudgetOrderID { get; set; }

        public List<GoogleAdwordsConversionTracker> ConversionTrackers { get; set; }

        public GoogleAdwordsAccount()
        {
            this.ConversionTrackers = new List<GoogleAdwordsConversionTracker>();
        }
    }
}
