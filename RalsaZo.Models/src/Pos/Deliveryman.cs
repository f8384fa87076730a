/*
 * Holds one deliveryman, keyed by an int ID and an OfflineID string, and linked to a delivery type
 * by DeliveryTypeID.
 */
namespace RalsaZo.Models.Pos
{
    public class Deliveryman
    {
        public int DeliverymanID { get; set; }
        public string OfflineID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public int DeliveryTypeID { get; set; }
    }
}
