/*
 * Pairs a device id with an operating mode, turning the mode text into the enum once, when the
 * object is built.
 */
using System;

namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class Device
    {
        public string deviceId { get; set; }

        public DeviceOperatingMode DeviceOperatingMode { get; set; }

        public Device(string deviceId, string deviceOperatingMode)
        {
            this.deviceId = deviceId;

            // Enum.TryParse is case-sensitive, so null, empty or unknown text falls back to PDV;
            // for example "PDV" gives PDV, and "xyz" also gives PDV.
            if (!Enum.TryParse(deviceOperatingMode, out DeviceOperatingMode deviceOperatingModeResult))
            {
                DeviceOperatingMode defaultDeviceOperatingMode = DeviceOperatingMode.PDV;

                deviceOperatingModeResult = defaultDeviceOperatingMode;
            }

            DeviceOperatingMode = deviceOperatingModeResult;
        }
    }
}
