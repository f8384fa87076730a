/*
 * Imports one client's exported XML data into this system: till button groups, item units,
 * products, users and recipes. Each file is read with XDocument from the URL that
 * AmazonHelper.GetUrlItem returns for the client id and a file name. ImportToDatabase starts the
 * run, and ImportAltec fixes the order because later steps match on what earlier ones saved.
 * Products find their button group through the "§code" suffix put on group names, and recipes find
 * products by Model. Each step builds its own business object from the shared installAttributes
 * and logger and saves through it.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Person;
using RalsaZo.Business.Security;
using RalsaZo.Business.Tax;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.General.DataImport;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Business.General
{
    public class DataImportBusiness
    {
        /// <summary>
        /// Supplies the client id used to locate every import file, and is passed to each business
        /// object the import creates.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DataImportBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void FileUpload(DataImportSources source)
        {

        }

        private void FileUnzip(DataImportSources source)
        {
            
        }

        private void UploadUnzipFilesToS3(DataImportSources source)
        {

        }

        /// <summary>
        /// Only DataImportSources.Altec has an import; any other source throws
        /// NotSupportedException before anything is read.
        /// </summary>
        public void ImportToDatabase(DataImportSources source)
        {
            if (source == DataImportSources.Altec)
                this.ImportAltec();
            else
            {
                throw new NotSupportedException();
            }
        }

        private void ImportAltec()
        {
            // Groups are saved first and read back with their IDs, so items can point their till
            // buttons at them.
            var posButtonGroupList = this.ImportAltecPosGroupButtons();
            var itemUnitList = this.ImportAltecItemUnits();
            // Items need both lists: units to set ItemUnitID, and groups to place each till
            // button.
            this.ImportAltecItems(posButtonGroupList, itemUnitList);
            // Runs after items, so groups now hold their buttons; it also strips the "§code"
            // suffix that item matching relied on.
            this.RepairPosButtons();
            this.ImportAltecUsers();
            // Recipes come last because they look up parent and component products by Model, which
            // exists only once the items are saved.
            this.ImportAltecComposition();
        }

        private List<PosButtonGroup> ImportAltecPosGroupButtons()
        {
            var doc = XDocument.Load(RalsaZo.Utils.AmazonHelper.GetUrlItem(RalsaZo.Utils.AmazonHelper.S3Places.RestAuthUsers, this.installAttributes.ClientId, "Grupo.xml", null));

            // Each element whose first attribute is Grupo becomes a group. The name joins
            // Descricao and the group code with "§", so Descricao "Bebidas" and Grupo "12" give
            // "Bebidas§12". A missing ORDENACAO gives Order 0, and the list is sorted by the
            // numeric code held in TempID.
            var list = doc.Descendants()
            .Where(x => x.HasAttributes && x.FirstAttribute.Name == "Grupo")
            .Select(g => new PosButtonGroup
            {
                PosButtonGroupID = 0,
                Name = g.Attribute("Descricao").Value + "§" + g.Attribute("Grupo").Value,
                Order = g.Attribute("ORDENACAO") == null ? 0 : int.Parse(g.Attribute("ORDENACAO").Value),
                TempID = long.Parse(g.Attribute("Grupo").Value),
                PosButtonGroupPrinterList = new List<PosButtonGroupPrinter>()
            }).OrderBy(x => x.TempID).ToList();

            var posGroupB = new PosButtonGroupBusiness(this.installAttributes, this.logger);
            posGroupB.Save(list);

            // Returns the stored groups rather than the local list, so each entry carries the
            // PosButtonGroupID assigned on save.
            return posGroupB.SimpleList();
        }

        private List<ItemUnit> ImportAltecItemUnits()
        {
            var itemUnitBus = new ItemUnitBusiness(this.installAttributes, this.logger);
            // Existing units are loaded once, so codes already present are not saved again.
            var itemUnit = itemUnitBus.List();

            var doc = XDocument.Load(RalsaZo.Utils.AmazonHelper.GetUrlItem(RalsaZo.Utils.AmazonHelper.S3Places.RestAuthUsers, this.installAttributes.ClientId, "ALTEC_UNIDADE.xml", null));

            // Elements whose first attribute is CODIGO become non-predefined units, keyed by Code.
            var list = doc.Descendants()
            .Where(x => x.HasAttributes && x.FirstAttribute.Name == "CODIGO")
            .Select(g => new ItemUnit
            {
                ItemUnitID = 0,
                Name = g.Attribute("DESCRICAOUNIDADE").Value,
                Code = g.Attribute("CODIGO").Value,
                IsPreDefined = false
            }).ToList();


            foreach(var u in list)
            {
                // A unit is saved only when no unit loaded before the loop has the same Code.
                if(itemUnit.FirstOrDefault(x => x.Code == u.Code)==null)
                {
                    itemUnitBus.Save(u);
                }
            }

            // Reads the units again so newly saved ones come back with their IDs for the item
            // step.
            return itemUnitBus.List();
        }

        private void RepairPosButtons()
        {
            var posBusiness = new PosButtonGroupBusiness(this.installAttributes, this.logger);
            // Loads full groups with their buttons and button items, which the name checks below
            // walk through.
            var list = posBusiness.List();
            var emptyGroup = new List<long>();

            foreach (var groupItem in list)
            {
                // Groups without any button are collected here and dropped from the list before
                // saving; their names are not changed.
                if (groupItem.PosButtonList == null || groupItem.PosButtonList.Count == 0)
                {
                    emptyGroup.Add(groupItem.PosButtonGroupID);
                    continue;
                }

                // Drops the "§code" suffix added on import, so "Bebidas§12" becomes "Bebidas".
                if (groupItem.Name.Contains("§"))
                    groupItem.Name = groupItem.Name.Split('§')[0];

                // Group, button and button item names are each cut to their first 100 characters.
                if (groupItem.Name.Length > 100)
                    groupItem.Name = groupItem.Name.Substring(0, 100);

                foreach (var button in groupItem.PosButtonList)
                {
                    if (button.Name.Length > 100)
                        button.Name = button.Name.Substring(0, 100);

                    foreach (var buttonItem in button.PosButtonItemList)
                    {
                        if (buttonItem.Name.Length > 100)
                            buttonItem.Name = buttonItem.Name.Substring(0, 100);
                    }
                }
            }

            // Removal happens after the loop because the list cannot change while it is being
            // enumerated.
            foreach (var id in emptyGroup)
            {
                list.Remove(list.First(x => x.PosButtonGroupID == id));
            }

            // Saves the remaining groups with their shortened names.
            posBusiness.Save(list);
        }

        private void ImportAltecUsers()
        {
            var doc = XDocument.Load(RalsaZo.Utils.AmazonHelper.GetUrlItem(RalsaZo.Utils.AmazonHelper.S3Places.RestAuthUsers, this.installAttributes.ClientId, "ALTEC_USUARIO.xml", null));

            // Only elements whose first attribute is Codigo and whose status parses as true are
            // imported.
            var list = doc.Descendants()
                .Where(x => x.HasAttributes && x.FirstAttribute.Name == "Codigo" && bool.Parse(x.Attribute("status").Value)).ToList();

            var userB = new UserBusiness(this.installAttributes, this.logger);
            User user;
            int wNumber;
            foreach (var item in list)
            {
                user = new User();
                user.UserID = 0;
                // The display name falls back to the login code when nomecompleto is absent.
                user.Name = item.Attribute("nomecompleto") == null ? item.Attribute("Codigo").Value : item.Attribute("nomecompleto").Value;

                // A user whose name contains "altec" in any letter case is skipped and not saved.
                if (user.Name.IndexOf("altec", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    continue;

                user.Login = item.Attribute("Codigo").Value;
                // Every imported user gets ProfileID 1, and all the role flags below are set to
                // true.
                user.ProfileID = 1;
                user.Email = item.Attribute("email") == null ? string.Empty : item.Attribute("email").Value;
                // Without a Senha attribute, the password comes from the
                // AltecImportDefaultUserPassword configuration setting, which has a built-in
                // fallback.
                user.Password = item.Attribute("Senha") == null ? RalsaZo.Library.Configuration.GetString("AltecImportDefaultUserPassword", "user!1234") : item.Attribute("Senha").Value;
                user.Phone = item.Attribute("celular") == null ? string.Empty : item.Attribute("celular").Value;
                user.IsActive = true;
                user.IsBuyer = true;
                user.IsPosAdministrator = true;
                user.IsPosOperator = true;
                user.IsSeller = true;
                wNumber = 1234;
                // WaiterNumber takes the numeric value of Senha. int.TryParse writes 0 when Senha
                // is absent or not an integer, so "4321" gives 4321 and "abc" gives 0.
                int.TryParse(item.Attribute("Senha")?.Value, out wNumber);
                user.WaiterNumber = wNumber;

                userB.Save(user, false);
            }
        }

        private void ImportAltecItems(List<PosButtonGroup> groupList, List<ItemUnit> unitList)
        {
            var doc = XDocument.Load(RalsaZo.Utils.AmazonHelper.GetUrlItem(RalsaZo.Utils.AmazonHelper.S3Places.RestAuthUsers, this.installAttributes.ClientId, "ALTEC_PRODUTO.xml", null));

            string sourceNcm; int sourceNcmException; int sourceItemType;
            var itemB = new ItemBusiness(this.installAttributes, this.logger);
            Item item;
            var ncmB = new NcmBusiness(this.installAttributes, this.logger);
            // Caches NCM records already resolved in this run, so repeated codes skip the
            // Autocomplete lookup.
            var ncmImportedList = new List<Ncm>();
            Ncm ncm;
            var itemTypeB = new TaxItemTypeBusiness(this.installAttributes, this.logger);
            var itemTypeList = itemTypeB.List();
            int cstID;

            // Product elements are those whose first attribute is CODIGO, ordered so that Vetado
            // false comes before Vetado true.
            var itens = doc.Descendants()
                .Where(x => x.HasAttributes && x.FirstAttribute.Name == "CODIGO").OrderBy(x => bool.Parse(x.Attribute("Vetado").Value) ? 1 : 0);

            var importedItens = new List<Item>();

            foreach (var it in itens)
            {
                item = new Item();
                item.ItemID = 0;
                // An item is active only when Vetado is false; inactive ones are skipped below.
                item.IsActive = !bool.Parse(it.Attribute("Vetado").Value);

                if (!item.IsActive) // Vetado = "true" Ignora o Item
                    continue;

                item.Name = it.Attribute("DESCRICAO").Value;
                // The source product code is kept in Model, which the recipe import later matches
                // against.
                item.Model = it.Attribute("CODIGO").Value;
                item.SaleValue = decimal.Parse(it.Attribute("PrecoVenda").Value, System.Globalization.CultureInfo.InvariantCulture);
                // Prices are parsed with the invariant culture, so a point is the decimal
                // separator. Without PRECOCOMPRA, the cost equals the sale price.
                item.Cost = it.Attribute("PRECOCOMPRA") == null ? item.SaleValue : decimal.Parse(it.Attribute("PRECOCOMPRA").Value, System.Globalization.CultureInfo.InvariantCulture);

                // The unit is matched by comparing UNIDADECONSUMO with unit Code; when none
                // matches, the unit with ItemUnitID 1 is used.
                item.ItemUnit = unitList.FirstOrDefault(x => x.Code == it.Attribute("UNIDADECONSUMO").Value);
                if (item.ItemUnit == null)
                    item.ItemUnit = unitList.FirstOrDefault(x => x.ItemUnitID == 1);
                item.ItemUnitID = item.ItemUnit.ItemUnitID;

                if (it.Attribute("COD_NCM") != null)
                {
                    sourceNcm = it.Attribute("COD_NCM").Value;
                    // A missing or empty COD_EX counts as exception 0, so the NCM code and the
                    // exception together pick the record.
                    sourceNcmException = it.Attribute("COD_EX") == null || string.IsNullOrEmpty(it.Attribute("COD_EX").Value) ? 0 : int.Parse(it.Attribute("COD_EX").Value);

                    ncm = ncmImportedList.FirstOrDefault(x => x.NcmCode == sourceNcm && x.Exception == sourceNcmException);

                    // Falls back to ncmB.Autocomplete for the code and takes the first result with
                    // the same exception. If none matches, the item is left without an NCM.
                    if (ncm == null)
                        ncm = ncmB.Autocomplete(sourceNcm, 10).FirstOrDefault(x => x.Exception == sourceNcmException);

                    if (ncm != null)
                    {
                        ncmImportedList.Add(ncm);
                        item.Ncm = ncm;
                        item.NcmID = ncm.NcmID;
                        item.NcmName = ncm.Name;
                    }
                }

                if (it.Attribute("ID_TIPO_ITEM") != null)
                {
                    // The source type is shifted up by one and capped at 12, so "0" gives
                    // TaxItemTypeID 1 and "15" gives 16, then 12. An ID not found in the list
                    // leaves TaxItemTypeID unset.
                    sourceItemType = int.Parse(it.Attribute("ID_TIPO_ITEM").Value) + 1;
                    if (sourceItemType > 12)
                        sourceItemType = 12;

                    item.TaxItemType = itemTypeList.FirstOrDefault(x => x.TaxItemTypeID == sourceItemType);
                    if(item.TaxItemType != null)
                        item.TaxItemTypeID = item.TaxItemType.TaxItemTypeID;
                }

                if (it.Attribute("COD_ORIGEM") != null)
                {
                    // COD_ORIGEM is remapped: 7 becomes 2 and 6 becomes 1. Values 3, 4, 5 and
                    // anything above 7 become 0, while 0, 1 and 2 stay as they are.
                    cstID = int.Parse(it.Attribute("COD_ORIGEM").Value);

                    if (cstID == 7) // Tratamento Tributado de 7 (Importado) em Altec
                        cstID = 2;
                    else if (cstID == 6) // Tratamento Tributado de 6 (Nacional) em Altec
                        cstID = 1;
                    else if (cstID > 2)
                        cstID = 0;

                    item.CstID = cstID;
                }

                // Items with a positive price get ItemTypeID 2; items with a zero or negative
                // price get 5.
                item.ItemTypeID = item.SaleValue > 0 ? 2 : 5;

                if (it.Attribute("CodigoDeBarras") == null || string.IsNullOrEmpty(it.Attribute("CodigoDeBarras").Value))
                    item.BarCode = (2000000000000 + itemB.GetNewSystemBarcode()).ToString();
                else
                    item.BarCode = it.Attribute("CodigoDeBarras").Value;

                importedItens.Add(item);

                // A till button is added only for priced products that have a GRUPO. If no group
                // name ends with "§" plus that code, FirstOrDefault returns null and the import
                // throws.
                if (item.IsActive && item.SaleValue > 0 && it.Attribute("GRUPO") != null)
                {
                    item.ItemPosButton = new PosButton();
                    // Matching uses the suffix added in ImportAltecPosGroupButtons, so GRUPO "12"
                    // matches the group named "Bebidas§12".
                    item.ItemPosButton.PosButtonGroupID = groupList.FirstOrDefault(x => x.Name.EndsWith(string.Format("§{0}", it.Attribute("GRUPO").Value))).PosButtonGroupID;
                    item.ItemPosButton.Name = it.Attribute("DESCRICAO").Value;
                }

                // Each item is saved as soon as it is built, together with its till button when
                // one was set.
                itemB.Save(item);
            }
        }

        private void ImportAltecComposition()
        {
            var itemBus = new ItemBusiness(this.installAttributes, this.logger);
            // Loads all items once, so parent and component codes can be looked up by Model
            // without further queries.
            var allItems = itemBus.SimpleList(true);

            var doc = XDocument.Load(RalsaZo.Utils.AmazonHelper.GetUrlItem(RalsaZo.Utils.AmazonHelper.S3Places.RestAuthUsers, this.installAttributes.ClientId, "ALTEC_RECEITA.xml", null));

            // Recipe lines whose product and component codes are equal are dropped. The rest are
            // ordered by the numeric product code, so all lines of one product are consecutive.
            var compositionList = doc.Descendants()
                .Where(x => x.HasAttributes && x.FirstAttribute.Name == "CODIGOPRODUTORECEITA"
                && x.Attribute("CODIGOPRODUTORECEITA").Value != x.Attribute("CODIGOMATERIAPRIMARC").Value).OrderBy(x => int.Parse(x.Attribute("CODIGOPRODUTORECEITA").Value));

            string currentID;
            Item item = null;
            string currentCompositionID;
            Item itemComposition;
            ItemComposite composite;

            foreach (var compo in compositionList)
            {
                currentID = compo.Attribute("CODIGOPRODUTORECEITA").Value;

                // When the product code changes, the previous product is saved with its new
                // components, and the next one is loaded in full by ItemID.
                if (item == null || (currentID != item.Model))
                {
                    if (item != null)
                        itemBus.Save(item);

                    // Lines whose product code matches no item are skipped.
                    if (allItems.FirstOrDefault(x => x.Model == currentID) == null)
                        continue;

                    item = itemBus.Get(allItems.FirstOrDefault(x => x.Model == currentID).ItemID);
                }

                currentCompositionID = compo.Attribute("CODIGOMATERIAPRIMARC").Value;

                // Components that match no item are skipped; matched ones are appended to the
                // current product's composite list.
                if (allItems.FirstOrDefault(x => x.Model == currentCompositionID) != null)
                {
                    itemComposition = allItems.FirstOrDefault(x => x.Model == currentCompositionID);
                    if (item.ItemCompositeList == null)
                        item.ItemCompositeList = new List<ItemComposite>();

                    composite = new ItemComposite();
                    // ItemCompositeID holds the parent product's ItemID, while ItemID and
                    // ItemUnitID come from the component.
                    composite.ItemCompositeID = item.ItemID;
                    composite.Item = itemComposition;
                    composite.ItemID = itemComposition.ItemID;
                    composite.ItemUnitID = itemComposition.ItemUnitID;
                    // QTD_UTILIZADA is cut to its first 12 characters before an invariant-culture
                    // parse, so "0.12345678901234" is read as 0.1234567890.
                    composite.Quantity = decimal.Parse(compo.Attribute("QTD_UTILIZADA").Value.Length < 12 ? compo.Attribute("QTD_UTILIZADA").Value : compo.Attribute("QTD_UTILIZADA").Value.Substring(0, 12), System.Globalization.CultureInfo.InvariantCulture);

                    item.ItemCompositeList.Add(composite);
                }
            }

            // Saves the last product, since the loop only saves a product when the code changes
            // after it.
            if (item != null)
                itemBus.Save(item);
        }
    }
}
