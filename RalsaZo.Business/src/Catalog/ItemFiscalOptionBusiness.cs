/*
 * Supplies the vehicle lookup lists used for fiscal item options: types, species and fuels. Each
 * method creates a fresh ItemFiscalOptionDataAccess from the install attributes and logger given
 * to the constructor and returns that object's list for the matching category. No state is kept
 * between calls apart from those two constructor values.
 */
using System.Collections.Generic;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.DataAccess.Catalog;

namespace RalsaZo.Business.Catalog
{
    public class ItemFiscalOptionBusiness
    {
        /// <summary>
        /// Both fields are set once in the constructor and passed to every data access object this
        /// class creates.
        /// </summary>
        private readonly InstallAttributes InstallAttributes;
        private readonly Erp.Interfaces.Logging.ILogger Logger;

        public ItemFiscalOptionBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.InstallAttributes = installAttributes;
            this.Logger = logger;
        }

        public List<VehicleType> VehicleTypeList()
        {
            var itemFiscalOptionDataAccess = new ItemFiscalOptionDataAccess(this.InstallAttributes, this.Logger);
            return itemFiscalOptionDataAccess.VehicleTypeList();
        }

        public List<VehicleSpecie> VehicleSpecieList()
        {
            var itemFiscalOptionDataAccess = new ItemFiscalOptionDataAccess(this.InstallAttributes, this.Logger);
            return itemFiscalOptionDataAccess.VehicleSpecieList();
        }

        public List<VehicleFuell> VehicleFuellList()
        {
            var itemFiscalOptionDataAccess = new ItemFiscalOptionDataAccess(this.InstallAttributes, this.Logger);
            return itemFiscalOptionDataAccess.VehicleFuellList();
        }
    }
}
