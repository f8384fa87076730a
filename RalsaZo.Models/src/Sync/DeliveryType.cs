/*
 * Plain data record for a delivery type with a name, Cnpj, active and predefined flags, and a
 * partner order ID.
 */
namespace RalsaZo.Models.Sync
{
    public class DeliveryType
    {
        public int DeliveryTypeID { get; set; }

        public string Name { get; set; }

        public string Cnpj { get; set; }

        public bool IsActive { get; set; }

        public bool IsPredefined { get; set; }
        
        public string PartnerOrderID { get; set; }
    }
}
