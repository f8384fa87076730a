/*
 * Groups Option entries with minPermitted and maxPermitted bounds. Both are plain ints that
 * default to 0, and nothing here checks them against each other or against the options count.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class OptionGroup
    {
        public string id { get; set; }
        public int index { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string externalCode { get; set; }
        public string status { get; set; }
        public int minPermitted { get; set; }
        public int maxPermitted { get; set; }
        public List<Option> options { get; set; }
    }
}
