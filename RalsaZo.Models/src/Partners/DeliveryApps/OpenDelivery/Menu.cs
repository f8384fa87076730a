/*
 * Describes a menu that refers to its categories only through a categoryId list of strings, not
 * through nested Category objects.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Menu
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string externalCode { get; set; }
        public string disclaimer { get; set; }
        public List<string> categoryId { get; set; }
    }
}
