/*
 * Settings shapes: an application and store pair, and a PosID with its list of devices, each an id
 * plus a nickname.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class MercadoPagoPointConfig
    {
        public string ApplicationId { get; set; }
        
        public string storeId { get; set; }
    }

    public class MercadoPagoPointPosConfig
    {
        public int PosID { get; set; }

        public List<MercadoPagoPointPosDevice> Devices { get; set; }

        /// <summary>
        /// Leaves Devices null, so readers must handle a missing list.
        /// </summary>
        public MercadoPagoPointPosConfig() { }

        /// <summary>
        /// Stores the given list reference, so later changes to that list show through Devices.
        /// </summary>
        public MercadoPagoPointPosConfig(int posID, List<MercadoPagoPointPosDevice> devices)
        {
            PosID = posID;
            Devices = devices;
        }
    }

    public class MercadoPagoPointPosDevice
    {
        public string DeviceId { get; set; }

        public string DeviceNickName { get; set; }
    }
}
