/*
 * Device kinds numbered 1 to 5; the default value 0 names no member.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public enum DeviceType
    {
        Computer = 1,
        Smartphone = 2,
        Tablet = 3,
        Other = 4,
        PDV = 5
    }
}
