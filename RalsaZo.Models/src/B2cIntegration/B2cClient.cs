/*
 * Links a client's store-side id, ClientEcommerceID, to its local id, ClientAppID.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cClient
    {
        public int B2cClientID { get; set; }
        public int ClientEcommerceID { get; set; }
        public int ClientAppID { get; set; }
    }
}
