/*
 * Builds a printable view of one catalog item and finishes an item import from a cached validation
 * result. GetItemPrintable loads the item with Get and copies its plain fields into an
 * ItemPrintable. It fills the Stock, Composite, Fragmentation and Ecommerce properties with HTML
 * fragments made by string.Format over inline templates, passing free text through EncodeHtml and
 * turning numeric codes into labels with GetCstName and GetItemTypeName. Money and quantities use
 * patterns such as "#,##0.00", so separators follow the current culture. ImportXlsUsingUrl reads a
 * validation result from Redis by client and process id and hands it to ImportXls, logging and
 * throwing when the read fails or finds nothing.
 */
using RalsaZo.Business.Fiscal;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
        #region ### VALIDATION ###

        /// <summary>
        /// Assembles an ItemPrintable for the item with the given id. Each optional section is
        /// built only when the matching flag on the item is set: InGrid picks one of two stock
        /// layouts, and InComposite, InFragmentation and InEcommerce each add a section. Sections
        /// whose flag is off keep their initial value. The HTML templates are format strings, so
        /// any literal brace added to them must be written doubled, or string.Format throws a
        /// FormatException.
        /// </summary>
        private ItemPrintable GetItemPrintable(int itemID)
        {
            // Divisor for composite components that are counted in their own unit. Dividing a
            // component's cost by 1 leaves its full cost as the unit cost.
            var qtd = 1;

            // Id 0 is rejected before any lookup. Negative ids are not checked here and go
            // straight to Get.
            if (itemID == 0)
            {
                throw new Exception("ItemID não pode ser 0.");
            }

            // Every later step reads from this loaded item and its navigation properties, such as
            // Brand, Category, ItemUnit, ItemGridList and ItemCompositeList.
            var item = Get(itemID);

            var imgPrintable = new ItemPrintable();
            // No barcode image is produced here. The field is set to an empty string rather than
            // left unassigned.
            imgPrintable.BarcodeImage = string.Empty;
            imgPrintable.BarCode = item.BarCode;
            imgPrintable.RalsaZoName = item.RalsaZoName;
            imgPrintable.Name = item.Name;

            if (item.Brand != null)
                imgPrintable.BrandName = item.Brand.Name;

            // Turns the numeric ItemTypeID into a label through the fixed switch in
            // GetItemTypeName.
            imgPrintable.TypeName = GetItemTypeName(item.ItemTypeID);
            imgPrintable.BalanceCode = item.BalanceCode;
            imgPrintable.Model = item.Model;

            // Optional text fields are copied only when present, so a null on the item leaves the
            // printable property as it was.
            if (item.InternalCode != null)
            {
                imgPrintable.InternalCode = item.InternalCode;
            }


            // The null-conditional test covers both a missing Category and a Category whose Name
            // is null.
            if (item.Category?.Name != null)
            {
                imgPrintable.Category = item.Category.Name;
            }

            if (item.Subcategory?.Name != null)
            {
                imgPrintable.SubCategory = item.Subcategory.Name;
            }

            var lbl = "";

            // The test includes zero, so a wholesale value of 0 prints as "0.00". Only a negative
            // value leaves the field unset. The minimum wholesale amount below follows the same
            // rule.
            if (item.WholesaleValue >= 0)
            {
                imgPrintable.SaleValueWholesale = item.WholesaleValue.ToString("#,##0.00");
            }

            if (item.WholesaleAmount >= 0)
            {
                imgPrintable.QtdMinWholesale = item.WholesaleAmount.ToString("#,##0.00");
            }

            // ItemUnit is copied here, and the fragmentation section later reads this copied name
            // from imgPrintable.
            if (item.ItemUnit != null)
            {
                imgPrintable.ItemUnit = item.ItemUnit.Name;
            }

            // Cost and retail price are always formatted, even when zero, unlike the wholesale
            // fields above, which depend on their sign.
            imgPrintable.Cost = item.Cost.ToString("#,##0.00");
            imgPrintable.SaleValueRetail = item.SaleValue.ToString("#,##0.00");
            // "N/D" is the fallback shown whenever a margin cannot be computed or is not positive.
            imgPrintable.ProfitMarginRetail = "N/D";
            decimal profitMargin;

            // Both values must be positive, which also keeps the division away from a zero sale
            // value. The margin is taken on the sale price. For example, cost 60 and sale 100 give
            // (100 - 60) / 100 * 100 = 40, printed as 40.00 with a small percent sign in a culture
            // that uses a dot as its decimal mark.
            if (item.Cost > 0 && item.SaleValue > 0)
            {
                profitMargin = ((item.SaleValue - item.Cost) / item.SaleValue) * 100;

                // A sale price at or below cost gives a margin of zero or less, and then "N/D" is
                // kept instead of a loss figure.
                if (profitMargin > 0)
                {
                    imgPrintable.ProfitMarginRetail = profitMargin.ToString("#,##0.00") + "<small>%</small>";
                }
            }

            imgPrintable.ProfitMarginWholesale = "N/D";

            // Same calculation against the wholesale price. For example, cost 60 and wholesale 80
            // give (80 - 60) / 80 * 100 = 25.
            if (item.Cost > 0 && item.WholesaleValue > 0)
            {
                profitMargin = ((item.WholesaleValue - item.Cost) / item.WholesaleValue) * 100;

                if (profitMargin > 0)
                {
                    imgPrintable.ProfitMarginWholesale = profitMargin.ToString("#,##0.00") + "<small>%</small>";
                }
            }

            lbl = "";

            // Items without a grid get a single-stock block with one minimum and one current
            // quantity, each shown with three decimals.
            if (!item.InGrid)
            {
                lbl = "<div class=\"unique-stock\">" +
                               "    <div class=\"column col-type\">" +
                               "        <div class=\"col-line\">" +
                               "            <p>" +
                               "                <span class=\"sub-title\">Tipo de Estoque:</span>" +
                               "                <span class=\"text-stock-type\">Único</span>" +
                               "            </p>" +
                               "        </div>" +
                               "    </div>" +
                               "    <div class=\"column col-qtd\">" +
                               "        <div class=\"col-line\">" +
                               "            <p class=\"sub-title text-qtd\">Quantidade em estoque</p>" +
                               "        </div>" +
                               "        <div class=\"col-line line-qtd\">" +
                               "            <div class=\"col-min\">" +
                               "                <p>" +
                               "                    <span class=\"sub-title\">Mínimo</span>" +
                               "                    <span class=\"text-prod text-min\">{0}</span>" +
                               "                </p>" +
                               "            </div>" +
                               "            <div class=\"col-actual\">" +
                               "                <p>" +
                               "                    <span class=\"sub-title\">Atual</span>" +
                               "                    <span class=\"text-prod text-atual\" class=\"{1}\">{2}</span>" +
                               "                </p>" +
                               "            </div>" +
                               "        </div>" +
                               "    </div>" +
                               "</div>";

                // The {1} slot picks a CSS class from the comparison. A minimum of 5 with current
                // stock 3 gives "negative", and current stock of 5 or more gives "positive".
                imgPrintable.Stock = string.Format(lbl, item.StockMinimum.ToString("#,##0.000"), item.StockCurrent >= item.StockMinimum ? "positive" : "negative", item.StockCurrent.ToString("#,##0.000"));
            }
            else
            {
                // Grid items get a table header. Slot {0} receives one body block per color, built
                // below.
                lbl = "<div class=\"grid-stock\">" +
                               "    <div class=\"stock-list\">" +
                               "        <p>" +
                               "            <span class=\"sub-title\">Tipo de Estoque: </span>" +
                               "            <span class=\"text-stock-type\">Grade</span>" +
                               "        </p>" +
                               "        <div class=\"head-list\">" +
                               "            <p>" +
                               "                <span class=\"color\">" +
                               "                    <span class=\"text\">Cores</span>" +
                               "                </span>" +
                               "                <span class=\"size\">" +
                               "                    <span class=\"text\">Tamanho</span>" +
                               "                </span>" +
                               "                <span class=\"qtd-stock\">" +
                               "                    <span class=\"text-qtd text-qtd \">Quantidade</span>" +
                               "                    <span class=\"qtd-box\">" +
                               "                        <span class=\"stock-min\">Mínimo</span>" +
                               "                        <span class=\"stock-atual\">Atual</span>" +
                               "                    </span>" +
                               "                </span>" +
                               "            </p>" +
                               "        </div>" +
                               "        {0}" +
                               "    </div>" +
                               "</div>";

                // Row template for one grid entry: color, size, minimum stock and current stock.
                var lblItemGrid = "            <p>" +
                                          "                <span class=\"color\">{0}</span>" +
                                          "                <span class=\"size\">{1}</span>" +
                                          "                <span class=\"qtd-stock\">" +
                                          "                    <span class=\"qtd-box\">" +
                                          "                        <span class=\"stock-min\">{2}</span>" +
                                          "                        <span class=\"stock-atual\">{3}</span>" +
                                          "                    </span>" +
                                          "                </span>" +
                                          "            </p>";

                // stocks collects the per-color blocks. colors holds each distinct color in the
                // order it first appears.
                var stocks = new StringBuilder();
                var colors = new List<Models.Catalog.Color>();

                // List.Contains decides whether a color is already listed, using whatever equality
                // the Color type defines.
                foreach (var itemGrid in item.ItemGridList)
                {
                    if (!colors.Contains(itemGrid.Color))
                    {
                        colors.Add(itemGrid.Color);
                    }
                }

                // Each color becomes its own body-list div holding the grid entries with that
                // ColorID. Entries of one color therefore appear together even when they are
                // scattered through ItemGridList.
                foreach (var color in colors)
                {
                    var gridList = item.ItemGridList.Where(x => x.ColorID == color.ColorID).ToList();
                    var stockList = new StringBuilder();

                    foreach (var grid in gridList)
                    {
                        // Color and size names are HTML-encoded. The stock numbers use plain
                        // ToString with no fixed decimals, unlike the three-decimal single-stock
                        // layout.
                        stockList.AppendFormat(lblItemGrid, EncodeHtml(grid.Color.Name), EncodeHtml(grid.Size.Name), grid.MinimumStock.ToString(), grid.CurrentStock.ToString());
                    }

                    stocks.AppendFormat("<div class=\"body-list\">{0}</div>", stockList.ToString());
                }

                // The assembled color blocks fill the single slot of the grid template.
                imgPrintable.Stock = string.Format(lbl, stocks.ToString());
            }

            // The fiscal fields below are copied only when present and otherwise leave the
            // printable property untouched.
            if (item.TaxItemType?.Name != null)
            {
                imgPrintable.TaxItemTypeName = item.TaxItemType.Name;
            }

            // Only the code strings of Ncm and Cest are shown, not any other data those objects
            // carry.
            if (item.Ncm != null)
            {
                imgPrintable.NcmNcmCode = item.Ncm.NcmCode;
            }

            if (item.CstID != null)
            {
                // CstID is nullable. After the null check it is cast to int and mapped to an
                // origin description by GetCstName.
                imgPrintable.CstName = GetCstName((int)item.CstID);
            }

            if (item.Cest != null)
            {
                imgPrintable.CestCestCode = item.Cest.CestCode;
            }

            // Composite items list their components with a per-row cost and show an estimated
            // total cost in the footer.
            if (item.InComposite)
            {
                lbl = "<div class=\"composition-content\">" +
                               "    <p class=\"content-title\"><span class=\"content-title-text\">composição</span></p>" +
                               "    <div class=\"group-content\">" +
                               "        <div class=\"comp-content\">" +
                               "            <div class=\"table-composition\">" +
                               "                <div class=\"comp-head\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title col-barcode\">Código de Barras</span>" +
                               "                        <span class=\"sub-title col-item-name\">Item</span>" +
                               "                        <span class=\"sub-title col-qtd\">Quantidade</span>" +
                               "                        <span class=\"sub-title col-unit\">Unidade</span>" +
                               "                        <span class=\"sub-title col-unit-cost\">Custo Unitário</span>" +
                               "                        <span class=\"sub-title col-total-cost\">Custo Total</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"comp-body\">" +
                               "                    {0}" +
                               "                </div>" +
                               "                <div class=\"comp-footer\">" +
                               "                    <p class=\"comp-total\">" +
                               "                        <span class=\"sub-title text-cost-estimated\">Custo estimado</span>" +
                               "                        <span class=\"text-prod comp-total-text\">R$ {1}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "            </div>" +
                               "        </div>" +
                               "    </div>" +
                               "</div>";

                var comoposite = new StringBuilder();
                // Row template for one component. Slots {4} and {5} hold the unit cost and the row
                // total, both preceded by "R$".
                var itemComposite = "<p ng-repeat=\"item in ItemCompositeList track by $index\">" +
                                                "    <span class=\"text-prod col-barcode\">{0}</span>" +
                                                "    <span class=\"text-prod col-item-name\">{1}</span>" +
                                                "    <span class=\"text-prod col-qtd\">{2}</span>" +
                                                "    <span class=\"text-prod col-unit\">{3}</span>" +
                                                "    <span class=\"text-prod col-unit-cost\">R$ {4}</span>" +
                                                "    <span class=\"text-prod col-total-cost\">R$ {5}</span>" +
                                                "</p>";
                // Running sum of every row's total cost, printed in the footer slot {1}.
                var total = 0M;

                foreach (var invoiceItem in item.ItemCompositeList)
                {
                    // The cost is read from the component item itself, not from the composite row.
                    var compositeCost = invoiceItem.Item.Cost;
                    decimal? compFragItemQnt;

                    // When the component is not fragmented, or its fragmentation unit equals its
                    // own unit, the divisor is 1 and the unit cost is the whole cost. Otherwise
                    // the cost is spread over FragmentationQuantity.
                    if (!invoiceItem.Item.InFragmentation || invoiceItem.Item.ItemUnitID == invoiceItem.Item.FragmentationItemUnitID)
                    {
                        compFragItemQnt = qtd;
                    }
                    else
                    {
                        compFragItemQnt = invoiceItem.Item.FragmentationQuantity;
                    }

                    // Unit cost example: a component costing 12 with fragmentation quantity 6 in a
                    // different unit gives 12 / 6 = 2.
                    var costCompValue = compFragItemQnt == null ? (decimal?)null : compositeCost / (decimal)compFragItemQnt;
                    var compartionCost = (decimal)costCompValue;
                    // The row total is the unit cost times the quantity on the composite row. For
                    // example, 2 * 2.5 = 5, which prints as 5.00 and is added to total.
                    var compositeTotalCost = compartionCost * invoiceItem.Quantity;
                    // Text columns are HTML-encoded. The quantity uses three decimals and the
                    // costs use two.
                    comoposite.AppendFormat(itemComposite
                        , EncodeHtml(invoiceItem.Item.BarCode)
                        , EncodeHtml(invoiceItem.Item.Name)
                        , invoiceItem.Quantity.ToString("#,##0.000")
                        , EncodeHtml(invoiceItem.ItemUnit.Name)
                        , compartionCost.ToString("#,##0.00")
                        , compositeTotalCost.ToString("#,##0.00")
                    );
                    total += compositeTotalCost;
                }

                // Slot {0} takes all the component rows and slot {1} takes the accumulated total.
                imgPrintable.Composite = string.Format(lbl, comoposite.ToString(), total.ToString("#,##0.00"));
            }

            // Fragmented items show how one unit of the item splits into the fragmentation unit,
            // with the quantity and the sale value of each fragment.
            if (item.InFragmentation)
            {
                lbl = "<div class=\"fragmentation-content\">" +
                               "    <p class=\"content-title\"><span class=\"content-title-text\">fragmentação</span></p>" +
                               "    <div class=\"group-content\">" +
                               "        <div class=\"frag-content\">" +
                               "            <div class=\"column\">" +
                               "                <div class=\"col-line\">" +
                               "                    <p class=\"text-prod text-frag-qtd\">1 {0}</p>" +
                               "                </div>" +
                               "            </div>" +
                               "            <div class=\"column\">" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Quantidade:</span>" +
                               "                        <span class=\"text-prod text-qtd\">{1}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "            </div>" +
                               "            <div class=\"column\">" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Valor de Venda:</span>" +
                               "                        <span class=\"text-prod text-sale-value\">R$ {2}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "            </div>" +
                               "            <div class=\"column\">" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Estoque de consumo:</span>" +
                               "                        <span class=\"text-prod text-consump-stock\">{3} {4}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "            </div>" +
                               "        </div>" +
                               "    </div>" +
                               "</div>";
                // Slot {0} reads imgPrintable.ItemUnit, so this line must run after ItemUnit was
                // copied above. Slot {3} gets an empty string, so the consumption stock shows only
                // the fragmentation unit's name. This line expects FragmentationItemUnit to be
                // loaded whenever InFragmentation is set.
                imgPrintable.Fragmentation = string.Format(lbl, EncodeHtml(imgPrintable.ItemUnit), item.FragmentationQuantity.ToString(), ((decimal)item.FragmentationValue).ToString("#,##0.00"), "", EncodeHtml(item.FragmentationItemUnit.Name));
            }

            // The e-commerce section is built only for items flagged InEcommerce.
            if (item.InEcommerce)
            {
                lbl = "<div class=\"virtual-store-content\">" +
                               "    <p class=\"content-title\"><span class=\"content-title-text\">loja virtual</span></p>" +
                               "    <div class=\"group-content\">" +
                               "        <div class=\"virt-content\">" +
                               "            <div class=\"prod-description column\">" +
                               "                <p class=\"title virtual-title\">{0}</p>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Nome do produto:</span>" +
                               "                        <span class=\"text-prod text-name\">{1}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Preço - De:</span>" +
                               "                        <span class=\"text-prod text-price-from\">R$ {2}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Preço - Por:</span>" +
                               "                        <span class=\"text-prod text-price-to\">R$ {3}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Categoria:</span>" +
                               "                        <span class=\"text-prod text-category\">{4}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Subcategoria:</span>" +
                               "                        <span class=\"text-prod text-subcategory\">{5}</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "            </div>" +
                               "            <div class=\"prod-dimension column\">" +
                               "                <p class=\"title virtual-title\">Dimensões</p>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Altura:</span>" +
                               "                        <span class=\"text-prod text-height\">{6} cm</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Profundidade:</span>" +
                               "                        <span class=\"text-prod text-depth\">{7} cm</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Largura:</span>" +
                               "                        <span class=\"text-prod text-width\">{8} cm</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "                <div class=\"col-line\">" +
                               "                    <p>" +
                               "                        <span class=\"sub-title\">Peso:</span>" +
                               "                        <span class=\"text-prod text-weight\">{9} kg</span>" +
                               "                    </p>" +
                               "                </div>" +
                               "            </div>" +
                               "        </div>" +
                               "        <!-- Abas descritivas do produto -->" +
                               "        <div class=\"virt-textarea\">" +
                               "            <div class=\"tab-pane active\" id=\"description\">" +
                               "                <p class=\"title virtual-title\">Descrição</p>" +
                               "                <p class=\"ecommerce-text-pane\">{10}</p>" +
                               "            </div>" +
                               "            <div class=\"tab-pane active\" id=\"warranty\">" +
                               "                <p class=\"title virtual-title\">Garantia</p>" +
                               "                <p class=\"ecommerce-text-pane\">{11}</p>" +
                               "            </div>" +
                               "            <div class=\"tab-pane active\" id=\"items-included\">" +
                               "                <p class=\"title virtual-title\">Itens Inclusos</p>" +
                               "                <p class=\"ecommerce-text-pane\">{12}</p>" +
                               "            </div>" +
                               "            <div class=\"tab-pane active\" id=\"specifications\">" +
                               "                <p class=\"title virtual-title\">Especificações</p>" +
                               "                <p class=\"ecommerce-text-pane\">{13}</p>" +
                               "            </div>" +
                               "        </div>" +
                               "    </div>" +
                               "</div>";

                // The following assignments fill the printable properties first, and the final
                // Format call reads them back from imgPrintable.
                if (item.EcommerceName != null)
                {
                    imgPrintable.EcommerceName = item.EcommerceName;
                }

                // Prices are copied only when strictly positive. A zero or negative price leaves
                // the property unassigned, and its slot shows whatever the property already holds.
                if (item.EcommerceListPrice > 0)
                {
                    imgPrintable.EcommerceListPrice = item.EcommerceListPrice.ToString("#,##0.00");
                }

                if (item.EcommerceSaleValue > 0)
                {
                    imgPrintable.EcommerceSaleValue = item.EcommerceSaleValue.ToString("#,##0.00");
                }

                if (item.EcommerceCategory != null)
                {
                    imgPrintable.EcommerceCategory = item.EcommerceCategory.Name;
                }

                if (item.EcommerceSubcategory?.Name != null)
                {
                    imgPrintable.EcommerceSubcategory = item.EcommerceSubcategory.Name;
                }

                // Dimensions are also copied only when positive and use one decimal. The template
                // appends "cm" to height, depth and width and "kg" to weight. Length fills the
                // depth slot {7}.
                if (item.Heigth > 0)
                {
                    imgPrintable.EcommerceHeigth = item.Heigth.ToString("#,##0.0");
                }

                if (item.Length > 0)
                {
                    imgPrintable.EcommerceLength = item.Length.ToString("#,##0.0");
                }

                if (item.Width > 0)
                {
                    imgPrintable.EcommerceWidth = item.Width.ToString("#,##0.0");
                }

                if (item.GrossWeith > 0)
                {
                    imgPrintable.EcommerceGrossWeith = item.GrossWeith.ToString("#,##0.0");
                }

                // Long text fields are copied as they are here and are encoded only when placed
                // into the template.
                if (item.Description != null)
                {
                    imgPrintable.EcommerceDescription = item.Description;
                }

                if (item.Warranty != null)
                {
                    imgPrintable.EcommerceWarranty = item.Warranty;
                }

                if (item.IncludedItens != null)
                {
                    imgPrintable.EcommerceIncludedItens = item.IncludedItens;
                }

                if (item.Specification != null)
                {
                    imgPrintable.EcommerceSpecification = item.Specification;
                }


                // Fourteen arguments fill slots {0} to {13}. The heading {0} is RalsaZoName.
                // Free-text values go through EncodeHtml, while the already formatted numbers are
                // inserted without encoding.
                imgPrintable.Ecommerce = string.Format(lbl, EncodeHtml(imgPrintable.RalsaZoName), EncodeHtml(imgPrintable.EcommerceName), imgPrintable.EcommerceListPrice, imgPrintable.EcommerceSaleValue, EncodeHtml(imgPrintable.EcommerceCategory), EncodeHtml(imgPrintable.EcommerceSubcategory), imgPrintable.EcommerceHeigth, imgPrintable.EcommerceLength, imgPrintable.EcommerceWidth, imgPrintable.EcommerceGrossWeith, EncodeHtml(imgPrintable.EcommerceDescription), EncodeHtml(imgPrintable.EcommerceWarranty), EncodeHtml(imgPrintable.EcommerceIncludedItens), EncodeHtml(imgPrintable.EcommerceSpecification));
            }

            // Date
            imgPrintable.CurrentDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            // CurrentDate has been stamped just before this return, as day/month/year with 24-hour
            // time.
            return imgPrintable;
        }

        /// <summary>
        /// Wraps WebUtility.HtmlEncode so that characters such as &lt; and &amp; in names and
        /// descriptions appear as text rather than markup in the generated HTML. A null input
        /// yields null, which string.Format renders as empty text.
        /// </summary>
        private static string EncodeHtml(string value)
        {
            return System.Net.WebUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Maps a CstID to an origin description. Ids 1 to 8 each have their own text, and 0 or any
        /// other unlisted value falls back to "Nacional".
        /// </summary>
        private string GetCstName(int cstID)
        {
            switch (cstID)
            {
                case 1:
                    return "Estrangeira – Importação direta";
                case 2:
                    return "Estrangeira – Adquirida no mercado interno";
                case 3:
                    return "Nacional, mercadoria ou bem com conteúdo de importação superior a 40%";
                case 4:
                    return "Nacional, cuja produção tenha sido feita em conformidade com os processos produtivos básicos";
                case 5:
                    return "Nacional, mercadoria ou bem com conteúdo de importação inferior ou igual a 40%";
                case 6:
                    return "Estrangeira - importação direta, sem similar nacional, constante em lista de resolução CAMEX";
                case 7:
                    return "Estrangeira - adquirida no mercado interno, sem similar nacional, constante em lista de resolução CAMEX";
                case 8:
                    return "Nacional, conteúdo de importação superior a 70";
                default:
                    return "Nacional";
            }
        }

        /// <summary>
        /// Maps ItemTypeID to a label for ids 1, 4, 5 and 7. Any other id, including 0, is shown as
        /// "Produto".
        /// </summary>
        private string GetItemTypeName(int itemTypeID)
        {
            switch (itemTypeID)
            {
                case 1:
                    return "Produto Industrializado";
                case 4:
                    return "Kit";
                case 5:
                    return "Insumo";
                case 7:
                    return "Brinde";
                default:
                    return "Produto";
            }
        }

        /// <summary>
        /// Completes an import whose file validation result was stored in Redis earlier. It fetches
        /// that result for the given process id and passes it to ImportXls, returning that method's
        /// string result.
        /// </summary>
        public string ImportXlsUsingUrl(string processId)
        {
            // The key pattern CACHE_KEY_VALIDATION takes the client id from installAttributes
            // first and the process id second, so the same process id under another client
            // resolves to a different entry.
            var cacheKey = string.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, processId);
            ImportTableValidate fileValidated = null;

            // The stopwatch times only the Redis read. Its elapsed milliseconds are logged when
            // the read throws.
            var sw = Stopwatch.StartNew();

            try
            {
                fileValidated = RedisHelper.GetCache<ImportTableValidate>(logger, cacheKey);
                sw.Stop();
            }
            catch (Exception ex)
            {
                // The log records the process id, the cache key and the
                // EXPIRATION_MINUTES_CACHE_VALIDATION setting, so an expired or unreachable entry
                // can be traced.
                logger.WriteMessage(
                "Importar itens -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo"
                , string.Format("ProccessID={0}, CacheKey={1}, MaxCache={2} minutes", processId, cacheKey, EXPIRATION_MINUTES_CACHE_VALIDATION)
                , MethodBase.GetCurrentMethod()
                , sw.ElapsedMilliseconds
                );
                // The original exception is kept as InnerException, while the caller gets a
                // message asking to restart the import process.
                throw new InvalidOperationException("Erro ao recuperar a chave do processo de importação, tente reiniciar o processo", ex);
            }

            // A read that succeeds but finds nothing leaves fileValidated null. That case gets its
            // own log entry, without elapsed time, and its own exception.
            if (fileValidated == null)
            {
                logger.WriteMessage(
                "Importar itens -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo"
                , string.Format("ProccessID={0}, CacheKey={1}, MaxCache={2} minutes", processId, cacheKey, EXPIRATION_MINUTES_CACHE_VALIDATION)
                , MethodBase.GetCurrentMethod()
                );
                throw new InvalidOperationException("Chave do processo de importação não encontrada tente reiniciar o processo");
            }

            // Only a non-null validation result reaches the actual import.
            return ImportXls(fileValidated);
        }

        #endregion
    }
}
