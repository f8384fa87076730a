namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    /// <summary>
    /// A merchant update sent to the Open Delivery app: what changed (entityType), how
    /// (updateType) and the changed entities.
    /// </summary>
    public class Notifiction<T>
    {
        public Notifiction(string updateType, string entityType, T entities)
        {
            this.updateType = updateType;
            this.entityType = entityType;
            this.entities = entities;
        }

        public string updateType { get; set; }
        public string entityType { get; set; }
        public T entities { get; set; }
    }
}
