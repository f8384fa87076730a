/*
 * Holds a voucher string and a message, on top of the base response.
 */
namespace RalsaZo.Models.Partners.LetsBank.Proxy2fa
{
    public class Proxy2faResponse : LetsBankApiBaseResponse
    {
        public string voucher { get; set; }
        public string msg { get; set; }
    }
}
