/*
 * Holds the settings for one store integration under an install: app and API keys, domain,
 * endpoint URL, username and password, the platform as a B2cPlatformEnum value, a stock location
 * id and name, a raw JsonObject string and the carrier configurations. B2cConfigurationID is the
 * key that the other B2c records carry.
 */
using RalsaZo.Models.Ecommerce;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cConfiguration
    {
        public int B2cConfigurationID { get; set; }

        public int InstallID { get; set; }
        
        public string AppKey { get; set; }

        public string ApiKey { get; set; }

        public string AppDomain { get; set; }

        public B2cPlatformEnum B2cPlatformID { get; set; }

        public string AppID { get; set; }

        public bool IsActive { get; set; }

        public int StockLocationID { get; set; }

        public string StockLocationName { get; set; }

        public string EndpointURL { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string JsonObject { get; set; }

        public List<EcommerceCarrierConfiguration> EcommerceCarriers { get; set; }
    }
}
