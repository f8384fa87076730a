/*
 * Reads and writes one install's storefront settings through stored procedures, always scoping
 * each call with the install's ClientId. Get runs a single procedure that returns six result sets
 * and assembles them into one configuration: the settings row or a default when none exists, the
 * carriers with their state and city attached, the mini banners and the main banner. Insert and
 * Update flatten a configuration into named parameters, send its mini banners as a table-valued
 * parameter, then stamp the install id onto the object they were given. The other methods cover
 * main banners, custom domain checks, carriers, highlighted items, URLs and agreements. The
 * private builders turn lists into DataTables whose column order must match the matching database
 * table types.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EcommerceCarrierConfiguration = RalsaZo.Models.B2cIntegration.EcommerceCarrierConfiguration;

namespace RalsaZo.DataAccess
{
    /// <summary>
    /// Every method builds its own DynamicParameters and makes one Database call, so an instance
    /// holds no per-call state and calls can come in any order.
    /// </summary>
    public class EcommerceConfigurationDataAccess
    {
        /// <summary>
        /// ClientId is the install id passed to every procedure; SourceId only chooses the default
        /// template in Get.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed through to each Database call.
        /// </summary>
        private readonly ILogger logger;

        public EcommerceConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Never returns null: a missing settings row is replaced by a default object, and the
        /// carrier, mini-banner and main-banner parts are still filled from the same query.
        /// </summary>
        public EcommerceConfiguration Get()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);

            // The six type arguments map in order to the six result sets the procedure returns
            // (Result1 to Result6), so reordering them or the procedure's selects would bind rows
            // to the wrong types.
            var response = Database.QueryMultiple<EcommerceConfiguration, EcommerceCarrierConfiguration, RalsaZo.Models.Location.State, RalsaZo.Models.Location.City,
                EcommerceConfigurationMiniBanner, EcommerceMainBanner>("EcommerceConfigurationGet", parameters, logger, commandTimeout: 180); ;

            // Only the first settings row is used; any further rows in the first set are ignored.
            var result = response.Result1.FirstOrDefault();

            // With no stored settings, a default is built so callers can render a store before it
            // is configured.
            if (result == null)
            {
                // Text fields default to empty strings rather than null. SourceId picks the
                // template: 67 gives TemplateName "template-4" and HasSpecialTemplate 1, while any
                // other value, or null attributes, gives "template-3" and 0.
                // AvailableShippingMethods defaults to the comma-separated "1,2,3" and every
                // Activate flag to false.
                result = new EcommerceConfiguration
                {
                    LogoUrl = "",
                    HeaderBackground = "",
                    PhoneNumber = "",
                    Email = "",
                    SearchSuggestions = "",
                    SearchEngineDescription = "",
                    TemplateName = installAttributes?.SourceId == 67 ? "template-4" : "template-3",
                    TemplateColor = "",
                    AboutText = "",
                    LocationText = "",
                    ShippingPolicy = "",
                    LegalInformation = "",
                    UseTerms = "",
                    PrivacyPolicy = "",
                    ReplacementPolicy = "",
                    ReturnPolicy = "",
                    Facebook = "",
                    Twitter = "",
                    Instagram = "",
                    EbitName = "",
                    EbitID = null,
                    PostingDelay = 0,
                    WithdrawalDelay = 0,
                    GiftPrice = 0.00,
                    GoogleAnalyticsID = "",
                    AvailableShippingMethods = "1,2,3",
                    ActivateStock = false,
                    CustomDomain = "",
                    ActivateAdultContent = false,
                    ActivateBanner = false,
                    BannerUrl = "",
                    BannerLink = "",
                    BannerText = "",
                    ActivateEbit = false,
                    ActivateGift = false,
                    ActivateGoogleAnalytics = false,
                    ActivateCustomDomain = false,
                    ActivateHeaderBackground = false,
                    IsActive = false,
                    IsPublished = false,
                    InSiteItemsAmount = 0,
                    HasSpecialTemplate = installAttributes?.SourceId == 67 ? 1 : 0
                };
            }

            // Carriers are attached even to a default configuration, so a store with no settings
            // row can still list carriers.
            result.CarrierConfigurations = response.Result2;

            // The loop runs only for a non-empty carrier list; each carrier looks up its state and
            // city in the third and fourth result sets.
            if (result.CarrierConfigurations != null && result.CarrierConfigurations.Any())
                foreach (var carrier in result.CarrierConfigurations)
                {
                    // Takes the first state whose StateID matches; with no match UF stays null.
                    if(response.Result3 != null)
                        carrier.UF = response.Result3.FirstOrDefault(x => x.StateID == carrier.StateID);

                    // Same lookup by CityID against the city set; no match leaves City null.
                    if (response.Result4 != null)
                        carrier.City = response.Result4.FirstOrDefault(x => x.CityID == carrier.CityID);
                }

             // Assigned as returned, with no empty-list default.
             result.ecommerceConfigurationMiniBanners = response.Result5;
            // When the sixth set has no rows, an empty EcommerceMainBanner is used so callers get
            // an object instead of null.
            result.ecommerceMainBanner = response.Result6.Count > 0 ? response.Result6.FirstOrDefault() : new EcommerceMainBanner();

            return result;
        }

        /// <summary>
        /// Unlike Update, sends no Whatsapp parameter. The passed object is changed in place and
        /// returned, not copied.
        /// </summary>
        public EcommerceConfiguration Insert(EcommerceConfiguration config)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("LogoUrl", config.LogoUrl);
            parameters.Add("PhoneNumber", config.PhoneNumber);
            parameters.Add("Email", config.Email);
            parameters.Add("Facebook", config.Facebook);
            parameters.Add("Twitter", config.Twitter);
            parameters.Add("Instagram", config.Instagram);
            parameters.Add("SearchSuggestions", config.SearchSuggestions);
            parameters.Add("SearchEngineDescription", config.SearchEngineDescription);
            parameters.Add("TemplateName", config.TemplateName);
            parameters.Add("TemplateColor", config.TemplateColor);
            parameters.Add("AboutText", config.AboutText);
            parameters.Add("LocationText", config.LocationText);
            parameters.Add("ShippingPolicy", config.ShippingPolicy);
            parameters.Add("LegalInformation", config.LegalInformation);
            parameters.Add("UseTerms", config.UseTerms);
            parameters.Add("PrivacyPolicy", config.PrivacyPolicy);
            parameters.Add("ReplacementPolicy", config.ReplacementPolicy);
            parameters.Add("ActivateHeaderBackground", config.ActivateHeaderBackground);
            parameters.Add("HeaderBackground", config.HeaderBackground);
            parameters.Add("ActivateEbit", config.ActivateEbit);
            parameters.Add("EbitName", config.EbitName);
            parameters.Add("EbitID", config.EbitID);
            parameters.Add("BuscapeID", config.BuscapeID);
            parameters.Add("ActivateGoogleAnalytics", config.ActivateGoogleAnalytics);
            parameters.Add("GoogleAnalyticsID", config.GoogleAnalyticsID);
            parameters.Add("AvailableShippingMethods", config.AvailableShippingMethods);
            parameters.Add("ActivateCustomDomain", config.ActivateCustomDomain);
            parameters.Add("CustomDomain", config.CustomDomain);
            parameters.Add("ActivateAdultContent", config.ActivateAdultContent);
            parameters.Add("ActivateBanner", config.ActivateBanner);
            parameters.Add("BannerUrl", config.BannerUrl);
            parameters.Add("BannerLink", config.BannerLink);
            parameters.Add("BannerText", config.BannerText);
            parameters.Add("ActivateStock", config.ActivateStock);
            parameters.Add("ActivateGift", config.ActivateGift);
            parameters.Add("GiftPrice", config.GiftPrice);
            parameters.Add("IsPublished", config.IsPublished);
            parameters.Add("IsActive", config.IsActive);
            parameters.Add("PostingDelay", config.PostingDelay);
            parameters.Add("WithdrawalDelay", config.WithdrawalDelay);
            parameters.Add("ReturnPolicy", config.ReturnPolicy);
            parameters.Add("TemplateColor2", config.TemplateColor2);
            parameters.Add("HasSpecialTemplate", config.HasSpecialTemplate);
            // The mini banners go as one table-valued parameter of
            // dbo.ConfigurationMiniBannerTableType; a null or empty list becomes a table with no
            // rows.
            parameters.Add("MiniBannersList", Database.GetTableValueParameter(CreateMiniBannersParameter(config.ecommerceConfigurationMiniBanners), "dbo.ConfigurationMiniBannerTableType"));

            Database.Execute("EcommerceConfigurationInsert", parameters, logger, commandTimeout: 180);

            // The install id comes from installAttributes, not from the caller, so any InstallID
            // already on config is overwritten.
            config.InstallID = installAttributes.ClientId;

            return config;
        }

        /// <summary>
        /// Mirrors Insert parameter for parameter and also passes Whatsapp; the row is picked by
        /// the install id, not by a value on config.
        /// </summary>
        public EcommerceConfiguration Update(EcommerceConfiguration config)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("LogoUrl", config.LogoUrl);
            parameters.Add("PhoneNumber", config.PhoneNumber);
            parameters.Add("Email", config.Email);
            parameters.Add("Facebook", config.Facebook);
            parameters.Add("Twitter", config.Twitter);
            parameters.Add("Instagram", config.Instagram);
            parameters.Add("SearchSuggestions", config.SearchSuggestions);
            parameters.Add("SearchEngineDescription", config.SearchEngineDescription);
            parameters.Add("TemplateName", config.TemplateName);
            parameters.Add("TemplateColor", config.TemplateColor);
            parameters.Add("AboutText", config.AboutText);
            parameters.Add("LocationText", config.LocationText);
            parameters.Add("ShippingPolicy", config.ShippingPolicy);
            parameters.Add("LegalInformation", config.LegalInformation);
            parameters.Add("UseTerms", config.UseTerms);
            parameters.Add("PrivacyPolicy", config.PrivacyPolicy);
            parameters.Add("ReplacementPolicy", config.ReplacementPolicy);
            parameters.Add("ActivateHeaderBackground", config.ActivateHeaderBackground);
            parameters.Add("HeaderBackground", config.HeaderBackground);
            parameters.Add("ActivateEbit", config.ActivateEbit);
            parameters.Add("EbitName", config.EbitName);
            parameters.Add("EbitID", config.EbitID);
            parameters.Add("BuscapeID", config.BuscapeID);
            parameters.Add("ActivateGoogleAnalytics", config.ActivateGoogleAnalytics);
            parameters.Add("GoogleAnalyticsID", config.GoogleAnalyticsID);
            parameters.Add("AvailableShippingMethods", config.AvailableShippingMethods);
            parameters.Add("ActivateCustomDomain", config.ActivateCustomDomain);
            parameters.Add("CustomDomain", config.CustomDomain);
            parameters.Add("ActivateAdultContent", config.ActivateAdultContent);
            parameters.Add("ActivateBanner", config.ActivateBanner);
            parameters.Add("BannerUrl", config.BannerUrl);
            parameters.Add("BannerLink", config.BannerLink);
            parameters.Add("BannerText", config.BannerText);
            parameters.Add("ActivateStock", config.ActivateStock);
            parameters.Add("ActivateGift", config.ActivateGift);
            parameters.Add("GiftPrice", config.GiftPrice);
            parameters.Add("IsPublished", config.IsPublished);
            parameters.Add("IsActive", config.IsActive);
            parameters.Add("PostingDelay", config.PostingDelay);
            parameters.Add("WithdrawalDelay", config.WithdrawalDelay);
            parameters.Add("ReturnPolicy", config.ReturnPolicy);
            parameters.Add("TemplateColor2", config.TemplateColor2);
            parameters.Add("HasSpecialTemplate", config.HasSpecialTemplate);
            parameters.Add("Whatsapp", config.Whatsapp);
            // Same mini-banner table as Insert, so the procedure receives the whole list in a
            // single call.
            parameters.Add("MiniBannersList", Database.GetTableValueParameter(CreateMiniBannersParameter(config.ecommerceConfigurationMiniBanners), "dbo.ConfigurationMiniBannerTableType"));

            Database.Execute("EcommerceConfigurationUpdate", parameters, logger, commandTimeout: 180);

            // As in Insert, the caller's object gets the install id and is returned as the same
            // instance.
            config.InstallID = installAttributes.ClientId;

            return config;
        }

        /// <summary>
        /// Returns the int the insert procedure yields as its scalar; unlike most calls here, no
        /// commandTimeout is passed.
        /// </summary>
        public int InsertMainBanner(EcommerceMainBanner mainBanner)
        {

            var parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("Title", mainBanner.Title);
            parameters.Add("SubTitle", mainBanner.SubTitle);
            parameters.Add("Link", mainBanner.Link);
            parameters.Add("Image", mainBanner.Image);
            parameters.Add("Text", mainBanner.Text);
            parameters.Add("StartDate", mainBanner.StartDate);
            parameters.Add("EndDate", mainBanner.EndDate);
            parameters.Add("IsActive", mainBanner.IsActive);
            parameters.Add("Type", mainBanner.Type);
            parameters.Add("RedirectBannerType", mainBanner.RedirectBannerType);
            parameters.Add("RedirectName", mainBanner.RedirectName);

            return Database.ExecuteScalar("EcommerceMainBannerInsert", parameters, logger);
        }

        /// <summary>
        /// The banner is found by MainBannerID together with the install id; every other field is
        /// sent as given, so the caller must supply the full banner.
        /// </summary>
        public void UpdateMainBanner(EcommerceMainBanner mainBanner)
        {

            var parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("MainBannerID", mainBanner.MainBannerID);
            parameters.Add("Title", mainBanner.Title);
            parameters.Add("SubTitle", mainBanner.SubTitle);
            parameters.Add("Link", mainBanner.Link);
            parameters.Add("Image", mainBanner.Image);
            parameters.Add("Text", mainBanner.Text);
            parameters.Add("StartDate", mainBanner.StartDate);
            parameters.Add("EndDate", mainBanner.EndDate);
            parameters.Add("IsActive", mainBanner.IsActive);
            parameters.Add("Type", mainBanner.Type);
            parameters.Add("RedirectBannerType", mainBanner.RedirectBannerType);
            parameters.Add("RedirectName", mainBanner.RedirectName);

            Database.Execute("EcommerceMainBannerUpdate", parameters, logger, commandTimeout: 180);

        }

        /// <summary>
        /// True only when the procedure's scalar equals 1; any other value, including 0, means
        /// unavailable. The install id goes along with the domain.
        /// </summary>
        public bool CheckCustomDomainAvailability(string customDomain)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("customDomain", customDomain);

            return Database.ExecuteScalar("AvailabilityCustomDomain", parameters, logger) == 1;

        }

        /// <summary>
        /// The whole list is sent in one call as a dbo.CarrierConfigurationTableType table; a null
        /// or empty list sends a table with no rows.
        /// </summary>
        public void CarrierConfigurationInsert(List<EcommerceCarrierConfiguration> ecommerceCarriers)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("CarrierConfiguration", Database.GetTableValueParameter(CreateEcommerceCarrierParameter(ecommerceCarriers), "dbo.CarrierConfigurationTableType"));

            Database.Execute("CarrierConfigurationInsert", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Returns the procedure's rows for this install, typed as EcommerceHighlightedItem.
        /// </summary>
        public List<EcommerceHighlightedItem> ListHighlightedItems()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<EcommerceHighlightedItem>("EcommerceListHighlightedItems", parameters, logger);
        }

        /// <summary>
        /// Builds the rows for SaveHighlightedItems. DataRowCollection.Add assigns values by
        /// position, so the argument order must match the column order ItemID, Position.
        /// </summary>
        private DataTable CreateHighlightedItemsParameter(List<EcommerceHighlightedItem> highlightedItems)
        {
            DataTable table = new DataTable();
            table.Columns.Add("ItemID", typeof(int));
            table.Columns.Add("Position", typeof(int));

            // A null or empty list gives a two-column table with no rows, which is still sent.
            if (highlightedItems != null && highlightedItems.Count > 0)
                foreach (var highlightedItem in highlightedItems)
                {
                    table.Rows.Add(
                        highlightedItem.ItemID,
                        highlightedItem.Position
                    );
                }

            return table;
        }
        /// <summary>
        /// Column names and order must match dbo.ConfigurationMiniBannerTableType, since Rows.Add
        /// fills columns by position. Each row takes InstallID from the banner itself, not from
        /// installAttributes.
        /// </summary>
        private DataTable CreateMiniBannersParameter(List<EcommerceConfigurationMiniBanner> ecommerceConfigurationMiniBanners)
        {
            DataTable table = new DataTable();
            table.Columns.Add("id_omega", typeof(int));
            table.Columns.Add("in_mini_banner_type", typeof(int));
            table.Columns.Add("ds_description", typeof(string));
            table.Columns.Add("in_active", typeof(bool));

            // Null or empty input gives a four-column table with no rows, so Insert and Update
            // still send a valid table.
            if (ecommerceConfigurationMiniBanners != null && ecommerceConfigurationMiniBanners.Count > 0)
                foreach (var miniBanner in ecommerceConfigurationMiniBanners)
                {
                    table.Rows.Add(
                        miniBanner.InstallID,
                        miniBanner.TypeID,
                        miniBanner.Description,
                        miniBanner.Active
                    );
                }

            return table;
        }

        /// <summary>
        /// Nine columns filled by position: State, min and max values, delivery time, state and
        /// city ids, zipcode range, platform id. The argument order in Rows.Add must follow this
        /// column order.
        /// </summary>
        private DataTable CreateEcommerceCarrierParameter(List<EcommerceCarrierConfiguration> carrierConfigurations)
        {
            DataTable table = new DataTable();
            table.Columns.Add("State", typeof(string));
            table.Columns.Add("MinimumValue", typeof(double));
            table.Columns.Add("MaximumValue", typeof(double));
            table.Columns.Add("DeliveryTime", typeof(int));
            table.Columns.Add("StateID", typeof(int));
            table.Columns.Add("CityID", typeof(int));
            table.Columns.Add("ZipcodeFrom", typeof(int));
            table.Columns.Add("ZipcodeTo", typeof(int));
            table.Columns.Add("B2cPlaformID", typeof(int));

            // The foreach below is the body of this if even with the blank line between them; null
            // or empty input returns a table with columns and no rows.
            if (carrierConfigurations != null && carrierConfigurations.Count > 0)

                foreach (var carrierConfiguration in carrierConfigurations)
                {
                    table.Rows.Add(
                        carrierConfiguration.State,
                        carrierConfiguration.MinimumValue,
                        carrierConfiguration.MaximumValue,
                        carrierConfiguration.DeliveryTime,
                        carrierConfiguration.StateID,
                        carrierConfiguration.CityID,
                        carrierConfiguration.ZipcodeFrom,
                        carrierConfiguration.ZipcodeTo,
                        carrierConfiguration.B2cPlaformID
                        );
                }
            return table;
        }

        /// <summary>
        /// Sends the full list in one call as a dbo.EcommerceHighlightedItemsTableType table. The
        /// result is always true once Execute returns, so it does not report how many items were
        /// saved.
        /// </summary>
        public bool SaveHighlightedItems(List<EcommerceHighlightedItem> highlightedItems)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("HighlightedItems", Database.GetTableValueParameter(CreateHighlightedItemsParameter(highlightedItems), "dbo.EcommerceHighlightedItemsTableType"));

            Database.Execute("EcommerceSaveHighlightedItems", parameters, logger, commandTimeout: 180);

            return true;
        }

        /// <summary>
        /// Returns the URL rows the procedure yields for this install.
        /// </summary>
        public List<EcommerceUrl> ListEcommerceUrls()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<EcommerceUrl>("EcommerceUrlList", parameters, logger);
        }

        /// <summary>
        /// Returns nothing; instead the passed agreement gets the install id and the new id from
        /// the procedure's scalar. For example, a scalar of 42 leaves EcommerceAgreementID set to
        /// 42.
        /// </summary>
        public void InsertEcommerceAgreement(EcommerceAgreement ecommerceAgreement)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ecommerceAgreementTypeID", ecommerceAgreement.EcommerceAgreementTypeID);
            int ecommerceAgreementID = Database.ExecuteScalar("EcommerceAgreementInsert", parameters, logger);
            ecommerceAgreement.InstallID = installAttributes.ClientId;
            ecommerceAgreement.EcommerceAgreementID = ecommerceAgreementID;
        }

        /// <summary>
        /// Unlike the other calls, passes CommandType.StoredProcedure explicitly; only the first
        /// returned row is mapped.
        /// </summary>
        public EcommerceAgreementEmailInformation GetEcommerceAgreementEmailInformation()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.QueryFirstOrDefault<EcommerceAgreementEmailInformation>("EcommerceAgreementEmailInformationGet", parameters, logger, CommandType.StoredProcedure);
        }
    }
}
