/*
 * Passes B2C platform configuration lookups straight to the data access layer and adds logic only
 * when saving. Save updates an existing configuration for the platform; otherwise it loads the
 * platform record and applies setup for that platform. For XtechCommerce, that setup fills in a
 * default AppKey and fetches the AppID. It then finds or creates a virtual-store stock location
 * named after the platform, links it, and inserts the configuration.
 */
using RalsaZo.Business.Stock;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Models.Stock;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.B2cIntegration
{
    public class B2cConfigurationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly B2cConfigurationDataAccess _b2cConfigurationDataAccess;
        private readonly ILogger logger;
        public B2cConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // The data access object is built from the same install attributes and logger that are
            // later passed to the Xtech and stock location business classes.
            _b2cConfigurationDataAccess = new B2cConfigurationDataAccess(installAttributes, logger);
        }

        public B2cConfiguration Get(B2cPlatformEnum b2CPlatformID)
        {
            return _b2cConfigurationDataAccess.Get(b2CPlatformID);
        }

        public B2cConfiguration Get(string appID, B2cPlatformEnum b2CPlatformID)
        {
            return _b2cConfigurationDataAccess.Get(appID, b2CPlatformID);
        }

        public B2cConfiguration GetByMarketplaceOrderID(string marketplaceOrderId, B2cPlatformEnum b2CPlatformID)
        {
            return _b2cConfigurationDataAccess.GetByMarketplaceOrderID(marketplaceOrderId, b2CPlatformID);
        }

        public List<B2cConfiguration> GetConfigurationList()
        {
            return _b2cConfigurationDataAccess.GetConfigurationList();
        }

        /// <summary>
        /// Existence is checked by platform ID alone, so an existing configuration is updated
        /// exactly as passed, skipping the platform checks and the stock location linking below.
        /// </summary>
        public B2cConfiguration Save(B2cConfiguration b2cConfiguration)
        {
            // Se exisitir, faz update
            if (_b2cConfigurationDataAccess.Get(b2cConfiguration.B2cPlatformID) != null)
            {
                return _b2cConfigurationDataAccess.Update(b2cConfiguration);
            }

            // Pesquisa a plataforma
            var platform = _b2cConfigurationDataAccess.PlatformGet(b2cConfiguration);

            // Gera exception caso não encontre e adiciona
            if (platform == null || String.IsNullOrEmpty(platform.Name))
            {
                // A platform with no record or an empty name is rejected here, because its name is
                // needed to match the stock location.
                throw new Exception(string.Format("Plataforma [{0}] não cadastrada", b2cConfiguration.B2cPlatformID));
            }

            // Pesquisa as definições, se não existir, gera exceptions
            switch ((B2cPlatformEnum)platform.B2cPlatformID)
            {
                case B2cPlatformEnum.XtechCommerce:
                    
                    // Seta informações padrão de acordo com a configuração da plataforma
                    if (String.IsNullOrEmpty(b2cConfiguration.AppKey)) { b2cConfiguration.AppKey = platform.AppKey; }

                    // Pesquisa App ID da XTECH
                    var xtechIntegration = new XtechBusiness(installAttributes, logger, b2cConfiguration);
                    b2cConfiguration.AppID = xtechIntegration.PlatformGetAppID();
                    break;

                // These platforms need no extra setup and go straight to stock location handling.
                case B2cPlatformEnum.LuckyLine:
                case B2cPlatformEnum.ReisMagos:
                case B2cPlatformEnum.VblRosas:
                    break;

                default:
                    // Any other platform ID is rejected before anything is written, even if the
                    // platform record exists.
                    throw new Exception(string.Format("Plataforma [{0}] não disponível", b2cConfiguration.B2cPlatformID));
            }

            // Gera nova localização de estoque se não houver uma com mesmo nome da plataforma
            var listLocations = new StockLocationBusiness(installAttributes, logger).List((int)StorageTypeEnum.VirtualStore, true, null);
            // The name match ignores case under the current culture, so platform "LuckyLine"
            // matches a location named "luckyline"; a null list yields null and leads to creation.
            var stockLocation = listLocations?.FirstOrDefault(s => s.Name.Equals(platform.Name, StringComparison.CurrentCultureIgnoreCase) && s.StorageTypeID == (int)StorageTypeEnum.VirtualStore);
            if (stockLocation == null)
            {
                // An ID of 0 marks a new location, and the ID returned by Save is the one linked
                // below.
                stockLocation = new StockLocationBusiness(installAttributes, logger).Save(new StockLocation()
                {
                    StockLocationID = 0,
                    Name = platform.Name,
                    StorageTypeID = (int)StorageTypeEnum.VirtualStore,
                    Active = true,
                    System = true,
                });
            }

            b2cConfiguration.StockLocationID = stockLocation.StockLocationID;

            return _b2cConfigurationDataAccess.Insert(b2cConfiguration);
        }
    }
}
