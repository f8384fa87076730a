/*
 * Reads and writes Shipay orders and point-of-sale configurations through stored procedures, and
 * every call sends the install's ClientId as InstallID. The save methods update when the object
 * already carries its ID and insert otherwise. The insert writes the new ID back onto the object,
 * and the save then re-reads the row by that ID so the caller gets the stored state. POS
 * configuration reads take two result sets, configuration rows and wallet rows, and attach the
 * wallets to their configuration. Wallets are written as a table-valued parameter built by
 * CreatePosWalletParameter.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;

using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Shipay;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners
{
    public class ShipayDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that each method sends as the InstallID parameter.
        /// </summary>
        private readonly InstallAttributes installAttributes;

        /// <summary>
        /// Passed through to every Database call made here.
        /// </summary>
        private readonly ILogger logger;

        public ShipayDataAccess(
            InstallAttributes installAttributes,
            ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Looks up by the internal ShipayOrderID key, and SaveOrder relies on it to return the row
        /// after writing.
        /// </summary>
        public virtual ShipayOrder GetOrder(
            int shipayOrderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ShipayOrderID", shipayOrderID);

            return Database.QuerySingleOrDefault<ShipayOrder>("ShipayOrderGet", parameters, logger);
        }

        /// <summary>
        /// Looks up by the OrderID string rather than by the internal ShipayOrderID key.
        /// </summary>
        public virtual ShipayOrder GetByOrderID(
            string orderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("OrderID", orderID);

            return Database.QuerySingleOrDefault<ShipayOrder>("ShipayOrderGetByOrderID", parameters, logger);
        }

        private int InsertOrder(
            ShipayOrder shipayOrder)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PartnerTransactionID", shipayOrder.PartnerTransactionID);
            parameters.Add("OrderReference", shipayOrder.OrderReference);
            // The wallet is sent as its WalletName, so shipayOrder.Wallet must not be null here.
            parameters.Add("Wallet", shipayOrder.Wallet.WalletName);
            parameters.Add("Total", shipayOrder.Total);
            parameters.Add("Status", shipayOrder.Status);
            parameters.Add("OrderID", shipayOrder.OrderID);
            parameters.Add("QrCode", shipayOrder.QrCode);

            // The scalar result of ShipayOrderInsert is taken as the new key and written onto the
            // order, which lets SaveOrder read ShipayOrderID.Value afterwards.
            var shipayOrderID = Database.ExecuteScalar("ShipayOrderInsert", parameters, logger);
            shipayOrder.ShipayOrderID = shipayOrderID;

            return shipayOrderID;
        }

        /// <summary>
        /// Sends only Status, OrderID and QrCode besides the keys, so fields sent at insert such as
        /// Total, Wallet and PartnerTransactionID are not passed on this path.
        /// </summary>
        private void UpdateOrder(
            ShipayOrder shipayOrder)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ShipayOrderID", shipayOrder.ShipayOrderID);
            parameters.Add("Status", shipayOrder.Status);
            parameters.Add("OrderID", shipayOrder.OrderID);
            parameters.Add("QrCode", shipayOrder.QrCode);

            Database.Execute("ShipayOrderUpdate", parameters, logger);
        }

        public virtual ShipayOrder SaveOrder(
            ShipayOrder shipayOrder)
        {
            // An order with an ID is treated as existing: ShipayOrderID 42 leads to UpdateOrder,
            // while null leads to InsertOrder, which fills the ID in.
            if (shipayOrder.ShipayOrderID.HasValue)
                UpdateOrder(shipayOrder);
            else
                InsertOrder(shipayOrder);

            // Both branches leave ShipayOrderID set, so .Value holds the key used to reload the
            // saved row.
            return GetOrder(shipayOrder.ShipayOrderID.Value);
        }

        /// <summary>
        /// Follows the InsertOrder pattern but also sends the wallet list as a table-valued
        /// parameter, and stores the returned key on the object before returning it.
        /// </summary>
        private int InsertPosConfiguration(
            ShipayPosConfiguration shipayPosConfiguration)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PosID", shipayPosConfiguration.PosID);
            parameters.Add("ClientID", shipayPosConfiguration.ClientID);
            parameters.Add("RefreshToken", shipayPosConfiguration.RefreshToken);
            parameters.Add("Active", shipayPosConfiguration.Active);
            parameters.Add("Wallets", Database.GetTableValueParameter(CreatePosWalletParameter(shipayPosConfiguration.Wallets),
                    "dbo.ShipayPosConfigurationWalletTableType"));

            shipayPosConfiguration.ShipayPosConfigurationID = Database.ExecuteScalar("ShipayPosConfigurationInsert", parameters, logger);

            return shipayPosConfiguration.ShipayPosConfigurationID.Value;
        }

        private void UpdatePosConfiguration(
            ShipayPosConfiguration shipayPosConfiguration)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ShipayPosConfigurationID", shipayPosConfiguration.ShipayPosConfigurationID.Value);
            parameters.Add("PosID", shipayPosConfiguration.PosID);
            parameters.Add("ClientID", shipayPosConfiguration.ClientID);
            parameters.Add("RefreshToken", shipayPosConfiguration.RefreshToken);
            parameters.Add("Active", shipayPosConfiguration.Active);
            // The whole wallet list is sent again on each update, built the same way as for the
            // insert.
            parameters.Add("Wallets", Database.GetTableValueParameter(CreatePosWalletParameter(shipayPosConfiguration.Wallets),
                    "dbo.ShipayPosConfigurationWalletTableType"));

            Database.Execute("ShipayPosConfigurationUpdate", parameters, logger);
        }

        public virtual ShipayPosConfiguration GetPosConfiguration(
            int posConfigurationID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ShipayPosConfigurationID", posConfigurationID);

            // Result1 holds configuration rows, of which only the first is used, and Result2 holds
            // wallet rows, which are all attached to that configuration; with no configuration row
            // the method returns null and the wallets are dropped.
            var resultMultiple = Database.QueryMultiple<ShipayPosConfiguration, ShipayWallet>("ShipayPosConfigurationGet", parameters, logger);
            var shipayPosConfiguration = resultMultiple.Result1.FirstOrDefault();
            if (null != shipayPosConfiguration)
                shipayPosConfiguration.Wallets = resultMultiple.Result2;

            return shipayPosConfiguration;
        }

        public virtual ShipayPosConfiguration GetPosConfigurationByPosID(
            int posID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PosID", posID);

            // Same two-result-set shape as GetPosConfiguration, keyed by PosID instead of the
            // configuration ID.
            var resultMultiple = Database.QueryMultiple<ShipayPosConfiguration, ShipayWallet>("ShipayPosConfigurationGetByPosID", parameters, logger);
            var shipayPosConfiguration = resultMultiple.Result1.FirstOrDefault();
            if (null != shipayPosConfiguration)
                shipayPosConfiguration.Wallets = resultMultiple.Result2;

            return shipayPosConfiguration;
        }

        public virtual ShipayPosConfiguration SavePosConfiguration(
            ShipayPosConfiguration shipayPosConfiguration)
        {
            // Mirrors SaveOrder: update when the ID is present, otherwise insert, which stores the
            // new ID, then reload the configuration together with its wallets.
            if (shipayPosConfiguration.ShipayPosConfigurationID.HasValue)
                UpdatePosConfiguration(shipayPosConfiguration);
            else
                InsertPosConfiguration(shipayPosConfiguration);

            return GetPosConfiguration(shipayPosConfiguration.ShipayPosConfigurationID.Value);
        }

        public virtual List<ShipayPosConfiguration> ListPosConfiguration()
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var resultMultiple = Database.QueryMultiple<ShipayPosConfiguration, ShipayWallet>("ShipayPosConfigurationList", parameters, logger);

            var shipayPosConfigurations = resultMultiple.Result1;
            if (null != shipayPosConfigurations)
            {
                var shipayWallets = resultMultiple.Result2;
                // Wallets arrive as one flat set for all configurations and are grouped by PosID;
                // a configuration with PosID 3 gets every wallet row whose PosID is 3, and one
                // with no matching rows gets an empty list.
                foreach (var shipayConfig in shipayPosConfigurations)
                    shipayConfig.Wallets = shipayWallets.Where(x => x.PosID == shipayConfig.PosID).ToList();
            }

            return shipayPosConfigurations;
        }

        /// <summary>
        /// Deactivates one wallet entry by its ShipayPosConfigurationWalletID without sending the
        /// rest of the configuration.
        /// </summary>
        public virtual void DeactivePosConfigurationWallet(
           int posConfigurationWalletID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ShipayPosConfigurationWalletID", posConfigurationWalletID);

            Database.Execute("ShipayPosConfigurationWalletDeactivate", parameters, logger);
        }

        /// <summary>
        /// Builds the rows for the wallet table-valued parameter; values are placed by position, so
        /// each object array must keep ShipayPosConfigurationWalletID, PaymentConditionID, Active,
        /// ExternalWalletID in the order the columns are added.
        /// </summary>
        private DataTable CreatePosWalletParameter(
            List<ShipayWallet> shipayWallets)
        {
            var posWalletsParameter = new DataTable();

            posWalletsParameter.Columns.Add("ShipayPosWalletID", typeof(int));
            posWalletsParameter.Columns.Add("PaymentConditionID", typeof(int));
            posWalletsParameter.Columns.Add("Active", typeof(bool));
            posWalletsParameter.Columns.Add("ExternalWalletID", typeof(string));

            // A null wallet list yields an empty table, so insert and update still send a Wallets
            // parameter.
            foreach (var shipayWallet in shipayWallets ?? new List<ShipayWallet>())
            {
                posWalletsParameter.Rows.Add(new object[]
                {
                    shipayWallet.ShipayPosConfigurationWalletID,
                    shipayWallet.PaymentConditionID,
                    shipayWallet.Active,
                    shipayWallet.ExternalWalletID
                });
            }

            return posWalletsParameter;
        }
    }
}
