/*
 * Reads and writes the partner settings kept by PartnersBusiness under
 * PartnersEnum.MeuMercadoEmCasa. Per-company settings are stored as JSON and turned into a
 * CompanyRegistration, with a fresh empty instance used when no JSON is stored. The API URL and
 * token are read from application configuration keys. The save methods serialize with JsonHelper
 * and pass the string to PartnersBusiness for storage.
 */
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.MMC;
using RalsaZo.Utils;
using RalsaZo.Library;

namespace RalsaZo.Business.Partners.MMC
{
    using Configuration = RalsaZo.Library.Configuration;
    internal class MeuMercadoEmCasaPartnerHelper
    {
        public static void GetAccountFromCompanyConfig(PartnersBusiness partnersBusiness,
            out CompanyRegistration mmcCompanyPartnerConfig,
            out MMCPartnerConfig mmcPartnerConfig)
        {
            // Fetches the stored company config and hands it to the private overload, which fills
            // both out parameters.
            GetAccountFromCompanyConfig(partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.MeuMercadoEmCasa),
                out mmcCompanyPartnerConfig, out mmcPartnerConfig);
        }

        public static CompanyRegistration GetAccountFromCompanyConfig(PartnersBusiness partnersBusiness)
        {
            return GetAccountFromCompanyConfig(partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.MeuMercadoEmCasa));
        }

        /// <summary>
        /// A null ConfigJson gives a default CompanyRegistration instead of an error; malformed
        /// JSON is left to Deserialize to handle.
        /// </summary>
        private static CompanyRegistration GetAccountFromCompanyConfig(CompanyPartnerConfig companyConfig)
        {
            if (companyConfig.ConfigJson != null)
            {
                return companyConfig.ConfigJson.Deserialize<CompanyRegistration>();
            }
            return new CompanyRegistration();
        }

        private static void GetAccountFromCompanyConfig(CompanyPartnerConfig companyConfig,
            out CompanyRegistration mmcCompanyPartnerConfig,
            out MMCPartnerConfig mmcPartnerConfig)
        {

            if (companyConfig.ConfigJson != null)
                mmcCompanyPartnerConfig = companyConfig.ConfigJson.Deserialize<CompanyRegistration>();
            else
                mmcCompanyPartnerConfig = new CompanyRegistration();

            // Binds to the public overload with its optional argument defaulted to null, because
            // the private overload requires a PartnerConfig, so the URL and token come from
            // configuration rather than the stored company JSON.
            mmcPartnerConfig = GetMMCConfig();
        }

        public static CompanyPartnerConfig SaveAccountToCompanyConfig(PartnersBusiness partnersBusiness, CompanyRegistration company)
        {
            return partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.MeuMercadoEmCasa,
               SerializeUserAccountCompanyConfig(company));
        }

        public static string SerializeUserAccountCompanyConfig(CompanyRegistration company)
        {
            return JsonHelper.Serialize(company);
        }

        /// <summary>
        /// Builds the settings from the DeliveryApp:MMC:ApiUrl and DeliveryApp:MMC:Token keys on
        /// each call; the partnersBusiness argument does not affect the result.
        /// </summary>
        public static MMCPartnerConfig GetMMCConfig(PartnersBusiness partnersBusiness = null)
        {
            var config = new MMCPartnerConfig
            {
                ApiUrl = Configuration.GetString("DeliveryApp:MMC:ApiUrl"),
                Token = Configuration.GetString("DeliveryApp:MMC:Token")
            };

            return config;
        }

        /// <summary>
        /// Reads the settings from a stored PartnerConfig's JSON rather than from application
        /// configuration, and deserializes ConfigJson without a null check.
        /// </summary>
        private static MMCPartnerConfig GetMMCConfig(PartnerConfig partnerConfig)
        {
            return partnerConfig.ConfigJson.Deserialize<MMCPartnerConfig>();
        }

        /// <summary>
        /// Stores global partner settings through PartnerConfigSave, which is separate from the
        /// per-company CompanyPartnerConfigSave used by SaveAccountToCompanyConfig.
        /// </summary>
        public static PartnerConfig SaveMMCConfig(PartnersBusiness partnersBusiness, MMCPartnerConfig config)
        {
            return partnersBusiness.PartnerConfigSave(PartnersEnum.MeuMercadoEmCasa,
                SerializeMMCConfig(config));
        }

        private static string SerializeMMCConfig(MMCPartnerConfig config)
        {
            return JsonHelper.Serialize(config);
        }

    }
}
