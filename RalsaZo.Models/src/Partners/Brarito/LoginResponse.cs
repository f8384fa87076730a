/*
 * Wraps a login outcome: a LoginStatus, a MAC string and an ExpiresIn number, all set together
 * through the only constructor.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class LoginResponse
    {
        public LoginStatus Status { get; set; }
        public string MAC { get; set; }
        public long ExpiresIn { get; set; }

        public LoginResponse(LoginStatus status, string mac, long expiresIn)
        {
            Status = status;
            MAC = mac;
            ExpiresIn = expiresIn;
        }
    }
}
