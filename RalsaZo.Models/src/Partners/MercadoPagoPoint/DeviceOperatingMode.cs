/*
 * UNKNOWN is 2, so an unset mode reads as STANDALONE.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public enum DeviceOperatingMode
    {
        STANDALONE = 0,
        PDV = 1,
        UNKNOWN = 2
    }
}
