/*
 * Carries a category's id, name, externalCode, status, index and template. Unlike Category, it has
 * no items list.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class CategoryInsertRequest
    {
        public string id { get; set; }
        public string name { get; set; }
        public string externalCode { get; set; }
        public string status { get; set; }
        public int index { get; set; }
        public string template { get; set; }
    }
}
