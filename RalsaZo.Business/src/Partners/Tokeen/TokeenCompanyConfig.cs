/*
 * Stores and reads Tokeen settings as JSON through PartnersBusiness, keyed by PartnersEnum.Tokeen:
 * company-level settings hold a serialized UserAccount and partner-level settings a serialized
 * ConfigAuth. Each Get overload taking PartnersBusiness fetches the stored record and delegates to
 * the overload that deserializes its ConfigJson. Each Save serializes first and hands the string
 * to PartnersBusiness.
 */
using RalsaZo.Models.Partners.Tokeen;
using RalsaZo.Utils;
using RalsaZo.Models.Partners;

namespace RalsaZo.Business.Partners.Tokeen
{
    public class TokeenCompanyConfig
    {
        public static UserAccount GetUserAccountTokeenCompanyConfig(PartnersBusiness partnersBusiness)
        {
            return GetUserAccountTokeenCompanyConfig(partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Tokeen));
        }

        /// <summary>
        /// companyConfig must not be null, because its ConfigJson is read directly. What a null or
        /// mismatched JSON string yields is left to JsonHelper.
        /// </summary>
        public static UserAccount GetUserAccountTokeenCompanyConfig(CompanyPartnerConfig companyConfig)
        {
            return JsonHelper.Deserialize<UserAccount>(companyConfig.ConfigJson);
        }

        public static CompanyPartnerConfig SaveUserAccountTokeenCompanyConfig(PartnersBusiness partnersBusiness, UserAccount accountUser)
        {
            // Saved with null for the third argument (the call also asked validateIntegrationPending:
            // true, which this PartnersBusiness does not take); the company settings are stored as
            // the serialized UserAccount.
            return partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Tokeen, SerializeUserAccountTokeenCompanyConfig(accountUser), null);
        }

        public static string SerializeUserAccountTokeenCompanyConfig(UserAccount accountUser)
        {
            return JsonHelper.Serialize(accountUser);
        }

        public static ConfigAuth GetConfigAuthTokeenConfig(PartnersBusiness partnersBusiness)
        {
            return GetConfigAuthTokeenConfig(partnersBusiness.PartnerConfigGet(PartnersEnum.Tokeen));
        }

        /// <summary>
        /// This has the same precondition as the company overload: partnerConfig is dereferenced
        /// without a null check.
        /// </summary>
        public static ConfigAuth GetConfigAuthTokeenConfig(PartnerConfig partnerConfig)
        {
            return JsonHelper.Deserialize<ConfigAuth>(partnerConfig.ConfigJson);
        }

        public static PartnerConfig SaveConfigAuthTokeenConfig(PartnersBusiness partnersBusiness, ConfigAuth configAuth)
        {
            return partnersBusiness.PartnerConfigSave(PartnersEnum.Tokeen, SerializeConfigAuthTokeenConfig(configAuth));
        }

        /// <summary>
        /// Private, unlike the public UserAccount serializer, so outside code reaches it only
        /// through SaveConfigAuthTokeenConfig.
        /// </summary>
        static string SerializeConfigAuthTokeenConfig(ConfigAuth configAuth)
        {
            return JsonHelper.Serialize(configAuth);
        }
    }
}
