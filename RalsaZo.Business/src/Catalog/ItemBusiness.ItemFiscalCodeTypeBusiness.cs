/*
 * Exposes the list of item fiscal code types by building an ItemFiscalCodeTypeDataAccess from the
 * stored install attributes and logger on each call and returning its list. It also declares that
 * the partial ItemBusiness class implements IValidateImportFile.
 */
using System.Collections.Generic;

using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
    }

    public class ItemFiscalCodeTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public ItemFiscalCodeTypeBusiness(
           InstallAttributes installAttributes,
           RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// A new data access object is created per call, so no connection or cache is kept between
        /// calls.
        /// </summary>
        public List<ItemFiscalCodeType> List()
        {
            var itemFiscalCodeTypeDataAccess = new ItemFiscalCodeTypeDataAccess(installAttributes, logger);
            return itemFiscalCodeTypeDataAccess.List();
        }
    }
}
