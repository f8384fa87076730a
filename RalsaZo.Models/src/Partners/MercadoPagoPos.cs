/*
 * Describes a POS: the owning MercadoPagoAccount, its name, StoreID, external ID and whether it
 * charges a fixed amount.
 */
namespace RalsaZo.Models.Partners
{
    public class MercadoPagoPos
    {
        public MercadoPagoAccount Account { get; set; }
        public string Name { get; set; }
        public int StoreID { get; set; }
        public string PosExternalID { get; set; }
        public bool IsFixedAmount { get; set; }                        
    }
}
