/*
 * Keeps the install attributes and logger it is constructed with, following the same constructor
 * pattern as the other configuration business classes here.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Configuration
{
    public class ItemCategoryBusiness
    {
        #region Variáveis Privadas

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #endregion

        #region Construtor

        public ItemCategoryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion
    }
}
