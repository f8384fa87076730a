/*
 * Holds one operating_mode string, the same shape DeviceItem reports.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class DeviceOperatingModeChange
    {
        public string operating_mode { get; set; }
    }
}
