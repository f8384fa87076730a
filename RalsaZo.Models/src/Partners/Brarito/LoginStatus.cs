/*
 * Login result with OK as 0, the default value.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public enum LoginStatus
    {
        OK = 0,
        InvalidUserOrPassword = 1
    }
}
