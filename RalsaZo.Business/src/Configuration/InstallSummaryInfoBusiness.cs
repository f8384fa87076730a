/*
 * Serves an install's summary info and basic data through a Redis cache keyed by client id,
 * loading from the database only on a cache miss or when a refresh is forced. The summary is
 * enriched before caching with a CDN URL, a segment slug, the consultant (when the extranet
 * database is configured), the permission profiles and the active B2C configurations, and it is
 * kept for 30 minutes. Basic data is kept for 120 minutes. GetByDomain replaces the instance's
 * install attributes, so every later call on the same instance works on the install found for that
 * domain. The Update methods write straight to the database; callers that need fresh summary data
 * afterwards use ClearCache or forceClearCache.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using RalsaZo.Library;
using System;

namespace RalsaZo.Business.Configuration
{
    public class InstallSummaryInfoBusiness
    {
        /// <summary>
        /// Keys are formed per client id, so client 42 uses "InstallSummaryInfo_42" and
        /// "InstallBasicData_42".
        /// </summary>
        private const string CACHE_INSTALL_SUMMARY_INFO = "InstallSummaryInfo_{0}";
        private const string CACHE_INSTALL_BASIC_DATA = "InstallBasicData_{0}";

        /// <summary>
        /// Not readonly, because GetByDomain swaps in attributes for another install.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public InstallSummaryInfoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public InstallSummaryInfo Get(bool forceClearCache = false)
        {
            string cacheKey = string.Format(CACHE_INSTALL_SUMMARY_INFO, installAttributes.ClientId);
            InstallSummaryInfo retorno = null;

            // A forced refresh skips only the cache read. The freshly built value is still written
            // back below.
            if (!forceClearCache)
            {
                retorno = RedisHelper.GetCache<InstallSummaryInfo>(logger, cacheKey);
            }

            if (retorno == null)
            {
                retorno = new InstallSummaryInfoDataAccess(installAttributes, logger).Get();

                // A missing install returns null without caching, so the next call queries the
                // database again.
                if (retorno == null) return null;

                AmazonHelper.S3Config s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.Delivery3_PublicFiles, installAttributes.ClientId, logger);

                retorno.CdnUrl = $"{s3Config.BucketUrl}/files";
                // The slug is built by lowercasing and turning spaces into hyphens before
                // RemoveSpecialCharacters. SegmentName must be non-null.
                retorno.SegmentCode = Text.RemoveSpecialCharacters(retorno.SegmentName.ToLower().Replace(" ", "-"), true, true, true, true, "-");
                InstallSummaryInfoDataAccess install = new InstallSummaryInfoDataAccess(installAttributes, logger);

                if (install.IsExtranetDbConfigured())
                {
                    retorno.Consultant = install.GetConsultant();
                }
                retorno.Profiles = new PermissionConfigurationBusiness(this.installAttributes, logger).List();
                // Only active B2C configurations are kept in the cached summary.
                retorno.B2cConfigurationList = new B2cConfigurationBusiness(this.installAttributes, logger).GetConfigurationList().Where(aa => aa.IsActive).ToList();

                RedisHelper.SetCache(logger, cacheKey, retorno, new TimeSpan(0, 30, 0));
            }

            return retorno;
        }

        public InstallSummaryInfo GetByDomain(string domain, bool forceClearCache = false)
        {
            var installId = new InstallBusiness(installAttributes, logger).GetInstallIDByDomain(domain, forceClearCache);

            if (!installId.HasValue)
            {
                return null;
            }

            // The replacement outlasts this call: later methods on this instance also use the
            // domain's install id.
            installAttributes = InstallAttributes.CreateFake(installId.Value, domain);
            return Get(forceClearCache);
        }

        public InstallBasicData BasicDataGet(bool forceClearCache = false)
        {
            string cacheKey = string.Format(CACHE_INSTALL_BASIC_DATA, installAttributes.ClientId);
            InstallBasicData retorno = null;

            // Unlike Get, the result goes to SetCache without a null check.
            if (!forceClearCache) retorno = RedisHelper.GetCache<InstallBasicData>(logger, cacheKey);

            if (retorno == null)
            {
                retorno = new InstallSummaryInfoDataAccess(installAttributes, logger).BasicDataGet();
                RedisHelper.SetCache(logger, cacheKey, retorno, new TimeSpan(0, 120, 0));
            }

            return retorno;
        }

        /// <summary>
        /// Only the summary key is removed; cached basic data remains until its 120 minutes expire.
        /// </summary>
        public void ClearCache()
        {
            string cacheKey = string.Format(CACHE_INSTALL_SUMMARY_INFO, installAttributes.ClientId);
            RedisHelper.DeleteCache(logger, cacheKey);
        }

        public void UpdateSegment(int segmentID)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateSegment(segmentID);
        }

        public void UpdateSellProducts(bool sellProducts)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateSellProducts(sellProducts);
        }

        public void UpdateSellServices(bool sellServices)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateSellServices(sellServices);
        }

        public void UpdateUseSaleOrder(bool useSaleOrder)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateUseSaleOrder(useSaleOrder);
        }

        public void UpdateUseEcommerce(bool useEcommerce)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateUseEcommerce(useEcommerce);
        }

        public void UpdateUsePos(bool usePos)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateUsePos(usePos);
        }

        public void UpdateUseNfe(bool useNfe)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateUseNfe(useNfe);
        }

        public void UpdateUseNfce(bool useNfce)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateUseNfce(useNfce);
        }
        
        public void UpdateUseNfse(bool useNfse)
        {
            new InstallSummaryInfoDataAccess(installAttributes, logger).UpdateUseNfse(useNfse);
        }

        /// <summary>
        /// Does nothing when the extranet database is not configured, the same condition Get uses
        /// before reading the consultant.
        /// </summary>
        public void ConsultantDisable()
        {
            var install = new InstallSummaryInfoDataAccess(installAttributes, logger);

            if (!install.IsExtranetDbConfigured())
            {
                return;
            }

            install.ConsultantDisable();
        }

        public bool HasRalsaZoProductSignature(UpStoreEnum upStore)
        {
            // A separate instance with the same attributes is used, so the result comes from the
            // 30-minute cache when present.
            InstallSummaryInfo installSummaryInfo = new InstallSummaryInfoBusiness(installAttributes, logger).Get();

            if (installSummaryInfo == null)
            {
                return false;
            }

            switch (upStore)
            {
                case UpStoreEnum.AdsFree:
                    return installSummaryInfo.AdsFree;
                case UpStoreEnum.ArquivoMais:
                    return installSummaryInfo.ArquivoMais;
                case UpStoreEnum.DeliveryMais:
                    return installSummaryInfo.DeliveryMais;
                // The enum names and the summary property names differ here (SupportPremium to
                // SuportePremium, RalsaZoPDVCartao to RalsaZoPDV).
                case UpStoreEnum.SupportPremium:
                    return installSummaryInfo.SuportePremium;
                case UpStoreEnum.RalsaZoMais:
                    return installSummaryInfo.RalsaZoMais;
                case UpStoreEnum.MeuFENNOVIO:
                    return installSummaryInfo.MeuFENNOVIO;
                case UpStoreEnum.MarketPlaceMais:
                    return installSummaryInfo.MarketPlaceMais;
                case UpStoreEnum.PdvMais:
                    return installSummaryInfo.PdvMais;
                case UpStoreEnum.RalsaZoPDVCartao:
                    return installSummaryInfo.RalsaZoPDV;
                // CarteiraDigitalCliente and any value not listed report false.
                case UpStoreEnum.CarteiraDigitalCliente:
                     return false;
                default:
                    return false;
            }
        }
    }
} 
