/*
 * Describes a category that links to availabilities and item offers through lists of id strings.
 * Name and name are separate properties, so setting one leaves the other unchanged.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Category
    {
        public string Name { get; set; }
        public string id { get; set; }
        public int index { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string status { get; set; }
        public List<string> availabilityId { get; set; }
        public List<string> itemOfferId { get; set; }
        public string externalCode { get; set; }
    }
}
