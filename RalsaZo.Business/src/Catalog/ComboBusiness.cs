/*
 * Handles combos through ComboDataAccess, creating one for each call from the stored install
 * attributes and logger. Save writes the record and then reloads it. GetRecordDependency turns the
 * rows that reference a combo into a summary that callers can check before calling Delete.
 */
namespace RalsaZo.Business.Catalog
{
    using RalsaZo.DataAccess.Catalog;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Catalog;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.General;
    using RalsaZo.Utils;
    using System.Collections.Generic;

    public class ComboBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ComboBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Combo Get(int comboItemID)
        {
            return new ComboDataAccess(this.installAttributes, this.logger).Get(comboItemID);
        }

        public PagedList<Combo> GetPagedList(int page = 1, int pageSize = 20, string name = null)
        {
            return new ComboDataAccess(this.installAttributes, this.logger).GetPagedList(page, pageSize, name);
        }

        /// <summary>
        /// One data access instance does both the write and the reload. Insert returns the new key,
        /// which is copied onto the combo so the final Get reads the row just created. The caller
        /// therefore gets the stored state, not the object it passed in.
        /// </summary>
        public Combo Save(Combo combo)
        {
            var comboDataAccess = new ComboDataAccess(this.installAttributes, this.logger);
            if (combo.ComboID == 0)
            {
                combo.ComboID = comboDataAccess.Insert(combo);
            }
            else
            {
                comboDataAccess.Update(combo);
            }

            return comboDataAccess.Get(combo.ComboID);
        }

        public void Delete(int comboID)
        {
            new ComboDataAccess(this.installAttributes, this.logger).Delete(comboID);
        }


        public RecordDependency GetRecordDependency(int comboID)
        {
            RecordDependency recordDependency = new RecordDependency();
            List<RecordDependencyItem> listDependencies = new ComboDataAccess(installAttributes, logger).ListDependencies(comboID);
            recordDependency.ListDependencies = listDependencies;
            // HasDependencies and Message are set only when at least one dependency exists; with
            // none, they keep their defaults and the object carries only the empty list.
            if (listDependencies.Count > 0)
            {
                recordDependency.HasDependencies = true;
                recordDependency.Message = Database.GetRecordDependencyMessage(listDependencies, 20);
            }

            return recordDependency;
        }
    }
}
