/*
 * Holds only whether the partner account is active.
 */
using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners.BoaVista
{
    public class Account
    {
        public bool IsActive { get; set; }
    }
}
