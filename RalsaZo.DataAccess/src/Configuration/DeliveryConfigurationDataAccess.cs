/*
 * Lists and updates delivery types and the deliverymen assigned to them for the current
 * installation. ClientId is sent on every call to the named commands through the shared Database
 * helper. The DeliveryTypeID carried by the DeliveryType objects from ListAll is the key that the
 * other three methods take or set.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Configuration
{
    public class DeliveryConfigurationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DeliveryConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public List<DeliveryType> ListAll()
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            return Database.Query<DeliveryType>("GetDeliveryTypeList",
                dyParam, this.logger);
        }

        /// <summary>
        /// Only DeliveryTypeID is read from the argument; other properties changed on deliveryType
        /// are not sent, and the command run is DeliveryTypeActive.
        /// </summary>
        public void UpdateDeliveryType(DeliveryType deliveryType)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", this.installAttributes.ClientId);
            dynamicParameters.Add("DeliveryTypeID", deliveryType.DeliveryTypeID);
            Database.Execute("DeliveryTypeActive", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// Takes the bare id rather than a DeliveryType, and filters by both installation and
        /// delivery type.
        /// </summary>
        public List<Deliveryman> GetDeliverymanByDeliveryType(int deliveryTypeID)
        {
            var dyparam = new DynamicParameters();
            dyparam.Add("InstallID", installAttributes.ClientId);
            dyparam.Add("DeliveryTypeID", deliveryTypeID);
            return Database.Query<Deliveryman>("GetDeliverymanList",
                dyparam, this.logger);
        }

        /// <summary>
        /// Sends only Name and DeliveryTypeID from the deliveryman, and nothing is read back into
        /// the passed object.
        /// </summary>
        public void InseertDeliveryManDeliveryTypeID(Deliveryman deliveryman)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("installId", installAttributes.ClientId);
            dyParam.Add("name", deliveryman.Name);
            dyParam.Add("deliveryTypeID", deliveryman.DeliveryTypeID);
            Database.Execute("DeliverymanInsertWithDeliveryType", dyParam, logger, 180);
        }
    }
}
