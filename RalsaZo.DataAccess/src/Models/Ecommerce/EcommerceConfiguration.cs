/*
 * Storefront settings of one install in a single object. It holds activation flags for banner,
 * custom domain, gift, Ebit, Google Analytics, header background, stock and adult content, and
 * texts for the policies, about, location, legal and search engine. It also holds social and
 * contact fields, template name and colors, and posting and withdrawal delays. Carrier
 * configurations, mini banners and the main banner hang off it, and CarrierConfigurations uses the
 * B2cIntegration model through an alias.
 */
using System.Collections.Generic;
using EcommerceCarrierConfiguration = RalsaZo.Models.B2cIntegration.EcommerceCarrierConfiguration;

namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceConfiguration
    {
        public string AboutText { get; set; }
        public bool ActivateAdultContent { get; set; }
        public bool ActivateBanner { get; set; }
        public bool ActivateCustomDomain { get; set; }
        public bool ActivateEbit { get; set; }
        public bool ActivateGift { get; set; }
        public bool ActivateGoogleAnalytics { get; set; }
        public bool ActivateHeaderBackground { get; set; }
        public bool ActivateStock { get; set; }
        public string AvailableShippingMethods { get; set; }
        public string BannerLink { get; set; }
        public string BannerText { get; set; }
        public string BannerUrl { get; set; }
        public int BuscapeID { get; set; }
        public List<EcommerceCarrierConfiguration> CarrierConfigurations { get; set; }
        public string CustomDomain { get; set; }
        /// <summary>
        /// Nullable, unlike the int BuscapeID, so a missing Ebit ID reads as null where a missing
        /// Buscape ID reads as 0.
        /// </summary>
        public int? EbitID { get; set; }
        public string EbitName { get; set; }
        public string Email { get; set; }
        public string Facebook { get; set; }
        /// <summary>
        /// A double, not decimal like SaleValue and DiscountValue in the catalog models.
        /// </summary>
        public double GiftPrice { get; set; }
        public string GoogleAnalyticsID { get; set; }
        /// <summary>
        /// An int despite its Has prefix, so it can hold values other than 0 and 1.
        /// </summary>
        public int HasSpecialTemplate { get; set; }
        public string HeaderBackground { get; set; }
        public int InSiteItemsAmount { get; set; }
        public string Instagram { get; set; }
        public int InstallID { get; set; }
        public bool IsActive { get; set; }
        public bool IsPublished { get; set; }
        public string LegalInformation { get; set; }
        public string LocationText { get; set; }
        public string LogoUrl { get; set; }
        public string PhoneNumber { get; set; }
        public int PostingDelay { get; set; }
        public string PrivacyPolicy { get; set; }
        public string ReplacementPolicy { get; set; }
        public string ReturnPolicy { get; set; }
        public string SearchEngineDescription { get; set; }
        public string SearchSuggestions { get; set; }
        public string ShippingPolicy { get; set; }
        public string TemplateColor { get; set; }
        public string TemplateColor2 { get; set; }
        public string TemplateName { get; set; }
        public string Twitter { get; set; }
        public string UseTerms { get; set; }
        public string Whatsapp { get; set; }
        public int WithdrawalDelay { get; set; }
        /// <summary>
        /// Uses camelCase names, unlike every other property here; anything binding by name must
        /// match this casing.
        /// </summary>
        public List<EcommerceConfigurationMiniBanner> ecommerceConfigurationMiniBanners { get; set; }
        public EcommerceMainBanner ecommerceMainBanner { get; set; }
    }
}
