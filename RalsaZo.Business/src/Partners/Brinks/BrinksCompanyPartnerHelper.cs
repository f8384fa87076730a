/*
 * Reads and saves the Brinks account kept for a company, and builds the connection settings for
 * the Brinks Matera and Fabrica APIs. The company's account is stored as JSON in its partner
 * config and converted to or from a Company object. Each settings builder takes a URL and a
 * credential pair from application configuration. It adds the EmailTo value from the Brinks
 * partner config, which it reads again on every call.
 */
using RalsaZo.Library;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Brinks;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.Brinks
{
    using Configuration = RalsaZo.Library.Configuration;
    public class BrinksCompanyPartnerHelper
    {
        #region Account

        public static Company GetAccountFromCompanyConfig(PartnersBusiness partnersBusiness)
        {
            return GetAccountFromCompanyConfig(partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Brinks));
        }
        /// <summary>
        /// A null ConfigJson gives a new, empty Company instead of a deserialized one, so callers
        /// still get an account object when nothing has been saved.
        /// </summary>
        private static Company GetAccountFromCompanyConfig(CompanyPartnerConfig companyConfig)
        {
            return companyConfig.ConfigJson == null
                ? new Company()
                : JsonHelper.Deserialize<Company>(companyConfig.ConfigJson);
        }
        public static CompanyPartnerConfig SaveAccountToCompanyConfig(PartnersBusiness partnersBusiness, Company company)
        {
            // The serialized company is saved under the Brinks key, which is where
            // GetAccountFromCompanyConfig reads it back from.
            return partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Brinks, SerializeUserAccountCompanyConfig(company));
        }
        public static string SerializeUserAccountCompanyConfig(Company company)
        {
            return company.Serialize();
        }

        #endregion Account

        #region Helpers

        public static BrinksAPIConfig GetBrinksMateraConfig(PartnersBusiness partnersBusiness)
        {
            return new BrinksAPIConfig(Configuration.GetString("Brinks:Matera:ApiUrl"),
                Configuration.GetString("Brinks:Matera:ApiKey"),
                Configuration.GetString("Brinks:Matera:SecretKey"),
                GetBrinksPartnerConfig(partnersBusiness.PartnerConfigGet(PartnersEnum.Brinks)).EmailTo);
        }

        /// <summary>
        /// This differs from GetBrinksMateraConfig only in its URL key and uses the same Matera key
        /// and secret.
        /// </summary>
        public static BrinksAPIConfig GetBrinksMateraRechargeConfig(PartnersBusiness partnersBusiness)
        {
            return new BrinksAPIConfig(Configuration.GetString("Brinks:Matera:ApiUrlRecharge"),
                Configuration.GetString("Brinks:Matera:ApiKey"),
                Configuration.GetString("Brinks:Matera:SecretKey"),
                GetBrinksPartnerConfig(partnersBusiness.PartnerConfigGet(PartnersEnum.Brinks)).EmailTo);
        }

        /// <summary>
        /// Client id and client secret fill the key and secret positions of BrinksAPIConfig here.
        /// </summary>
        public static BrinksAPIConfig GetBrinksMateraAuthenticationConfig(PartnersBusiness partnersBusiness)
        {
            return new BrinksAPIConfig(Configuration.GetString("Brinks:Matera:ApiAuthenticationUrl"),
                Configuration.GetString("Brinks:Matera:ClientId"),
                Configuration.GetString("Brinks:Matera:ClientSecret"),
                GetBrinksPartnerConfig(partnersBusiness.PartnerConfigGet(PartnersEnum.Brinks)).EmailTo);
        }

        /// <summary>
        /// This reads from the Fabrica configuration section rather than the Matera one.
        /// </summary>
        public static BrinksAPIConfig GetBrinksConfig(PartnersBusiness partnersBusiness)
        {
            return new BrinksAPIConfig(Configuration.GetString("Brinks:Fabrica:ApiUrl"),
                Configuration.GetString("Brinks:Fabrica:ClientId"),
                Configuration.GetString("Brinks:Fabrica:ClientSecret"), GetBrinksPartnerConfig(partnersBusiness.PartnerConfigGet(PartnersEnum.Brinks)).EmailTo);
        }

        /// <summary>
        /// This reads the partner-level config, not the company config, and is the only source of
        /// EmailTo for all four builders.
        /// </summary>
        private static BrinksPartnerConfig GetBrinksPartnerConfig(PartnerConfig partnerConfig)
        {
            return JsonHelper.Deserialize<BrinksPartnerConfig>(partnerConfig.ConfigJson);
        }

        #endregion Helpers
    }
}
