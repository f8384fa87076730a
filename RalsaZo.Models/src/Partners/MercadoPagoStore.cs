/*
 * Holds only a store identifier, kept as a string, unlike the int MercadoPagoPos.StoreID.
 */
namespace RalsaZo.Models.Partners
{
    public class MercadoPagoStore
    {
        public string StoreID { get; set; }          
    }
}
