/*
 * Lists, inserts, updates and deletes the shipping configuration rows of the current install
 * through the shared Database helper. Each method builds fresh DynamicParameters that start with
 * the install's ClientId as installID. Insert and Update add each nullable field only when it has
 * a value, so an empty field is left out of the command entirely instead of being sent as null.
 * Insert also writes the returned key back onto the model.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Marketplace
{
    public class MarketplaceConfigurationShippingDataAccess
    {
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public MarketplaceConfigurationShippingDataAccess(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns every row the list command yields for this install, mapped to the model.
        /// </summary>
        public List<MarketplaceConfigurationShipping> List()
        {
            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);

            var marketplaceConfigurationShipping = Database.Query<MarketplaceConfigurationShipping>("MarketplaceConfigurationShippingList", p, logger);

            return marketplaceConfigurationShipping;
        }

        public void Insert(RalsaZo.Models.Marketplace.MarketplaceConfigurationShipping shipping)
        {
            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);
            p.Add("marketplaceConfigurationShippingTypeID", shipping.MarketplaceConfigurationShippingTypeID);
            // Each check adds a parameter only when the field has a value, and .Value unwraps the
            // nullable so the plain value is bound. For example, with StateID 12 and CityID null,
            // stateID=12 is sent and cityID is not sent at all. The command itself decides what an
            // absent argument means.
            if (shipping.StateID != null)
                p.Add("stateID", shipping.StateID.Value);
            if (shipping.MinimumValue != null)
                p.Add("minimumValue", shipping.MinimumValue.Value);
            if (shipping.MaximumPercentageValue != null)
                p.Add("maximumPercentageValue", shipping.MaximumPercentageValue.Value);
            if (shipping.DeliveryTime != null)
                p.Add("deliveryTime", shipping.DeliveryTime.Value);
            if (shipping.Value != null)
                p.Add("value", shipping.Value.Value);
            if (shipping.CityID != null)
                p.Add("cityID", shipping.CityID.Value);

            // The scalar result becomes the ID on the passed-in model, so callers read the new key
            // from that object.
            var shippinConfigurationID = Database.ExecuteScalar("MarketplaceConfigurationShippingInsert", p, logger);

            shipping.MarketplaceConfigurationShippingID = shippinConfigurationID;
        }

        /// <summary>
        /// Handles optional fields the same way as Insert and adds the ID of the row to change.
        /// Because null fields are omitted, this method cannot send an explicit null to clear a
        /// field.
        /// </summary>
        public void Update(RalsaZo.Models.Marketplace.MarketplaceConfigurationShipping shipping)
        {
            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);
            p.Add("marketplaceConfigurationShippingID", shipping.MarketplaceConfigurationShippingID);
            p.Add("marketplaceConfigurationShippingTypeID", shipping.MarketplaceConfigurationShippingTypeID);
            if (shipping.StateID != null)
                p.Add("stateID", shipping.StateID.Value);
            if (shipping.MinimumValue != null)
                p.Add("minimumValue", shipping.MinimumValue.Value);
            if (shipping.MaximumPercentageValue != null)
                p.Add("maximumPercentageValue", shipping.MaximumPercentageValue.Value);
            if (shipping.DeliveryTime != null)
                p.Add("deliveryTime", shipping.DeliveryTime.Value);
            if (shipping.Value != null)
                p.Add("value", shipping.Value.Value);
            if (shipping.CityID != null)
                p.Add("cityID", shipping.CityID.Value);

            Database.Execute("MarketplaceConfigurationShippingUpdate", p, logger);
        }

        /// <summary>
        /// Sends the row ID together with installID, and nothing is read back.
        /// </summary>
        public void Delete(int marketplaceConfigurationShippingID)
        {
            var p = new DynamicParameters();

            p.Add("installID", installAttributes.ClientId);
            p.Add("marketplaceConfigurationShippingID", marketplaceConfigurationShippingID);

            Database.Execute("MarketplaceConfigurationShippingDelete", p, logger);
        }
    }
}
