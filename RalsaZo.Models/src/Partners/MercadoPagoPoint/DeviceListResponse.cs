/*
 * Wraps a list of devices, each with an id and operating_mode string; devices is null until
 * assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class DeviceListResponse
    {
        public List<DeviceItem> devices { get; set; }

        public class DeviceItem
        {
            public string id { get; set; }
            public string operating_mode { get; set; }
        }
    }
}
