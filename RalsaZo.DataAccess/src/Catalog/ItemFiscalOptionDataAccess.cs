/*
 * Supplies three vehicle lookup lists, for types, species and fuels, each read by its own
 * parameterless stored procedure whose rows map to the matching model. The methods share no state
 * except the logger from the constructor, which every Database.Query call receives, so they can be
 * called in any order.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Catalog
{
    public class ItemFiscalOptionDataAccess
    {
        private readonly InstallAttributes InstallAttributes;
        private readonly ILogger Logger;

        public ItemFiscalOptionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            InstallAttributes = installAttributes;
            Logger = logger;
        }

        /// <summary>
        /// An empty DynamicParameters is passed, so no install or client value is sent from here;
        /// the two methods below follow the same pattern.
        /// </summary>
        public List<Models.Catalog.VehicleType> VehicleTypeList()
        {
            DynamicParameters parameters = new DynamicParameters();
            return Database.Query<Models.Catalog.VehicleType>("VehicleTypeList", parameters, Logger);
        }

        public List<Models.Catalog.VehicleSpecie> VehicleSpecieList()
        {
            DynamicParameters parameters = new DynamicParameters();
            return Database.Query<Models.Catalog.VehicleSpecie>("VehicleSpecieList", parameters, Logger);
        }

        public List<Models.Catalog.VehicleFuell> VehicleFuellList()
        {
            DynamicParameters parameters = new DynamicParameters();
            return Database.Query<Models.Catalog.VehicleFuell>("VehicleFuellList", parameters, Logger);
        }
    }
}
