/*
 * Holds one delivery type with active, predefined and deletable flags. The flags are independent
 * and are not derived from each other here.
 */
namespace RalsaZo.Models.Pos
{
    public class DeliveryType
    {
        public int DeliveryTypeID { get; set; }
        public string Name { get; set; }
        public string Cnpj { get; set; }
        public bool IsActive { get; set; }
        public bool IsPredefined { get; set; }
        public bool CanDelete { get; set; }
    }
}
