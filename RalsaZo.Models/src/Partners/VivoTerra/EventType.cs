/*
 * Three events with implicit values 0, 1 and 2, so suspend is the default.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.VivoTerra
{
    public enum EventType
    {
        suspend,
        resume,
        cancel
    }
}
