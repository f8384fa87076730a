/*
 * Assembles the bar tab configuration for reading and writes it back. Get takes the stored
 * configuration and attaches three lookup lists (deliverymen, delivery types and change reasons),
 * each loaded by its own data-access object that shares the install attributes and logger. Save
 * hands the object to the data layer without validation.
 */
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Pos;
using System.Collections.Generic;

namespace RalsaZo.Business.Configuration
{
    public class BarTabConfigurationBusiness
    {
        #region Constructors

        public BarTabConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Methods

        public BarTabConfiguration Get()
        {
            // The lists below are assigned onto this returned object, so a null result here throws
            // before any list is loaded.
            var result = new BarTabConfigurationDataAccess(installAttributes, logger).Get();
            result.DeliverymanList = new DeliverymanDataAccess(installAttributes, logger).List();
            result.DeliveryTypeList = new DeliveryTypeDataAccess(installAttributes, logger).List();
            result.BarTabChangeReasonList = new BarTabChangeReasonDataAccess(installAttributes, logger).List();
            return result;
        }

        /// <summary>
        /// Delegates directly; any lookup lists attached by Get travel along with the object.
        /// </summary>
        public void Save(BarTabConfiguration barTabConfiguration)
        {
            new BarTabConfigurationDataAccess(installAttributes, logger).Save(barTabConfiguration);
        }
        #endregion

        #region Fields

        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion
    }
}
