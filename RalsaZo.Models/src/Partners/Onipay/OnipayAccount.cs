/*
 * Holds an active flag, plus a token and two UUIDs that are all kept as strings.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class OnipayAccount
    {
        public bool IsActive { get; set; }
        public string OnipayToken { get; set; }
        public string merchantUUID { get; set; }
        public string gatewayUuid { get; set; }
    }
}
