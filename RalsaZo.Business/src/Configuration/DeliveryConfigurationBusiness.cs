/*
 * Passes delivery type and deliveryman operations to DeliveryConfigurationDataAccess, creating a
 * new data-access object for each call.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Models.Pos;

namespace RalsaZo.Business.Configuration
{
    public class DeliveryConfigurationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public DeliveryConfigurationBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public List<DeliveryType> GetDeliveryTypes()
        {
            return new DeliveryConfigurationDataAccess(this.installAttributes, this.logger).ListAll();
        }

        public DeliveryType UpdateDeliveryType(DeliveryType deliveryType)
        { 
            new DeliveryConfigurationDataAccess(this.installAttributes, this.logger).UpdateDeliveryType(deliveryType);

            // Returns the argument itself, not a record read back after the update.
            return deliveryType;
        }

        public List<Deliveryman> GetDeliveryManByDeliveryType (int deliveryTypeID)
        {
            // Lists the deliverymen for one delivery type id as the data layer returns them.
            return new DeliveryConfigurationDataAccess(this.installAttributes, this.logger).GetDeliverymanByDeliveryType(deliveryTypeID);
        }

        public Deliveryman DeliverymanInsertWithDeliveryType (Deliveryman deliveryman)
        {
            new DeliveryConfigurationDataAccess(this.installAttributes, this.logger).InseertDeliveryManDeliveryTypeID(deliveryman);

            // Like UpdateDeliveryType, this returns the instance that was passed in rather than a
            // reloaded one.
            return deliveryman;
        }

    }
}
