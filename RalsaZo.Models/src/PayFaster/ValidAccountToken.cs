/*
 * Token check reply with a message and the token string.
 */
namespace RalsaZo.Models.PayFaster
{
    public class ValidAccountToken
    {
        public string message { get; set; }
        public string token { get; set; }
    }
}
