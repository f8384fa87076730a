/*
 * Loads and saves the delivery menu's QR code settings for the current installation through the
 * shared Database helper. Save writes the fields and then calls Get, so its caller receives the
 * record as read back after the write.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System.Data;

namespace RalsaZo.DataAccess.Configuration
{
    public class DeliveryMenuConfigDataAccess
    {

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DeliveryMenuConfigDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public DeliveryMenuConfig Get()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);

            // Unlike the other reads in these classes, this call states
            // CommandType.StoredProcedure explicitly.
            return Database.QueryFirstOrDefault<DeliveryMenuConfig>("DeliveryMenuConfigGet", dynamicParameters
                , this.logger, commandType: CommandType.StoredProcedure);

        }

        /// <summary>
        /// The result is a fresh read from Get, not the config passed in, so any values the store
        /// fills in or changes are reflected, at the cost of a second round trip. EnableQRCode and
        /// the four QR fields are sent together, so every one of them must be set before saving.
        /// </summary>
        public DeliveryMenuConfig Save(DeliveryMenuConfig config)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);
            dynamicParameters.Add("EnableQRCode", config.EnableQRCode);
            dynamicParameters.Add("QRCodeBase64", config.QRCodeBase64);
            dynamicParameters.Add("QRCodeBitly", config.QRCodeBitly);
            dynamicParameters.Add("QRCodeName", config.QRCodeName);
            dynamicParameters.Add("QRCodeDescription", config.QRCodeDescription);

            Database.Execute("DeliveryMenuConfigSave", dynamicParameters, this.logger, 180);

            return this.Get();
        }
    }
}
