/*
 * Maps one installation's delivery-apps menu onto stored procedures through Dapper: categories,
 * items, option groups, options, their per-partner rows, partner item links, payment types, stock
 * queries and menu backups. Every procedure call except the one in GetInstallID passes
 * installAttributes.ClientId as InstallID, which keeps all reads and writes within that
 * installation. Writes flatten nested objects into DataTables and send them as table-valued
 * parameters. Reads that return several result sets are rebuilt into object trees in memory by
 * matching ID fields. The class keeps no state between calls beyond the two constructor values.
 */
using Dapper;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalsaZo.Models.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.DeliveryApps;
using RalsaZo.Models.Common;
using RalsaZo.Models.Catalog;
using static RalsaZo.Models.Partners.DeliveryApps.DeliveryAppsItemOptionGroup;

namespace RalsaZo.DataAccess.General
{
    /// <summary>
    /// Each public method builds a DynamicParameters set and makes one call through the static
    /// Database helper, except PartnerItemInsert and PartnerItemUpdate, which make two. Private
    /// builders turn model lists into DataTables whose column order has to match the table type
    /// names passed with them.
    /// </summary>
    public class DeliveryAppsDataAccess
    {
        /// <summary>
        /// ClientId from this object is sent as InstallID by every method except GetInstallID. It
        /// is the only installation scoping done on this side.
        /// </summary>
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        /// <summary>
        /// Handed to every Database call so that those calls can log. It is not used directly
        /// anywhere in this class.
        /// </summary>
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        /// <summary>
        /// Stores both values as given, with no null checks, so a null installAttributes only fails
        /// later at the first method that reads ClientId.
        /// </summary>
        public DeliveryAppsDataAccess(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Category

        /// <summary>
        /// Sends the category and its partner rows in one procedure call, with the partner rows as
        /// a table-valued parameter. The scalar from ExecuteScalar is returned unchanged.
        /// ItemOptionGroupSave and ItemOptionSave, by contrast, fall back to the passed ID when the
        /// scalar is zero or less.
        /// </summary>
        public int CategoryInsert(DeliveryAppsCategory category)
        {
            // Built before the parameters so that a null PartnersData still gives an empty table
            // with all four columns, and the table type always receives a well-formed value.
            DataTable dtPartnersData = CreateDeliveryAppsCategoryPartnerDataParameter(category.PartnersData);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("Name", category.Name);
            parameters.Add("Description", category.Description);
            parameters.Add("IsActive", category.IsActive);
            // The DataTable goes out under the SQL table type name. Its column order in
            // CreateDeliveryAppsCategoryPartnerDataParameter has to line up with that type.
            parameters.Add("DeliveryAppsCategoryPartnerData", Database.GetTableValueParameter(dtPartnersData, "dbo.DeliveryAppsCategoryPartnerDataTableType"));

            return Database.ExecuteScalar("DeliveryAppsCategoryInsert", parameters, this.logger);
        }

        /// <summary>
        /// Sends the full category, its partner rows and the nullable Partner value. What the
        /// procedure does with Partner is decided there. The return value is the ID the category
        /// already held, not anything read back, so an update that matched no row is not reported
        /// here.
        /// </summary>
        public int CategoryUpdate(DeliveryAppsCategory category, int? Partner)
        {
            DataTable dtPartnersData = CreateDeliveryAppsCategoryPartnerDataParameter(category.PartnersData);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsCategoryID", category.DeliveryAppsCategoryID);
            parameters.Add("Name", category.Name);
            parameters.Add("Description", category.Description);
            parameters.Add("IsActive", category.IsActive);
            parameters.Add("Partner", Partner);
            parameters.Add("DeliveryAppsCategoryPartnerData", Database.GetTableValueParameter(dtPartnersData, "dbo.DeliveryAppsCategoryPartnerDataTableType"));

            Database.Execute("DeliveryAppsCategoryUpdate", parameters, this.logger, 180);
            return category.DeliveryAppsCategoryID;
        }

        /// <summary>
        /// Reads the category and its partner rows as two result sets. The null-conditional chain
        /// returns null when multi or Result1 is null or when no row matched, instead of throwing.
        /// </summary>
        public DeliveryAppsCategory CategoryGet(int deliveryAppsCategoryID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsCategoryID", deliveryAppsCategoryID);

            var multi = Database.QueryMultiple<DeliveryAppsCategory, DeliveryAppsCategoryPartnerData>("DeliveryAppsCategoryGet", parameters, this.logger, 180);

            var category = multi?.Result1?.FirstOrDefault();

            if (category == null)
            {
                return category;
            }

            // Result2 is attached whole, without filtering by ID, because the query asks for a
            // single category.
            category.PartnersData = multi?.Result2?.ToList();

            return category;
        }

        /// <summary>
        /// Looks up the local category linked to a partner's own category ID. The enum is cast to
        /// int for PartnerID. Returns null when Query gives null and when it gives no rows, and the
        /// first row when it gives several.
        /// </summary>
        public DeliveryAppsCategory CategoryPartnerGet(string partnerCategoryID, PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PartnerID", (int)partner);
            parameters.Add("PartnerCategoryID", partnerCategoryID);

            var categories = Database.Query<DeliveryAppsCategory>("DeliveryAppsCategoryPartnerGet", parameters, this.logger);

            if (categories == null)
            {
                return null;
            }

            return categories.FirstOrDefault();
        }

        /// <summary>
        /// Same lookup pattern as CategoryPartnerGet, for items: the partner's item ID plus the
        /// partner as an int, giving the first matching row or null.
        /// </summary>
        public DeliveryAppsItem ItemPartnerGet(string partnerItemID, PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PartnerID", (int)partner);
            parameters.Add("PartnerItemID", partnerItemID);

            var items = Database.Query<DeliveryAppsItem>("DeliveryAppsItemPartnerGet", parameters, this.logger);

            if (items == null)
            {
                return null;
            }

            return items.FirstOrDefault();
        }

        /// <summary>
        /// Reads catalog Item rows by the ds_code value for this installation and returns the
        /// first, or null when nothing comes back.
        /// </summary>
        public Item ItemErpGet(string ds_code)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("Ds_code", ds_code);

            var items = Database.Query<Item>("DeliveryAppsItemErpGet", parameters, this.logger);

            if (items == null)
            {
                return null;
            }

            return items.FirstOrDefault();
        }

        /// <summary>
        /// Loads every category of the installation and all their partner rows as two flat result
        /// sets, then hands each category the partner rows that carry its DeliveryAppsCategoryID.
        /// </summary>
        public List<DeliveryAppsCategory> CategoryList()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var multi = Database.QueryMultiple<DeliveryAppsCategory, DeliveryAppsCategoryPartnerData>("DeliveryAppsCategoryList", parameters, this.logger, 180);

            var categories = multi?.Result1?.ToList();

            var partnersData = multi?.Result2?.ToList();

            // Each category scans the full partner list. For example, 3 categories and 10 partner
            // rows make 30 comparisons, and a category with no matches gets an empty list rather
            // than null.
            categories.ForEach(category => category.PartnersData = partnersData.Where(x => x.DeliveryAppsCategoryID == category.DeliveryAppsCategoryID).ToList());

            return categories;
        }

        /// <summary>
        /// A non-null partner switches to the per-partner delete procedure and adds PartnerID. With
        /// null, only the category ID is sent to the general delete procedure.
        /// </summary>
        public void CategoryDelete(int deliveryAppsCategoryID, PartnersEnum? partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsCategoryID", deliveryAppsCategoryID);

            if (partner != null)
            {
                parameters.Add("PartnerID", partner);
                Database.Execute("DeliveryAppsCategoryDeleteByPartner", parameters, this.logger, 180);
            }
            else
            {
                Database.Execute("DeliveryAppsCategoryDelete", parameters, this.logger, 180);
            }
        }

        /// <summary>
        /// Values in each Rows.Add call are placed by position, so the order Partner,
        /// PartnerCategoryID, IsActive, ExternalCode has to match both the columns declared here
        /// and the SQL table type. Null input gives an empty table that still carries the schema.
        /// </summary>
        private DataTable CreateDeliveryAppsCategoryPartnerDataParameter(List<DeliveryAppsCategoryPartnerData> PartnersData)
        {
            DataTable dtPartnersData = new DataTable();
            dtPartnersData.Columns.Add("Partner", typeof(int));
            dtPartnersData.Columns.Add("PartnerCategoryID", typeof(string));
            dtPartnersData.Columns.Add("IsActive", typeof(bool));
            dtPartnersData.Columns.Add("ExternalCode", typeof(string));

            if (PartnersData != null)
            {
                foreach (var p in PartnersData)
                {
                    dtPartnersData.Rows.Add(p.Partner, p.PartnerCategoryID, p.IsActive, p.ExternalCode);
                }
            }

            return dtPartnersData;
        }

        /// <summary>
        /// Passes the category ID and the toUp flag to the sequence procedure. How the sequence
        /// numbers are shifted, and what happens at either end of the list, is decided inside the
        /// procedure.
        /// </summary>
        public void CategorySequenceUpdate(int deliveryAppsCategoryID, bool toUp)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsCategoryID", deliveryAppsCategoryID);
            parameters.Add("ToUp", toUp);
            Database.Execute("DeliveryAppsCategorySequenceUpdate", parameters, this.logger, 180);
        }

        #endregion

        #region Item

        /// <summary>
        /// Builds five tables from one item: its own partner rows, plus four tables flattened from
        /// Groups (groups, group partner rows, options and option partner rows). All five go out in
        /// a single call, so the item and its whole option tree reach the procedure together.
        /// </summary>
        public int ItemInsert(DeliveryAppsItem item)
        {
            DataTable dtPartnersData = CreateDeliveryAppsItemPartnerDataParameter(item.PartnersData);
            // Each of the four group-based builders makes its own pass over item.Groups, and each
            // returns an empty table when Groups is null. An item without groups therefore still
            // sends four empty, correctly shaped tables.
            DataTable dtOptionGroup = CreateDeliveryAppsItemOptionGroupParameter(item.Groups);
            DataTable dtOptionGroupPartnersData = CreateDeliveryAppsItemOptionGroupPartnerDataParameter(item.Groups);
            DataTable dtOption = CreateDeliveryAppsItemOptionParameter(item.Groups);
            DataTable dtOptionPartnersData = CreateDeliveryAppsItemOptionPartnerDataParameter(item.Groups);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsCategoryID", item.DeliveryAppsCategoryID);
            parameters.Add("Name", item.Name);
            parameters.Add("Description", item.Description);
            parameters.Add("IsActive", item.IsActive);
            parameters.Add("ImageURL", item.ImageURL);
            parameters.Add("IsMultiple", item.IsMultiple);
            // ItemID refers to the catalog item that ItemGet later attaches as item.Item through
            // ItemID matching.
            parameters.Add("ItemID", item.ItemID);
            parameters.Add("OriginalValue", item.OriginalValue);
            parameters.Add("SaleValue", item.SaleValue);
            parameters.Add("DeliveryAppsItemPartnerData", Database.GetTableValueParameter(dtPartnersData, "dbo.DeliveryAppsItemPartnerDataTableType"));
            parameters.Add("DeliveryAppsItemOptionGroup", Database.GetTableValueParameter(dtOptionGroup, "dbo.DeliveryAppsItemOptionGroupTableType"));
            parameters.Add("DeliveryAppsItemOptionGroupPartnerData", Database.GetTableValueParameter(dtOptionGroupPartnersData, "dbo.DeliveryAppsItemOptionGroupPartnerDataTableType"));
            parameters.Add("DeliveryAppsItemOption", Database.GetTableValueParameter(dtOption, "dbo.DeliveryAppsItemOptionTableType"));
            parameters.Add("DeliveryAppsItemOptionPartnerData", Database.GetTableValueParameter(dtOptionPartnersData, "dbo.DeliveryAppsItemOptionPartnerDataTableType"));

            // The scalar from the insert procedure is returned unchanged, with no fallback when it
            // is zero or less.
            return Database.ExecuteScalar("DeliveryAppsItemInsert", parameters, this.logger);
        }

        /// <summary>
        /// Sends the same five tables and fields as ItemInsert, plus DeliveryAppsItemID and
        /// Partner. A field or table added to one of the two methods has to be added to the other
        /// as well. The return value is the item's own ID, not a value from the database.
        /// </summary>
        public int ItemUpdate(DeliveryAppsItem item, int? Partner)
        {
            DataTable dtPartnersData = CreateDeliveryAppsItemPartnerDataParameter(item.PartnersData);
            DataTable dtOptionGroup = CreateDeliveryAppsItemOptionGroupParameter(item.Groups);
            DataTable dtOptionGroupPartnersData = CreateDeliveryAppsItemOptionGroupPartnerDataParameter(item.Groups);
            DataTable dtOption = CreateDeliveryAppsItemOptionParameter(item.Groups);
            DataTable dtOptionPartnersData = CreateDeliveryAppsItemOptionPartnerDataParameter(item.Groups);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemID", item.DeliveryAppsItemID);
            parameters.Add("DeliveryAppsCategoryID", item.DeliveryAppsCategoryID);
            parameters.Add("Name", item.Name);
            parameters.Add("Description", item.Description);
            parameters.Add("IsActive", item.IsActive);
            parameters.Add("ImageURL", item.ImageURL);
            parameters.Add("IsMultiple", item.IsMultiple);
            parameters.Add("ItemID", item.ItemID);
            parameters.Add("Partner", Partner);
            parameters.Add("OriginalValue", item.OriginalValue);
            parameters.Add("SaleValue", item.SaleValue);
            parameters.Add("DeliveryAppsItemPartnerData", Database.GetTableValueParameter(dtPartnersData, "dbo.DeliveryAppsItemPartnerDataTableType"));
            parameters.Add("DeliveryAppsItemOptionGroup", Database.GetTableValueParameter(dtOptionGroup, "dbo.DeliveryAppsItemOptionGroupTableType"));
            parameters.Add("DeliveryAppsItemOptionGroupPartnerData", Database.GetTableValueParameter(dtOptionGroupPartnersData, "dbo.DeliveryAppsItemOptionGroupPartnerDataTableType"));
            parameters.Add("DeliveryAppsItemOption", Database.GetTableValueParameter(dtOption, "dbo.DeliveryAppsItemOptionTableType"));
            parameters.Add("DeliveryAppsItemOptionPartnerData", Database.GetTableValueParameter(dtOptionPartnersData, "dbo.DeliveryAppsItemOptionPartnerDataTableType"));

            Database.Execute("DeliveryAppsItemUpdate", parameters, this.logger, 180);
            return item.DeliveryAppsItemID;
        }

        /// <summary>
        /// Reads the item and its option tree as eight result sets in a fixed order: item, item
        /// partner rows, groups, group partner rows, options, option partner rows, the item's
        /// catalog Item, and catalog Items for the options. Result7 and Result8 share the type
        /// Item, so only their position tells them apart.
        /// </summary>
        public DeliveryAppsItem ItemGet(int deliveryAppsItemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemID", deliveryAppsItemID);

            var multi = Database.QueryMultiple<DeliveryAppsItem, DeliveryAppsItemPartnerData, DeliveryAppsItemOptionGroup, DeliveryAppsItemOptionGroupPartnerData, DeliveryAppsItemOption, DeliveryAppsItemOptionPartnerData, Item, Item>("DeliveryAppsItemGet", parameters, this.logger, 180);

            // With no matching item the method returns null before touching the remaining result
            // sets.
            var item = multi.Result1.FirstOrDefault();

            if (item == null)
            {
                return item;
            }

            // Result2 and Result3 are attached without filtering because every row in them belongs
            // to this one item.
            item.PartnersData = multi.Result2.ToList();

            item.Groups = multi.Result3.ToList();

            if (item.Groups != null)
            {
                // The three child sets are turned into lists once here. They are then filtered per
                // group and per option by parent ID instead of being queried again.
                var groupsPartnersData = multi.Result4.ToList();

                var options = multi.Result5.ToList();

                var optionsPartnersData = multi.Result6.ToList();

                item.Groups
                    .ForEach(g =>
                    {
                        // A group with ID 5 takes every group partner row and every option whose
                        // DeliveryAppsItemOptionGroupID is 5, while rows for other groups stay
                        // out. A group with no matches gets empty lists.
                        g.PartnersData = groupsPartnersData.Where(x => x.DeliveryAppsItemOptionGroupID == g.DeliveryAppsItemOptionGroupID).ToList();

                        g.Options = options.Where(x => x.DeliveryAppsItemOptionGroupID == g.DeliveryAppsItemOptionGroupID).ToList();

                        g.Options
                            ?.ForEach(option =>
                                {
                                    // Each option looks up its catalog Item in Result8 by ItemID.
                                    // An option whose ItemID has no row there gets null, and
                                    // options sharing an ItemID get the same Item instance.
                                    option.Item = multi.Result8.FirstOrDefault(x => x.ItemID == option.ItemID);
                                    option.PartnersData = optionsPartnersData.Where(x => x.DeliveryAppsItemOptionID == option.DeliveryAppsItemOptionID).ToList();
                                });
                    });
            }

            // Only the first row of Result7 is used, as the item's own catalog Item.
            item.Item = multi.Result7.FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Finds the delivery-apps item for a pair of category and catalog item and returns its
        /// DeliveryAppsItemID. The result is null when Query gives null or no rows.
        /// </summary>
        public int? GetDeliveryAppsItemIDByAlternativeKey(int deliveryAppsCategoryID, int itemId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsCategoryID", deliveryAppsCategoryID);
            parameters.Add("ItemID", itemId);

            var items = Database.Query<DeliveryAppsItem>("DeliveryAppsItemGetByAlternatveKey", parameters, this.logger);

            if (items == null)
            {
                return null;
            }

            return items.FirstOrDefault()?.DeliveryAppsItemID;
        }

        /// <summary>
        /// Loads all items of the installation but fills only their partner rows and their catalog
        /// Item. Groups stay unset, so callers that need option trees use ItemGet or MenuGet.
        /// </summary>
        public List<DeliveryAppsItem> ItemList()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var multi = Database.QueryMultiple<DeliveryAppsItem, DeliveryAppsItemPartnerData, DeliveryAppsItemOption, DeliveryAppsItemOptionPartnerData, DeliveryAppsCategory, Item>("DeliveryAppsItemList", parameters, this.logger, 180);

            var items = multi.Result1.ToList();

            var itemPartnersData = multi.Result2.ToList();

            var options = multi.Result3.ToList();

            var optionsPartnersData = multi.Result4.ToList();

            var categories = multi.Result5.ToList();

            var itemItems = multi.Result6.ToList();

            items.ForEach(
                item =>
                {
                    // Partner rows are matched by DeliveryAppsItemID. An item whose ItemID has no
                    // catalog row gets a null Item.
                    item.PartnersData = itemPartnersData.Where(x => x.DeliveryAppsItemID == item.DeliveryAppsItemID).ToList();

                    item.Item = itemItems.FirstOrDefault(x => x.ItemID == item.ItemID);
                }
            );

            return items;
        }

        /// <summary>
        /// Sends only the item ID. No child data goes with it, so any removal of groups, options or
        /// partner rows is left to the procedure.
        /// </summary>
        public void ItemDelete(int deliveryAppsItemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemID", deliveryAppsItemID);
            Database.Execute("DeliveryAppsItemDelete", parameters, this.logger, 180);
        }

        /// <summary>
        /// Values in Rows.Add follow the six declared columns by position. OriginalValue and
        /// SaleValue come last and must keep that order to match the item partner table type. Null
        /// input gives an empty table with the schema intact.
        /// </summary>
        private DataTable CreateDeliveryAppsItemPartnerDataParameter(List<DeliveryAppsItemPartnerData> partnersData)
        {
            DataTable dtPartnersData = new DataTable();
            dtPartnersData.Columns.Add("Partner", typeof(int));
            dtPartnersData.Columns.Add("PartnerItemID", typeof(string));
            dtPartnersData.Columns.Add("IsActive", typeof(bool));
            dtPartnersData.Columns.Add("ExternalCode", typeof(string));
            dtPartnersData.Columns.Add("OriginalValue", typeof(decimal));
            dtPartnersData.Columns.Add("SaleValue", typeof(decimal));

            if (partnersData != null)
            {
                foreach (var p in partnersData)
                {
                    dtPartnersData.Rows.Add(p.Partner, p.PartnerItemID, p.IsActive, p.ExternalCode, p.OriginalValue, p.SaleValue);
                }
            }

            return dtPartnersData;
        }

        /// <summary>
        /// One row per group, carrying the group's own DeliveryAppsItemOptionGroupID. The table has
        /// no item column, so groups are tied to an item only through the call they are sent with.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionGroupParameter(List<DeliveryAppsItemOptionGroup> groups)
        {
            DataTable dtg = new DataTable();
            dtg.Columns.Add("DeliveryAppsItemOptionGroupID", typeof(int));
            dtg.Columns.Add("Name", typeof(string));
            dtg.Columns.Add("IsRequired", typeof(bool));
            dtg.Columns.Add("Sequence", typeof(int));
            dtg.Columns.Add("Description", typeof(string));
            dtg.Columns.Add("MinimumQuantity", typeof(int));
            dtg.Columns.Add("MaximumQuantity", typeof(int));

            if (groups != null)
            {
                foreach (var g in groups)
                {
                    dtg.Rows.Add(g.DeliveryAppsItemOptionGroupID, g.Name, g.IsRequired, g.Sequence, g.Description, g.MinimumQuantity, g.MaximumQuantity);
                }
            }

            return dtg;
        }

        /// <summary>
        /// Flattens the partner rows of every group into one table. Each row takes
        /// DeliveryAppsItemOptionGroupID from the partner row object itself, not from its parent
        /// group, so a partner row is linked to a group only by the ID it already holds.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionGroupPartnerDataParameter(List<DeliveryAppsItemOptionGroup> groups)
        {
            DataTable dtg = new DataTable();
            dtg.Columns.Add("DeliveryAppsItemOptionGroupID", typeof(int));
            dtg.Columns.Add("Partner", typeof(int));
            dtg.Columns.Add("PartnerItemOptionGroupID", typeof(string));
            dtg.Columns.Add("IsActive", typeof(bool));
            dtg.Columns.Add("ExternalCode", typeof(string));
            dtg.Columns.Add("MinimumQuantity", typeof(int));
            dtg.Columns.Add("MaximumQuantity", typeof(int));

            if (groups == null)
            {
                return dtg;
            }

            // Collected into one list first, and groups whose PartnersData is null add nothing.
            // For example, groups holding 2, null and 3 partner rows give a table of 5 rows.
            List<DeliveryAppsItemOptionGroupPartnerData> partnersData = new List<DeliveryAppsItemOptionGroupPartnerData>();

            groups.ForEach(group =>
            {
                if (group.PartnersData != null)
                {
                    partnersData.AddRange(group.PartnersData);
                }
            }
            );
            if (partnersData != null)
            {
                foreach (var p in partnersData)
                {
                    dtg.Rows.Add(p.DeliveryAppsItemOptionGroupID, p.Partner, p.PartnerItemOptionGroupID, p.IsActive, p.ExternalCode, p.MinimumQuantity, p.MaximumQuantity);
                }
            }

            return dtg;
        }

        /// <summary>
        /// Flattens the options of every group into one table. Each row keeps the option's own
        /// DeliveryAppsItemOptionGroupID, which is all that links it back to its group after
        /// flattening. Two groups with 2 and 3 options give 5 rows.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionParameter(List<DeliveryAppsItemOptionGroup> groups)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("DeliveryAppsItemOptionID", typeof(int));
            tb.Columns.Add("DeliveryAppsItemOptionGroupID", typeof(int));
            tb.Columns.Add("Name", typeof(string));
            tb.Columns.Add("Description", typeof(string));
            tb.Columns.Add("ItemID", typeof(int));
            tb.Columns.Add("IsActive", typeof(bool));
            tb.Columns.Add("OriginalValue", typeof(decimal));
            tb.Columns.Add("SaleValue", typeof(decimal));
            tb.Columns.Add("ImageURL", typeof(string));

            if (groups == null)
            {
                return tb;
            }

            groups
                .ForEach(group =>
                {
                    if (group.Options != null)
                    {
                        group.Options
                        .ForEach(x => tb.Rows.Add(x.DeliveryAppsItemOptionID, x.DeliveryAppsItemOptionGroupID, x.Name, x.Description, x.ItemID, x.IsActive, x.OriginalValue, x.SaleValue, x.ImageURL));
                    }
                });

            return tb;
        }

        /// <summary>
        /// Walks groups, then their options, then each option's partner rows. A null Options or a
        /// null PartnersData at any level is skipped instead of dereferenced. Each row's
        /// DeliveryAppsItemOptionID comes from the partner row object, not from the option that
        /// holds it.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionPartnerDataParameter(List<DeliveryAppsItemOptionGroup> groups)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("DeliveryAppsItemOptionID", typeof(int));
            tb.Columns.Add("Partner", typeof(int));
            tb.Columns.Add("PartnerItemOptionID", typeof(string));
            tb.Columns.Add("IsActive", typeof(bool));
            tb.Columns.Add("ExternalCode", typeof(string));
            tb.Columns.Add("OriginalValue", typeof(decimal));
            tb.Columns.Add("SaleValue", typeof(decimal));

            if (groups == null)
            {
                return tb;
            }

            groups
                .ForEach(group =>
                {
                    if (group.Options != null)
                    {
                        group.Options
                        .ForEach(x =>
                        {
                            if (x.PartnersData != null)
                            {
                                x.PartnersData.ForEach(y => tb.Rows.Add(y.DeliveryAppsItemOptionID, y.Partner, y.PartnerItemOptionID, y.IsActive, y.ExternalCode, y.OriginalValue, y.SaleValue));
                            }
                        });
                    }
                });

            return tb;
        }

        #endregion

        #region Stock
        /// <summary>
        /// Runs DeliveryAppsStockNotLinked with the partner, filter type, search term and paging
        /// values exactly as given. No range check is done here, so limits on page and pageSize,
        /// and the meaning of each filterType value, rest with the procedure.
        /// </summary>
        public List<DeliveryAppsStockedItemsByPartner> StockItemListPerPartner(int partnerId, int filterType, int page, int pageSize, string searchTerm)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("partnerId", partnerId);
            parameters.Add("searchTerm", searchTerm);
            parameters.Add("filterType", filterType);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            return Database.Query<DeliveryAppsStockedItemsByPartner>("DeliveryAppsStockNotLinked", parameters, this.logger);
        }

        /// <summary>
        /// Returns the balance rows for one stock movement. The ID goes out under the parameter
        /// name id_stock_movement, which differs in style from the other names in this class.
        /// </summary>
        public List<DeliveryAppsStockBalanceUpdateByMovementId> StockBalanceUpdateByMovimentID(int stockMovimentId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("id_stock_movement", stockMovimentId);

            return Database.Query<DeliveryAppsStockBalanceUpdateByMovementId>("DeliveryAppsStockBalanceUpdateByMovementId", parameters, this.logger);
        }

        #endregion

        #region ItemOptionGroup

        /// <summary>
        /// Saves one group, with its partner rows and options, in a single call. A scalar of zero
        /// or less returns the group's own ID, otherwise the scalar is returned. For example, group
        /// 12 with a result of 0 gives 12, and a group with ID 0 and a result of 57 gives 57.
        /// </summary>
        public int ItemOptionGroupSave(DeliveryAppsItemOptionGroup group)
        {
            // These builders read one group instead of a list of groups, but they produce the same
            // column layouts and use the same table type names as the item-level builders.
            DataTable dtPartnersData = CreateDeliveryAppsItemOptionGroupPartnerDataParameterFromGroup(group);
            DataTable dtOption = CreateDeliveryAppsItemOptionParameterFromGroup(group);
            DataTable dtOptionPartnersData = CreateDeliveryAppsItemOptionPartnerDataParameterFromGroup(group);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemOptionGroupID", group.DeliveryAppsItemOptionGroupID);
            parameters.Add("DeliveryAppsItemID", group.DeliveryAppsItemID);
            parameters.Add("Name", group.Name);
            parameters.Add("Description", group.Description);
            parameters.Add("IsRequired", group.IsRequired);
            parameters.Add("Sequence", group.Sequence);
            parameters.Add("MinimumQuantity", group.MinimumQuantity);
            parameters.Add("MaximumQuantity", group.MaximumQuantity);
            // There is no group table parameter here, unlike ItemInsert. The group's own fields
            // travel as scalar parameters, and only its children go as tables.
            parameters.Add("DeliveryAppsItemOptionGroupPartnerData", Database.GetTableValueParameter(dtPartnersData, "dbo.DeliveryAppsItemOptionGroupPartnerDataTableType"));
            parameters.Add("DeliveryAppsItemOption", Database.GetTableValueParameter(dtOption, "dbo.DeliveryAppsItemOptionTableType"));
            parameters.Add("DeliveryAppsItemOptionPartnerData", Database.GetTableValueParameter(dtOptionPartnersData, "dbo.DeliveryAppsItemOptionPartnerDataTableType"));

            var lastID = Database.ExecuteScalar("DeliveryAppsItemOptionGroupSave", parameters, this.logger);

            if (lastID <= 0)
            {
                return group.DeliveryAppsItemOptionGroupID;
            }
            return lastID;
        }

        /// <summary>
        /// Sends only the group ID. Any handling of its options and partner rows is left to the
        /// procedure.
        /// </summary>
        public void ItemOptionGroupDelete(int deliveryAppsItemOptionGroupID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemOptionGroupID", deliveryAppsItemOptionGroupID);

            Database.Execute("DeliveryAppsItemOptionGroupDelete", parameters, this.logger, 180);
        }

        /// <summary>
        /// Reads four result sets: group, its partner rows, its options, and the option partner
        /// rows. Only the last set is split per option, by DeliveryAppsItemOptionID. The options'
        /// catalog Item is not filled here, unlike in ItemGet and ItemOptionGet.
        /// </summary>
        public DeliveryAppsItemOptionGroup ItemOptionGroupGet(int deliveryAppsItemOptionGroupID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemOptionGroupID", deliveryAppsItemOptionGroupID);

            var multi = Database.QueryMultiple<DeliveryAppsItemOptionGroup, DeliveryAppsItemOptionGroupPartnerData, DeliveryAppsItemOption, DeliveryAppsItemOptionPartnerData>("DeliveryAppsItemOptionGroupGet", parameters, this.logger, 180);

            var group = multi.Result1.FirstOrDefault();

            if (group == null)
            {
                return group;
            }

            // The first three sets all belong to this one group, so they are attached without
            // filtering.
            group.PartnersData = multi.Result2.ToList();

            group.Options = multi.Result3.ToList();

            if (group.Options == null)
            {
                return group;
            }

            var optionsPartnersData = multi.Result4.ToList();

            // An option with no partner rows gets an empty list. Partner rows whose option ID
            // matches no option are dropped.
            group.Options.ForEach(
                option =>
                    option.PartnersData = optionsPartnersData.Where(x => x.DeliveryAppsItemOptionID == option.DeliveryAppsItemOptionID).ToList()
                );

            return group;
        }

        /// <summary>
        /// Column order matches CreateDeliveryAppsItemOptionGroupPartnerDataParameter, since both
        /// fill the same table type. A change to one needs the same change in the other.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionGroupPartnerDataParameterFromGroup(DeliveryAppsItemOptionGroup group)
        {
            DataTable dtg = new DataTable();
            dtg.Columns.Add("DeliveryAppsItemOptionGroupID", typeof(int));
            dtg.Columns.Add("Partner", typeof(int));
            dtg.Columns.Add("PartnerItemOptionGroupID", typeof(string));
            dtg.Columns.Add("IsActive", typeof(bool));
            dtg.Columns.Add("ExternalCode", typeof(string));
            dtg.Columns.Add("MinimumQuantity", typeof(int));
            dtg.Columns.Add("MaximumQuantity", typeof(int));

            // A null PartnersData gives an empty table. The group itself is dereferenced, so this
            // builder needs a non-null group.
            if (group.PartnersData != null)
            {
                foreach (var p in group.PartnersData)
                {
                    dtg.Rows.Add(p.DeliveryAppsItemOptionGroupID, p.Partner, p.PartnerItemOptionGroupID, p.IsActive, p.ExternalCode, p.MinimumQuantity, p.MaximumQuantity);
                }
            }

            return dtg;
        }

        /// <summary>
        /// Same nine columns, in the same order, as CreateDeliveryAppsItemOptionParameter, but
        /// filled from a single group's Options. Each row keeps the option's own group ID, not the
        /// ID of the group passed in.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionParameterFromGroup(DeliveryAppsItemOptionGroup group)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("DeliveryAppsItemOptionID", typeof(int));
            tb.Columns.Add("DeliveryAppsItemOptionGroupID", typeof(int));
            tb.Columns.Add("Name", typeof(string));
            tb.Columns.Add("Description", typeof(string));
            tb.Columns.Add("ItemID", typeof(int));
            tb.Columns.Add("IsActive", typeof(bool));
            tb.Columns.Add("OriginalValue", typeof(decimal));
            tb.Columns.Add("SaleValue", typeof(decimal));
            tb.Columns.Add("ImageURL", typeof(string));

            if (group.Options == null)
            {
                return tb;
            }

            group.Options
                .ForEach(x => tb.Rows.Add(x.DeliveryAppsItemOptionID, x.DeliveryAppsItemOptionGroupID, x.Name, x.Description, x.ItemID, x.IsActive, x.OriginalValue, x.SaleValue, x.ImageURL));

            return tb;
        }

        /// <summary>
        /// Same layout as CreateDeliveryAppsItemOptionPartnerDataParameter, filled from one group's
        /// options. Options whose PartnersData is null add no rows.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionPartnerDataParameterFromGroup(DeliveryAppsItemOptionGroup group)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("DeliveryAppsItemOptionID", typeof(int));
            tb.Columns.Add("Partner", typeof(int));
            tb.Columns.Add("PartnerItemOptionID", typeof(string));
            tb.Columns.Add("IsActive", typeof(bool));
            tb.Columns.Add("ExternalCode", typeof(string));
            tb.Columns.Add("OriginalValue", typeof(decimal));
            tb.Columns.Add("SaleValue", typeof(decimal));

            if (group.Options == null)
            {
                return tb;
            }

            group.Options
                .ForEach(option =>
                {
                    if (option.PartnersData != null)
                    {
                        option.PartnersData.ForEach(x => tb.Rows.Add(x.DeliveryAppsItemOptionID, x.Partner, x.PartnerItemOptionID, x.IsActive, x.ExternalCode, x.OriginalValue, x.SaleValue));
                    }
                });

            return tb;
        }

        #endregion

        #region ItemOption

        /// <summary>
        /// Saves one option with its partner rows. The fallback matches ItemOptionGroupSave: option
        /// 8 with a result of 0 gives 8, and a new option with ID 0 and a result of 31 gives 31.
        /// </summary>
        public int ItemOptionSave(DeliveryAppsItemOption option)
        {
            DataTable dtPartnersData = CreateDeliveryAppsItemOptionPartnerDataParameterFromOption(option);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemOptionID", option.DeliveryAppsItemOptionID);
            parameters.Add("DeliveryAppsItemOptionGroupID", option.DeliveryAppsItemOptionGroupID);
            parameters.Add("Name", option.Name);
            parameters.Add("Description", option.Description);
            parameters.Add("ItemID", option.ItemID);
            parameters.Add("IsActive", option.IsActive);
            parameters.Add("OriginalValue", option.OriginalValue);
            parameters.Add("SaleValue", option.SaleValue);
            parameters.Add("ImageURL", option.ImageURL);
            parameters.Add("DeliveryAppsItemOptionPartnerData", Database.GetTableValueParameter(dtPartnersData, "dbo.DeliveryAppsItemOptionPartnerDataTableType"));

            var lastID = Database.ExecuteScalar("DeliveryAppsItemOptionSave", parameters, this.logger);

            if (lastID <= 0)
            {
                return option.DeliveryAppsItemOptionID;
            }

            return lastID;
        }

        /// <summary>
        /// Sends only the option ID. Any handling of its partner rows is left to the procedure.
        /// </summary>
        public void ItemOptionDelete(int deliveryAppsItemOptionID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemOptionID", deliveryAppsItemOptionID);

            Database.Execute("DeliveryAppsItemOptionDelete", parameters, this.logger, 180);
        }

        /// <summary>
        /// Reads three result sets: the option, its partner rows, and its catalog Item, of which
        /// only the first row is used. Returns null for an unknown option.
        /// </summary>
        public DeliveryAppsItemOption ItemOptionGet(int deliveryAppsItemOptionID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsItemOptionID", deliveryAppsItemOptionID);

            var multi = Database.QueryMultiple<DeliveryAppsItemOption, DeliveryAppsItemOptionPartnerData, Item>("DeliveryAppsItemOptionGet", parameters, this.logger, 180);

            var option = multi.Result1.FirstOrDefault();

            if (option == null)
            {
                return option;
            }

            option.PartnersData = multi.Result2.ToList();

            option.Item = multi.Result3.FirstOrDefault();

            return option;
        }

        /// <summary>
        /// This table declares OriginalValue before SaleValue, like the group-level builders. The
        /// row values follow this same order, so any change to the columns must change both
        /// together.
        /// </summary>
        private DataTable CreateDeliveryAppsItemOptionPartnerDataParameterFromOption(DeliveryAppsItemOption option)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("DeliveryAppsItemOptionID", typeof(int));
            tb.Columns.Add("Partner", typeof(int));
            tb.Columns.Add("PartnerItemOptionID", typeof(string));
            tb.Columns.Add("IsActive", typeof(bool));
            tb.Columns.Add("ExternalCode", typeof(string));
            tb.Columns.Add("OriginalValue", typeof(decimal));
            tb.Columns.Add("SaleValue", typeof(decimal));

            // An option with no partner rows still sends this empty, correctly shaped table.
            if (option.PartnersData == null)
            {
                return tb;
            }

            option.PartnersData
                .ForEach(x => tb.Rows.Add(x.DeliveryAppsItemOptionID, x.Partner, x.PartnerItemOptionID, x.IsActive, x.ExternalCode, x.OriginalValue, x.SaleValue));

            return tb;
        }

        #endregion

        #region PaymuntType

        /// <summary>
        /// Each supported partner has its own load procedure, and the switch picks it while sending
        /// only InstallID. A partner value outside the eight cases runs nothing and returns without
        /// error, so supporting another partner means adding a case and its procedure.
        /// </summary>
        public void PaymentTypeLoad(PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            switch (partner)
            {
                case PartnersEnum.IFood:
                    Database.Execute("DeliveryAppsPaymentTypeIFoodLoad", parameters, this.logger, 180);
                    break;

                case PartnersEnum.Rappi:
                    Database.Execute("DeliveryAppsPaymentTypeRappiLoad", parameters, this.logger, 180);
                    break;

                case PartnersEnum.PedePronto:
                    Database.Execute("DeliveryAppsPaymentTypePedeProntoLoad", parameters, this.logger, 180);
                    break;

                case PartnersEnum.DeliveryLab:
                    Database.Execute("DeliveryAppsPaymentTypeDeliveryLabLoad", parameters, this.logger, 180);
                    break;

                case PartnersEnum.AppJusto:
                    Database.Execute("DeliveryAppsPaymentTypeAppJustoLoad", parameters, this.logger, 180);
                    break;

                case PartnersEnum.JamesDelivery:
                    Database.Execute("DeliveryAppsPaymentTypeJamesDeliveryLoad", parameters, this.logger, 180);
                    break;

                case PartnersEnum.UberEats:
                    Database.Execute("DeliveryAppsPaymentTypeUberEatsLoad", parameters, this.logger, 180);
                    break;

                case PartnersEnum.AnotaAI:
                    Database.Execute("DeliveryAppsPaymentTypeAnotaAILoad", parameters, this.logger, 180);
                    break;
            }
        }

        /// <summary>
        /// Lists the payment types stored for one partner. The enum goes out as the Partner
        /// parameter.
        /// </summary>
        public List<DeliveryAppsPaymentType> PaymentTypeListByPartner(PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("Partner", partner);

            return Database.Query<DeliveryAppsPaymentType>("DeliveryAppsPaymentTypeListByPartner", parameters, this.logger).ToList();
        }

        /// <summary>
        /// Rejects a payment type whose Partner differs from the partner argument before any
        /// database call. A mismatched pair throws a plain Exception and changes nothing.
        /// </summary>
        public void PaymentTypePartnerPaymentTypeUpdate(PartnersEnum partner, DeliveryAppsPaymentType paymentType)
        {
            if (paymentType.Partner != partner)
            {
                throw new Exception("Invalid partner");
            }

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            // Only the ID, the partner and the mapped PaymentTypeID are sent. Other fields of
            // paymentType are not written by this call.
            parameters.Add("DeliveryAppsPaymentTypeID", paymentType.DeliveryAppsPaymentTypeID);
            parameters.Add("Partner", paymentType.Partner);
            parameters.Add("PaymentTypeID", paymentType.PaymentTypeID);

            Database.Execute("DeliveryAppsPaymentTypePartnerPaymentTypeUpdate", parameters, this.logger, 180);
        }

        #endregion

        #region PartnerItem

        /// <summary>
        /// Reads three result sets: partner items, catalog items and item images. Each partner item
        /// gets its catalog item and that item's images, both matched on the partner item's ItemID.
        /// </summary>
        public List<DeliveryAppsPartnerItem> ItemListByPartner(PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("Partner", partner);

            var multi = Database.QueryMultiple<DeliveryAppsPartnerItem, Item, ItemImage>("DeliveryAppsItemListByPartner", parameters, this.logger, 180);

            var dpis = multi.Result1.ToList();

            var itemList = multi.Result2.ToList();

            var itemImageList = multi.Result3.ToList();

            dpis.ForEach(pi =>
                {
                    // Two partner items with the same ItemID receive the same Item instance, so
                    // its image list is set twice with the same matches.
                    pi.Item = itemList.FirstOrDefault(it => it.ItemID == pi.ItemID);
                    // An item without images gets an empty list. Images are matched on ItemID, so
                    // every partner item pointing at that item sees them.
                    pi.Item.ItemImageList = itemImageList.Where(im => im.ItemID == pi.ItemID)?.ToList();
                }
            );

            return dpis;
        }

        /// <summary>
        /// Returns null for an unknown ID. The images are attached only when a catalog item came
        /// back, and Result3 is used as read because the query covers a single partner item.
        /// </summary>
        public DeliveryAppsPartnerItem PartnerItemGet(int deliveryAppsPartnerItemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsPartnerItemID", deliveryAppsPartnerItemID);

            var multi = Database.QueryMultiple<DeliveryAppsPartnerItem, Item, ItemImage>("DeliveryAppsPartnerItemGet", parameters, this.logger, 180);

            var partnerItem = multi.Result1.FirstOrDefault();
            if (partnerItem == null)
            {
                return partnerItem;
            }
            partnerItem.Item = multi.Result2.FirstOrDefault();
            if (partnerItem.Item != null)
            {
                partnerItem.Item.ItemImageList = multi.Result3;
            }

            return partnerItem;
        }

        /// <summary>
        /// PercentageStock, Value and IsActive are added only when they have a value, so a null
        /// leaves the parameter out of the call instead of sending a null. The procedure's own
        /// handling of an absent parameter then applies.
        /// </summary>
        public DeliveryAppsPartnerItem PartnerItemInsert(DeliveryAppsPartnerItem item)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("Partner", item.Partner);
            parameters.Add("PartnerItemID", item.PartnerItemID);
            parameters.Add("ItemID", item.ItemID);

            if (item.PercentageStock != null)
                parameters.Add("PercentageStock", item.PercentageStock.Value);

            if (item.Value != null)
                parameters.Add("Value", item.Value.Value);

            if (item.IsActive != null)
                parameters.Add("IsActive", item.IsActive.Value);

            var deliveryAppsPartnerItemID = Database.ExecuteScalar("DeliveryAppsPartnerItemInsert", parameters, this.logger);

            // The new ID is read back through PartnerItemGet, so the result is the stored row with
            // its catalog item and images, at the cost of a second call. An ID that matches no row
            // gives null.
            return PartnerItemGet(deliveryAppsPartnerItemID);
        }

        /// <summary>
        /// Uses the same optional-parameter rule as PartnerItemInsert, so a null field is left out
        /// rather than written as null. The row is then read back by its own ID.
        /// </summary>
        public DeliveryAppsPartnerItem PartnerItemUpdate(DeliveryAppsPartnerItem item)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsPartnerItemID", item.DeliveryAppsPartnerItemID);
            parameters.Add("Partner", item.Partner);
            parameters.Add("PartnerItemID", item.PartnerItemID);
            parameters.Add("ItemID", item.ItemID);

            if (item.PercentageStock != null)
                parameters.Add("PercentageStock", item.PercentageStock.Value);

            if (item.Value != null)
                parameters.Add("Value", item.Value.Value);

            if (item.IsActive != null)
                parameters.Add("IsActive", item.IsActive.Value);

            Database.Execute("DeliveryAppsPartnerItemUpdate", parameters, this.logger, 180);

            return PartnerItemGet(item.DeliveryAppsPartnerItemID);
        }

        /// <summary>
        /// Sends the partner with the ID, so the procedure has both values to decide which row to
        /// remove.
        /// </summary>
        public void PartnerItemDelete(PartnersEnum partner, int deliveryAppsPartnerItemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DeliveryAppsPartnerItemID", deliveryAppsPartnerItemID);
            parameters.Add("Partner", partner);

            Database.Execute("DeliveryAppsPartnerItemDelete", parameters, this.logger, 180);
        }

        #endregion

        /// <summary>
        /// The scalar returned by the insert procedure is ignored, so callers get no ID for the new
        /// history row.
        /// </summary>
        public void BackupHistoryInsert(DeliveryAppsMenuBackupHistory deliveryAppsMenuBackupHistory)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PartnerID", deliveryAppsMenuBackupHistory.Partner);
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("URL", deliveryAppsMenuBackupHistory.Url);
            parameters.Add("TypeOfBackup", deliveryAppsMenuBackupHistory.TypeOfBackup);

            Database.ExecuteScalar("DeliveryAppsMenuBackupHistoryInsert", parameters, this.logger);
        }

        /// <summary>
        /// Returns every backup history row for the partner within this installation.
        /// </summary>
        public List<DeliveryAppsMenuBackupHistory> BackupHistoryList(PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PartnerID", partner);
            parameters.Add("InstallID", installAttributes.ClientId);

            return Database.Query<DeliveryAppsMenuBackupHistory>("DeliveryAppsMenuBackupHistoryList", parameters, this.logger);
        }

        /// <summary>
        /// Returns the row chosen by the GetLast procedure, or the default value when the procedure
        /// gives no row.
        /// </summary>
        public DeliveryAppsMenuBackupHistory BackupHistoryGetLast(PartnersEnum partner)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PartnerID", partner);
            parameters.Add("InstallID", installAttributes.ClientId);

            var backup = Database.QueryFirstOrDefault<DeliveryAppsMenuBackupHistory>("DeliveryAppsMenuBackupHistoryGetLast", parameters, this.logger, CommandType.StoredProcedure);

            return backup;
        }

        /// <summary>
        /// Sends both the partner and the history ID, so a history ID filed under another partner
        /// does not come back.
        /// </summary>
        public DeliveryAppsMenuBackupHistory BackupHistoryGet(PartnersEnum partner, int deliveryAppsMenuBackupHistoryID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("PartnerID", partner);
            parameters.Add("DeliveryAppsMenuBackupHistoryID", deliveryAppsMenuBackupHistoryID);
            parameters.Add("InstallID", installAttributes.ClientId);

            var backup = Database.QueryFirstOrDefault<DeliveryAppsMenuBackupHistory>("DeliveryAppsMenuBackupHistoryGet", parameters, logger, CommandType.StoredProcedure);

            return backup;
        }

        /// <summary>
        /// The only method that sends no InstallID, because it maps a domain to an installation ID.
        /// A null domain is sent as is, and no match gives null through the nullable int.
        /// </summary>
        public int? GetInstallID(string domain = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("Domain", domain);

            return Database.QueryFirstOrDefault<int?>("GetInstallIDByDomain", parameters, this.logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Builds the whole menu tree (categories, items, groups, options), each level with its
        /// partner rows, from ten result sets in a fixed order. Result9 holds catalog items for
        /// menu items and Result10 those for options. Both are typed Item, so only their position
        /// separates them.
        /// </summary>
        public List<DeliveryAppsCategory> MenuGet()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var multi = Database.QueryMultiple<DeliveryAppsCategory, DeliveryAppsCategoryPartnerData, DeliveryAppsItem, DeliveryAppsItemPartnerData, DeliveryAppsItemOptionGroup, DeliveryAppsItemOptionGroupPartnerData, DeliveryAppsItemOption, DeliveryAppsItemOptionPartnerData, Item, Item>("DeliveryAppsMenuGet", parameters, this.logger, 180);

            var categories = multi.Result1.ToList();

            if (categories == null)
            {
                return categories;
            }

            var categoryPartnerDataList = multi.Result2.ToList();

            var itemList = multi.Result3.ToList();

            var itemPartnerDataList = multi.Result4.ToList();

            var groupList = multi.Result5.ToList();

            var groupPartnerDataList = multi.Result6.ToList();

            var itemOptionList = multi.Result7.ToList();

            var itemOptionPartnerDataList = multi.Result8.ToList();

            var itemCatalogItemList = multi.Result9.ToList();

            var itemOptionCatalogItemList = multi.Result10.ToList();

            // Every level filters the full flat list of the level below it, so the cost grows with
            // the product of the sizes. For example, 20 categories and 400 items already take
            // 8,000 comparisons just to place the items.
            categories.ForEach(category =>
            {
                category.PartnersData = categoryPartnerDataList.Where(x => x.DeliveryAppsCategoryID == category.DeliveryAppsCategoryID).ToList();

                // Items, groups and options are each matched to their parent by ID and built with
                // ToList, so each child list is a list even when empty, and the nested ForEach
                // calls run on it directly.
                category.Items = itemList.Where(x => x.DeliveryAppsCategoryID == category.DeliveryAppsCategoryID).ToList();

                category.Items.ForEach(item =>
                {
                    item.PartnersData = itemPartnerDataList.Where(x => x.DeliveryAppsItemID == item.DeliveryAppsItemID).ToList();

                    // Catalog items are matched by ItemID, and a menu item with no match gets a
                    // null Item.
                    item.Item = itemCatalogItemList.FirstOrDefault(x => x.ItemID == item.ItemID);

                    item.Groups = groupList.Where(x => x.DeliveryAppsItemID == item.DeliveryAppsItemID).ToList();

                    item.Groups.ForEach(group =>
                    {
                        group.PartnersData = groupPartnerDataList.Where(x => x.DeliveryAppsItemOptionGroupID == group.DeliveryAppsItemOptionGroupID).ToList();

                        group.Options = itemOptionList.Where(x => x.DeliveryAppsItemOptionGroupID == group.DeliveryAppsItemOptionGroupID).ToList();

                        group.Options.ForEach(option =>
                        {
                            // Option catalog items come from Result10, not Result9, and an option
                            // whose ItemID has no match gets null.
                            option.Item = itemOptionCatalogItemList.FirstOrDefault(x => x.ItemID == option.ItemID);
                            option.PartnersData = itemOptionPartnerDataList.Where(x => x.DeliveryAppsItemOptionID == option.DeliveryAppsItemOptionID).ToList();
                        });
                    });
                });
            });

            return categories;
        }
    }
}
