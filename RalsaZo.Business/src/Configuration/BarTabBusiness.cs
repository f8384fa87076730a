/*
 * Passes bar tab number ranges and single bar tab updates straight to
 * BarTabConfigurationDataAccess. Each call builds a new data-access object from the stored install
 * attributes and logger, and no validation or change of the values happens in this layer.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;

namespace RalsaZo.Business.Configuration
{
    public class BarTabBusiness
    {
        #region Constructors

        public BarTabBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the list from the data layer's InsertRange for these bounds, unchanged.
        /// </summary>
        public List<BarTab> SaveRange(int firstNumber, int lastNumber)
        {
            return new BarTabConfigurationDataAccess(installAttributes, logger).InsertRange(firstNumber, lastNumber);
        }

        public List<BarTab> DeleteRange(int firstNumber, int lastNumber)
        {
            return new BarTabConfigurationDataAccess(installAttributes, logger).DeleteRange(firstNumber, lastNumber);
        }

        /// <summary>
        /// Returns the same reference it was given rather than a reloaded copy, so the caller sees
        /// only what Update itself sets on that object.
        /// </summary>
        public BarTab Update(BarTab barTab)
        {
            new BarTabConfigurationDataAccess(installAttributes, logger).Update(barTab);

            return barTab;
        }
        #endregion

        #region Fields

        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion
    }
}
