/*
 * Describes a category with its index position and an items list of Item. items is null, not
 * empty, until it is assigned.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class Category
    {
        public string name { get; set; }
        public string description { get; set; }
        public string status { get; set; }
        public int index { get; set; }
        public string id { get; set; }
        public string externalCode { get; set; }
        public System.Collections.Generic.List<Item> items { get; set; }
    }
}
