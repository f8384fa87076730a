/*
 * Describes a merchant: ids and names, average ticket, exclusivity, type, status, creation time,
 * an Address, and the Operation array whose sales channels carry enabled flags.
 */
using System;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class Merchant : BaseModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string corporateName { get; set; }
        public int averageTicket { get; set; }
        public bool exclusive { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public System.DateTime createdAt { get; set; }
        public Address address { get; set; }
        public Operation[] operations { get; set; }
        public string test { get; set; }
    }
}
