/*
 * Describes a product: text fields, an image reference, an ean string and a dietaryRestrictions
 * list that stays null, not empty, unless it is assigned.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class ProductRequest
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string externalCode { get; set; }
        public string image { get; set; }
        public string serving { get; set; }
        public List<string> dietaryRestrictions { get; set; }
        public string ean { get; set; }
    }
}
