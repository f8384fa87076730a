/*
 * Describes a catalog by id, context strings, status and last change time, and has the inherited
 * Error slot.
 */
using System;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class Catalog : BaseModel
    {
        public string catalogId { get; set; }
        public string[] context { get; set; }
        public string status { get; set; }
        public DateTime modifiedAt { get; set; }
    }
}
