/*
 * Reads and writes combo records through stored procedures, and every call sends the install's
 * ClientId so that work stays within one install. Get runs one query that returns several result
 * sets and builds a single Combo from them, splitting each item's tags into normal and extra
 * lists. Insert and Update do the reverse: they flatten the same shape into three table-valued
 * parameters, built by the private Create…Parameter helpers. GetPagedList, Delete and
 * ListDependencies each make a single procedure call. The only state is the install attributes and
 * logger given to the constructor.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Catalog
{
    public class ComboDataAccess
    {
        /// <summary>
        /// Its ClientId is passed as the install parameter to every procedure this class calls.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ComboDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Combo Get(int comboID)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("comboID", comboID);

            // The six type arguments line up, in order, with the six result sets ComboGet returns:
            // combo header, a name string, unit, items, item tags and POS button.
            var multi = RalsaZo.Utils.Database.QueryMultiple<Combo, string, ItemUnit, ComboItem, ComboItemTag, PosButton>("ComboGet", parameters, logger, commandTimeout: 180);

            var result = multi.Result1.FirstOrDefault();

            // When ComboGet returns no header row, the method builds an empty Combo that carries
            // only the requested ID instead of returning null. Items, tags and button are still
            // filled from the other result sets.
            if (result == null)
            {
                result = new Combo();
                result.ComboID = comboID;
            }

            var ralsaZoName = multi.Result2.FirstOrDefault();

            // The name is overwritten only when it is non-empty, so a missing or empty second
            // result set keeps whatever RalsaZoName the header row mapped.
            if (!string.IsNullOrEmpty(ralsaZoName))
            {
                result.RalsaZoName = ralsaZoName;
            }

            var itemUnit = multi.Result3.FirstOrDefault();

            // A missing unit row leaves the header's ItemUnit as mapped rather than setting it to
            // null.
            if (itemUnit != null)
            {
                result.ItemUnit = itemUnit;
            }

            result.ComboItems = multi.Result4.ToList();
            var comboItemTags = multi.Result5.ToList();

            // For each item, the method scans the whole tag list twice, matching on ComboItemID
            // and splitting on IsExtra. For example, three tags for item 7 flagged false, true and
            // false give Tags two entries and ExtraTags one. A tag whose ComboItemID matches no
            // item is dropped.
            foreach (ComboItem currentComboItem in result.ComboItems)
            {
                currentComboItem.Tags = comboItemTags.Where(comboItemTag => comboItemTag.ComboItemID == currentComboItem.ComboItemID && !comboItemTag.IsExtra).ToList();
                currentComboItem.ExtraTags = comboItemTags.Where(comboItemTag => comboItemTag.ComboItemID == currentComboItem.ComboItemID && comboItemTag.IsExtra).ToList();
            }

            // This stays null when the sixth result set is empty.
            result.ItemPosButton = multi.Result6.FirstOrDefault();

            return result;
        }

        public PagedList<Combo> GetPagedList(int page = 1, int pageSize = 20, string name = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // The name filter is added only when non-empty. Otherwise the procedure receives no
            // name parameter at all.
            if (!string.IsNullOrEmpty(name))
            {
                parameters.Add("name", name);
            }

            return RalsaZo.Utils.Database.ExecutePagedList<Combo>("ComboPagedList", page, pageSize, parameters, logger);
        }

        public int Insert(Combo combo)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("Name", combo.Name);
            parameters.Add("Barcode", combo.BarCode);
            parameters.Add("InternalCode", combo.InternalCode);
            parameters.Add("ItemUnitID", combo.ItemUnitID);
            parameters.Add("SaleValue", combo.SaleValue);
            parameters.Add("ItemTypeID", combo.ItemTypeID);
            parameters.Add("IsActive", combo.IsActive);
            // These table-valued parameters must match the column layout of the named SQL table
            // types. The helper methods below define that layout.
            parameters.Add("ComboItems", RalsaZo.Utils.Database.GetTableValueParameter(CreateComboItemListParameter(combo), "dbo.ComboItemTableType"));
            parameters.Add("ComboItemTags", RalsaZo.Utils.Database.GetTableValueParameter(CreateComboItemTagListParameter(combo), "dbo.ComboItemTagTableType"));
            parameters.Add("ItemPosButton", RalsaZo.Utils.Database.GetTableValueParameter(CreateItemPosButtonParameter(combo.ItemPosButton), "dbo.ItemPosButtonTableType"));

            return RalsaZo.Utils.Database.ExecuteScalar("ComboInsert", parameters, logger);
        }

        /// <summary>
        /// Update sends the same parameters as Insert plus ComboID. When a field is added to one,
        /// add it to the other as well.
        /// </summary>
        public int Update(Combo combo)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("ComboID", combo.ComboID);
            parameters.Add("Name", combo.Name);
            parameters.Add("Barcode", combo.BarCode);
            parameters.Add("InternalCode", combo.InternalCode);
            parameters.Add("ItemUnitID", combo.ItemUnitID);
            parameters.Add("SaleValue", combo.SaleValue);
            parameters.Add("ItemTypeID", combo.ItemTypeID);
            parameters.Add("IsActive", combo.IsActive);
            parameters.Add("ComboItems", RalsaZo.Utils.Database.GetTableValueParameter(CreateComboItemListParameter(combo), "dbo.ComboItemTableType"));
            parameters.Add("ComboItemTags", RalsaZo.Utils.Database.GetTableValueParameter(CreateComboItemTagListParameter(combo), "dbo.ComboItemTagTableType"));
            parameters.Add("ItemPosButton", RalsaZo.Utils.Database.GetTableValueParameter(CreateItemPosButtonParameter(combo.ItemPosButton), "dbo.ItemPosButtonTableType"));

            return RalsaZo.Utils.Database.ExecuteScalar("ComboUpdate", parameters, logger);
        }

        public void Delete(int comboID)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", this.installAttributes.ClientId);
            // The combo ID is sent under the name ItemId, not comboID as in Get and
            // ListDependencies.
            parameters.Add("ItemId", comboID);

            RalsaZo.Utils.Database.Execute("ComboDelete", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Builds one row per ComboItem, with columns in the order the ComboItemTableType expects.
        /// ComboItems is enumerated directly, so it must be non-null here.
        /// </summary>
        private DataTable CreateComboItemListParameter(Combo combo)
        {
            var dtGrupo = new DataTable();

            dtGrupo.Columns.Add("ComboItemID", typeof(int));
            dtGrupo.Columns.Add("AlternativeComboItemID", typeof(string));
            dtGrupo.Columns.Add("ComboID", typeof(int));
            dtGrupo.Columns.Add("Name", typeof(string));
            dtGrupo.Columns.Add("OptionQuantity", typeof(int));

            foreach (var comboItem in combo.ComboItems)
            {
                dtGrupo.Rows.Add(
                   comboItem.ComboItemID,
                   comboItem.AlternativeComboItemID,
                   comboItem.ComboID,
                   comboItem.Name,
                   comboItem.OptionQuantity);
            }

            return dtGrupo;
        }

        /// <summary>
        /// Reverses the split done in Get by flattening each item's Tags and ExtraTags into one
        /// table. The IsExtra column is set from the list each row came from. A null tag list on an
        /// item is skipped. Each tag's Name is written to the TagName column.
        /// </summary>
        private DataTable CreateComboItemTagListParameter(Combo combo)
        {
            var dtGrupo = new DataTable();

            dtGrupo.Columns.Add("ComboItemTagID", typeof(int));
            dtGrupo.Columns.Add("ComboItemID", typeof(int));
            dtGrupo.Columns.Add("AlternativeComboItemID", typeof(string));
            dtGrupo.Columns.Add("TagID", typeof(int));
            dtGrupo.Columns.Add("TagName", typeof(string));
            dtGrupo.Columns.Add("IsExtra", typeof(bool));

            foreach (var comboItem in combo.ComboItems)
            {
                if (comboItem.Tags != null)
                {
                    foreach (var tag in comboItem.Tags)
                    {
                        dtGrupo.Rows.Add(
                            tag.ComboItemTagID,
                            tag.ComboItemID,
                            tag.AlternativeComboItemID,
                            tag.TagID,
                            tag.Name,
                            false);
                    }
                }

                if (comboItem.ExtraTags != null)
                {
                    foreach (var extraTag in comboItem.ExtraTags)
                    {
                        dtGrupo.Rows.Add(
                            extraTag.ComboItemTagID,
                            extraTag.ComboItemID,
                            extraTag.AlternativeComboItemID,
                            extraTag.TagID,
                            extraTag.Name,
                            true);
                    }
                }
            }

            return dtGrupo;
        }

        /// <summary>
        /// Returns an empty table when there is no button or its Name is empty. The procedure then
        /// receives zero rows rather than a null parameter; otherwise it gets exactly one row.
        /// </summary>
        private DataTable CreateItemPosButtonParameter(PosButton posButton)
        {
            var dtGrupo = new DataTable();

            dtGrupo.Columns.Add("PosButtonID", typeof(long));
            dtGrupo.Columns.Add("PosButtonGroupID", typeof(long));
            dtGrupo.Columns.Add("Order", typeof(int));
            dtGrupo.Columns.Add("Name", typeof(string));

            if (posButton != null && !string.IsNullOrEmpty(posButton.Name))
            {
                dtGrupo.Rows.Add(
                    posButton.PosButtonID,
                    posButton.PosButtonGroupID,
                    posButton.Order,
                    posButton.Name);
            }

            return dtGrupo;
        }

        /// <summary>
        /// Returns the records that ComboListDependencies reports as referring to this combo, for
        /// the current install.
        /// </summary>
        public List<RecordDependencyItem> ListDependencies(int comboID)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("comboID", comboID);

            return RalsaZo.Utils.Database.Query<RecordDependencyItem>("ComboListDependencies", parameters, logger);
        }
    }
}
