/*
 * Gives callers the bank-slip configuration and the related financial data. Each call creates a
 * new data-access object from the install attributes and logger stored by the instance.
 */
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using System.Collections.Generic;

namespace RalsaZo.Business.Configuration
{
    /// <summary>
    /// Reads and updates bank-slip settings. Save only updates and never inserts.
    /// </summary>
    public class BilletConfigurationBusiness
    {
        #region Constructors

        public BilletConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods
        public BilletConfiguration Get()
        {
            var billetConfiguration = new BilletConfigurationDataAccess(installAttributes, logger).Get();
            return billetConfiguration;
        }

        public BilletConfiguration Save(BilletConfiguration billetConfiguration)
        {
            // The argument is returned as it was given after Update. Any values the database sets
            // show up only if Update writes them back into this instance.
            new BilletConfigurationDataAccess(installAttributes, logger).Update(billetConfiguration);
            return billetConfiguration;
        }

        public List<BilletFinancialData> ListBilletFinancialData()
        {
            // The list comes straight from data access, with no filtering or sorting here.
            return new BilletConfigurationDataAccess(installAttributes, logger).ListBilletFinancialData();
        }
        #endregion

        #region Fields

        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion
    }
}
