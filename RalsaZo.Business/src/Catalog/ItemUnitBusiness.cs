/*
 * Manages item units of measure, using the InvoiceIssuer fiscal ItemUnit model through the alias
 * above. Each operation creates an ItemUnitDataAccess from the stored install attributes and
 * logger. Save normalises the unit code to upper case and picks insert or update from the ID.
 * GetRecordDependency reports which records still reference a unit, returning a flag and a
 * readable message that callers can check before calling Delete.
 */
using System;
using System.Collections.Generic;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Business.Catalog
{
    public class ItemUnitBusiness
    {
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public ItemUnitBusiness(
            RalsaZo.Models.Common.InstallAttributes installAttributes,
            RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public ItemUnit Get(int itemUnitID)
        {
            var itemUnitDataAccess = new ItemUnitDataAccess(installAttributes, logger);
            var itemUnit = itemUnitDataAccess.Get(itemUnitID);
            return itemUnit;
        }

        public List<ItemUnit> List()
        {
            var itemUnitDataAccess = new ItemUnitDataAccess(installAttributes, logger);
            return itemUnitDataAccess.List();
        }

        public RalsaZo.Models.Common.PagedList<ItemUnit> GetPagedList(int page = 1, int pageSize = 20, string name = null, string code = null)
        {
            var itemUnitDataAccess = new ItemUnitDataAccess(installAttributes, logger);
            return itemUnitDataAccess.GetPagedList(page, pageSize, name, code);
        }

        /// <summary>
        /// A null Code stays null; any other code is stored in upper case. An ItemUnitID of 0 means
        /// a new unit and is inserted, and any other ID is updated. The same object that was passed
        /// in is returned, not a value from the data access call.
        /// </summary>
        public ItemUnit Save(ItemUnit itemUnit)
        {
            itemUnit.Code = itemUnit.Code?.ToUpper();

            if (itemUnit.ItemUnitID == 0)
            {
                var itemUnitDataAccess = new ItemUnitDataAccess(installAttributes, logger);
                itemUnitDataAccess.Insert(itemUnit);
            }
            else
            {
                var itemUnitDataAccess = new ItemUnitDataAccess(installAttributes, logger);
                itemUnitDataAccess.Update(itemUnit);
            }

            return itemUnit;
        }

        public void Delete(int itemUnitID)
        {
            var itemUnitDataAccess = new ItemUnitDataAccess(installAttributes, logger);
            itemUnitDataAccess.Delete(itemUnitID);
        }

        /// <summary>
        /// HasDependencies and Message are set only when at least one dependency is found;
        /// otherwise the RecordDependency keeps its defaults and holds the empty list.
        /// </summary>
        public RecordDependency GetRecordDependency(int itemUnitID)
        {
            var recordDependency = new RecordDependency();
            var dependencyItemList = new ItemUnitDataAccess(installAttributes, logger).ListDependencies(itemUnitID);
            recordDependency.ListDependencies = dependencyItemList;
            if (dependencyItemList.Count > 0)
            {
                recordDependency.HasDependencies = true;
                recordDependency.Message = Database.GetRecordDependencyMessage(dependencyItemList);
            }
            return recordDependency;
        }

        public ItemUnit GetByName(string unitName)
        {
            var itemUnitDataAccess = new ItemUnitDataAccess(installAttributes, logger);
            return itemUnitDataAccess.GetByName(unitName);
        }
    }
}
