/*
 * Holds one Mercado Pago Point account link: its user id, authorization data, active flag, API
 * token and device list, with a redirect address that has a fixed default.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class MercadoPagoPointAccount
    {
        private string _redirectURL;

        public string MercadoPagoUserID { get; set; }

        public string ClientAuthCode { get; set; }

        public string AuthScope { get; set; }

        public bool IsActive { get; set; }

        public string RedirectUrl
        {
            get
            {
                // A null, whether never set or set explicitly, is swapped for the default on read
                // and cached in the field; an empty string is kept as is.
                if (_redirectURL == null)
                    _redirectURL = "https://3thpart.example/3thpart.html";

                return _redirectURL;
            }
            set
            {
                _redirectURL = value;
            }
        }

        public bool IsAlreadyAuthorized { get; set; }

        public ApiToken ApiToken { get; set; }

        public List<Device> DeviceList { get; set; }
    }
}
