/*
 * Stores and looks up the link between a supplier and an item, keyed by the supplier's own item
 * code. Each query is built as Dapper parameters scoped to the install's ClientId and run through
 * the shared Database helper with this instance's logger, so one instance serves a single install.
 */
using System.Data;
using System.Data.SqlClient;

using Dapper;
using RalsaZo.Utils;

using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Person;
using SupplierItem = RalsaZo.Models.Purchase.SupplierItem;

namespace RalsaZo.DataAccess.Person
{
    public class SupplierItemDataAccess
    {
        /// <summary>
        /// Holds the install whose ClientId goes into each query this class sends, as InstallID.
        /// </summary>
        public readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        public SupplierItemDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public SupplierItem Insert(SupplierItem supplierItem)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplierItem.SupplierID);
            parameters.Add("ItemID", supplierItem.ItemID);
            parameters.Add("SupplierItemCode", supplierItem.SupplierItemCode);
            parameters.Add("ItemCode", supplierItem.ItemCode);

            // The scalar returned by SupplierItemInsert becomes the record's key, and the same
            // instance is then returned, so the caller's object and the return value are one and
            // the same.
            supplierItem.SupplierItemID = Database.ExecuteScalar("SupplierItemInsert", parameters, logger);

            return supplierItem;
        }


        public SupplierItem Get(int itemID)
        {
            return new SupplierItem();
        }

        public SupplierItem GetBySupplierItemCode(int supplierId, string supplierItemCode)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplierId);
            // Lookup is by supplier plus that supplier's own code rather than by ItemID, and this
            // call names the stored-procedure command type explicitly.
            parameters.Add("SupplierItemCode", supplierItemCode);

            return Database.QueryFirstOrDefault<SupplierItem>("SupplierItemGetBySupplierItemCode", parameters, logger: logger, commandType: CommandType.StoredProcedure);
        }

        public SupplierItem Update(SupplierItem supplierItem)
        {
            return new SupplierItem();
        }

        public void Delete(int supplierItemId)
        {

        }
    }
}
