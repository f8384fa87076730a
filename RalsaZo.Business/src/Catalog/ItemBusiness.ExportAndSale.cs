/*
 * Turns lists of catalog items into downloadable files, and wraps the item lookups and saves used
 * by sales, invoicing and printing. The spreadsheet export builds an .xls or .xlsx workbook in
 * memory. It writes a fixed header row, one row per item and optional error text, then returns the
 * serialized bytes. The CSV export builds semicolon-separated text with one line per item from
 * ExportItemCSV and puts the UTF-8 byte order mark in front. The remaining methods create a new
 * ItemDataAccess from the shared installAttributes and logger for each call. Cost updates first
 * pass a company configuration check, saving for sale re-reads the stored item, and the printable
 * view fills an HTML template from a printable model's properties.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Text;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using RalsaZo.Models.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Purchase;
using System.Globalization;

namespace RalsaZo.Business.Catalog
{
    public partial class ItemBusiness : IValidateImportFile
    {
        /// <summary>
        /// Builds the marketplace spreadsheet from the given items and returns the whole file as
        /// bytes. The sheet has one bold header row and one row per item in list order. It is
        /// padded with blank rows so it always reaches at least row index 20.
        /// </summary>
        public byte[] ExportExternalMarketplace(DownloadFileInfo downloadFileInfo, List<ItemXls> list, System.Collections.Generic.IList<Permission> permissions, bool showErrors = false)
        {
            // Looks up the export permission among the caller's permissions before any workbook is
            // built. The configuration business is created from the same installAttributes and
            // logger.
            PermissionConfigurationBusiness permissionBusiness = new PermissionConfigurationBusiness(installAttributes, logger);
            permissionBusiness.GetPermissionValue(permissions, EnumPermissions.ExportarProduto);

            // Defaults to the binary .xls workbook, so any FileType other than Xlsx gets this
            // format.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                // Replaces the default with an .xlsx workbook. The font and styles below are
                // created from whichever workbook ends up in wb, so they belong to the workbook
                // that is written.
                wb = new XSSFWorkbook();
            }

            ISheet sheet = wb.CreateSheet("Exportação");

            // Row index shared by the header, the item rows and the padding loop; it always holds
            // the index of the last row created.
            int currentRow = 0;

            IRow row = sheet.CreateRow(currentRow);
            // Bold 12-point Arial font, used only by the header style.
            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            // Header style: grey solid fill, centred text and the bold font, applied to every
            // header cell.
            ICellStyle headerCellStyle = wb.CreateCellStyle();
            headerCellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            headerCellStyle.FillPattern = FillPattern.SolidForeground;
            headerCellStyle.Alignment = HorizontalAlignment.Center;
            headerCellStyle.SetFont(font);

            // Style for the optional error column. It has the same grey solid fill and centred
            // alignment as the header, but keeps the workbook's default font instead of the bold
            // one.
            ICellStyle Red = wb.CreateCellStyle();
            Red.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            Red.FillPattern = FillPattern.SolidForeground;
            Red.Alignment = HorizontalAlignment.Center;

            // Header names in output order. A name's position in this list is the cell index the
            // item loop writes for it, so inserting or removing a name shifts every later column.
            // Without errors there are 51 columns, indices 0 to 50.
            List<ExportColumnInfo> columnsNames = new List<ExportColumnInfo>();
            columnsNames.Add(new ExportColumnInfo { Name = "Identificacao" });
            columnsNames.Add(new ExportColumnInfo { Name = "Titulo" });
            columnsNames.Add(new ExportColumnInfo { Name = "Slug" }); //URL tratada com o underline para publicação.
            columnsNames.Add(new ExportColumnInfo { Name = "Url antiga" });
            columnsNames.Add(new ExportColumnInfo { Name = "Categoria" });
            columnsNames.Add(new ExportColumnInfo { Name = "Codigo Sku" });
            columnsNames.Add(new ExportColumnInfo { Name = "Variacao1 nome" });
            columnsNames.Add(new ExportColumnInfo { Name = "Variacao1 valor" });
            columnsNames.Add(new ExportColumnInfo { Name = "Variacao2 nome" });
            columnsNames.Add(new ExportColumnInfo { Name = "Variacao2 valor" });
            columnsNames.Add(new ExportColumnInfo { Name = "Preco de Custo" });
            columnsNames.Add(new ExportColumnInfo { Name = "Preco de varejo" }); //listPrice
            columnsNames.Add(new ExportColumnInfo { Name = "Preço Promocional Varejo" }); //saleValue
            columnsNames.Add(new ExportColumnInfo { Name = "Preco  de atacado" });
            columnsNames.Add(new ExportColumnInfo { Name = "Preco promocional  atacado" });
            columnsNames.Add(new ExportColumnInfo { Name = "descricao" });
            columnsNames.Add(new ExportColumnInfo { Name = "marca" });
            columnsNames.Add(new ExportColumnInfo { Name = "modelo" });
            columnsNames.Add(new ExportColumnInfo { Name = "Publicado" });
            columnsNames.Add(new ExportColumnInfo { Name = "Vídeo" });
            columnsNames.Add(new ExportColumnInfo { Name = "quantidade mínima atacado" });
            columnsNames.Add(new ExportColumnInfo { Name = "Habilitar cálculo frete" });
            columnsNames.Add(new ExportColumnInfo { Name = "Frete grátis" });
            columnsNames.Add(new ExportColumnInfo { Name = "Estoque" });
            columnsNames.Add(new ExportColumnInfo { Name = "Peso" });
            columnsNames.Add(new ExportColumnInfo { Name = "altura" });
            columnsNames.Add(new ExportColumnInfo { Name = "comprimento" });
            columnsNames.Add(new ExportColumnInfo { Name = "largura" });
            columnsNames.Add(new ExportColumnInfo { Name = "Dias adicionais" });
            columnsNames.Add(new ExportColumnInfo { Name = "status sku" });
            columnsNames.Add(new ExportColumnInfo { Name = "Imagem - 1" });
            columnsNames.Add(new ExportColumnInfo { Name = "Imagem - 2" });
            columnsNames.Add(new ExportColumnInfo { Name = "Imagem - 3" });
            columnsNames.Add(new ExportColumnInfo { Name = "Imagem - 4" });
            columnsNames.Add(new ExportColumnInfo { Name = "Imagem - 5" });
            columnsNames.Add(new ExportColumnInfo { Name = "Código de Barras" });
            columnsNames.Add(new ExportColumnInfo { Name = "SEO Title" });
            columnsNames.Add(new ExportColumnInfo { Name = "SEO Description" });
            columnsNames.Add(new ExportColumnInfo { Name = "SEO keywords" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping - Age Group" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping / Gender" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping / Google Product Category" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping -AdWords Grouping" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping / AdWords Labels" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping / Custom Label 0" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping / Custom Label 1" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping / Custom Label 2" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping – Condition" });
            columnsNames.Add(new ExportColumnInfo { Name = "Google Shopping - Custom Product" });
            columnsNames.Add(new ExportColumnInfo { Name = "MPN" });
            columnsNames.Add(new ExportColumnInfo { Name = "ean" });

            // With showErrors the sheet gains a 52nd column, index 51, which each item row fills
            // from Error or Warning.
            if (showErrors == true)
            {
                columnsNames.Add(new ExportColumnInfo { Name = "Erro" });
            }

            // Writes the header into row 0, one styled cell per name, including the error column
            // when it was added.
            for (int i = 0; i < columnsNames.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(columnsNames[i].Name);
                cell.CellStyle = headerCellStyle;
            }

            // Each item gets the next row, so the first item lands in row 1 directly under the
            // header.
            foreach (var item in list)
            {
                currentRow++;
                row = sheet.CreateRow(currentRow);

                // Column 0 reuses the barcode as the identifier. The barcode is written again at
                // 35 and 50, and the internal code at 5 and 49.
                row.CreateCell(0).SetCellValue(item.BarCode);
                row.CreateCell(1).SetCellValue(item.Name);
                // Slug: the name goes through RemoveSpecialCharacters first, then
                // RemoveDiacritics, and any spaces left after that become underscores.
                row.CreateCell(2).SetCellValue(RalsaZo.Utils.Application.RemoveDiacritics(RalsaZo.Utils.Application.RemoveSpecialCharacters(item.Name)).Replace(" ", "_"));
                // Columns with no source value are still created with an empty string, so every
                // item row has a cell at every index from 0 to 50.
                row.CreateCell(3).SetCellValue(string.Empty);
                row.CreateCell(4).SetCellValue(item.EcommerceCategoryName);
                row.CreateCell(5).SetCellValue(item.InternalCode);
                row.CreateCell(6).SetCellValue(string.Empty);
                row.CreateCell(7).SetCellValue(string.Empty);
                row.CreateCell(8).SetCellValue(string.Empty);
                row.CreateCell(9).SetCellValue(string.Empty);
                // SetCellValue takes a double for numbers, so prices, quantities, weight and
                // dimensions are cast. They are stored as numeric cells the spreadsheet can
                // calculate with, not as text.
                row.CreateCell(10).SetCellValue((double)item.Cost);
                row.CreateCell(11).SetCellValue((double)item.EcommerceListPrice);
                row.CreateCell(12).SetCellValue((double)item.EcommerceSaleValue);
                row.CreateCell(13).SetCellValue((double)item.WholesaleValue);
                row.CreateCell(14).SetCellValue(string.Empty);
                row.CreateCell(15).SetCellValue(item.Description);
                row.CreateCell(16).SetCellValue(item.BrandName);
                row.CreateCell(17).SetCellValue(item.Model);
                row.CreateCell(18).SetCellValue(string.Empty);
                row.CreateCell(19).SetCellValue(string.Empty);
                row.CreateCell(20).SetCellValue((double)item.WholesaleAmount);
                row.CreateCell(21).SetCellValue(string.Empty);
                row.CreateCell(22).SetCellValue(string.Empty);
                row.CreateCell(23).SetCellValue(item.StockCurrentValue);
                row.CreateCell(24).SetCellValue((double)item.GrossWeith);
                row.CreateCell(25).SetCellValue((double)item.Heigth);
                row.CreateCell(26).SetCellValue((double)item.Width);
                row.CreateCell(27).SetCellValue((double)item.Length);
                row.CreateCell(28).SetCellValue(string.Empty);
                row.CreateCell(29).SetCellValue(string.Empty);
                // Image columns 30 to 33 take the OriginalUrlImage of the first four images. The
                // null and Count checks run before indexing. A missing list leaves all four empty,
                // and a list of two images fills 30 and 31 while 32 and 33 get empty strings.
                // Column 34 is written empty.
                row.CreateCell(30).SetCellValue(
                    item.ItemImageList != null &&
                    item.ItemImageList.Count >= 1
                    ? item.ItemImageList?[0].OriginalUrlImage
                    : string.Empty
                    );
                row.CreateCell(31).SetCellValue(
                    item.ItemImageList != null &&
                    item.ItemImageList.Count >= 2
                    ? item.ItemImageList?[1].OriginalUrlImage
                    : string.Empty
                    );
                row.CreateCell(32).SetCellValue(
                    item.ItemImageList != null &&
                    item.ItemImageList.Count >= 3
                    ? item.ItemImageList?[2].OriginalUrlImage
                    : string.Empty
                    );
                row.CreateCell(33).SetCellValue(
                    item.ItemImageList != null &&
                    item.ItemImageList.Count >= 4
                    ? item.ItemImageList?[3].OriginalUrlImage
                    : string.Empty
                    );
                row.CreateCell(34).SetCellValue(string.Empty);
                row.CreateCell(35).SetCellValue(item.BarCode);
                // The SEO title and description columns take EcommerceName and Description, while
                // the Google Shopping columns 38 to 48 stay empty.
                row.CreateCell(36).SetCellValue(item.EcommerceName);
                row.CreateCell(37).SetCellValue(item.Description);
                row.CreateCell(38).SetCellValue(string.Empty);
                row.CreateCell(39).SetCellValue(string.Empty);
                row.CreateCell(40).SetCellValue(string.Empty);
                row.CreateCell(41).SetCellValue(string.Empty);
                row.CreateCell(42).SetCellValue(string.Empty);
                row.CreateCell(43).SetCellValue(string.Empty);
                row.CreateCell(44).SetCellValue(string.Empty);
                row.CreateCell(45).SetCellValue(string.Empty);
                row.CreateCell(46).SetCellValue(string.Empty);
                row.CreateCell(47).SetCellValue(string.Empty);
                row.CreateCell(48).SetCellValue(string.Empty);
                row.CreateCell(49).SetCellValue(item.InternalCode);
                row.CreateCell(50).SetCellValue(item.BarCode);

                // Error takes priority over Warning, so an item with both shows only the error. An
                // item with neither still gets an empty styled cell, so the column has a cell on
                // every item row.
                if (showErrors == true)
                {
                    ICell erroCell = row.CreateCell(51);

                    if (!string.IsNullOrEmpty(item.Error))
                    {
                        erroCell.SetCellValue(item.Error);
                    }
                    else if (!string.IsNullOrEmpty(item.Warning))
                    {
                        erroCell.SetCellValue(item.Warning);
                    }
                    else
                    {
                        erroCell.SetCellValue(string.Empty);
                    }

                    erroCell.CellStyle = Red;
                }
            }

            // Pads the sheet up to row index 20 with rows whose first two cells hold a single
            // space. With 3 items currentRow ends at 3, so rows 4 to 20 are added, 17 in all. With
            // no items rows 1 to 20 are added, and with 20 or more items nothing is added.
            while (currentRow < 20)
            {
                currentRow++;
                row = sheet.CreateRow(currentRow);

                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Widths are sized after all rows exist, so they fit the longest content. Only header
            // columns are sized, which includes the error column when shown.
            for (int i = 0; i < columnsNames.Count; i++)
            {
                sheet.AutoSizeColumn(i);
            }

            byte[] file;
            // Serializes the workbook into memory and copies the written bytes out before the
            // stream is disposed.
            using (var ms = new MemoryStream())
            {
                wb.Write(ms);
                file = ms.ToArray();
            }
            return file;
        }

        /// <summary>
        /// Loads one item grid by its ID through a new data access object, with no checks at this
        /// level.
        /// </summary>
        internal RalsaZo.Models.Catalog.ItemGrid GetItemGrid(int itemGridID)
        {
            return new ItemDataAccess(this.installAttributes, this.logger).ItemGridGet(itemGridID);
        }

        /// <summary>
        /// Builds a semicolon-separated CSV with a fixed 38-column header and one line per item,
        /// encoded as UTF-8 with a byte order mark. The header order must match the field order
        /// written by ExportItemCSV, since the item lines carry no column names.
        /// </summary>
        public byte[] ExportCSV(DownloadFileInfo downloadFileInfo, List<ItemXls> list, System.Collections.Generic.IList<Permission> permissions, bool showErrors = false)
        {
            var csvBuilder = new StringBuilder();

            // Header names are separated by ';', and the last one is followed by a line break
            // instead. StringBuilder.AppendLine uses Environment.NewLine, here and for each item
            // line.
            csvBuilder.Append("Código de Barras");
            csvBuilder.Append(";");
            csvBuilder.Append("Tipo de Produto");
            csvBuilder.Append(";");
            csvBuilder.Append("Descrição");
            csvBuilder.Append(";");
            csvBuilder.Append("Preço de Custo");
            csvBuilder.Append(";");
            csvBuilder.Append("Preço Venda Varejo");
            csvBuilder.Append(";");
            csvBuilder.Append("Preço Venda Atacado");
            csvBuilder.Append(";");
            csvBuilder.Append("Quantidade Mínima Atacado");
            csvBuilder.Append(";");
            csvBuilder.Append("Unidade");
            csvBuilder.Append(";");
            csvBuilder.Append("Ativo");
            csvBuilder.Append(";");
            csvBuilder.Append("Categoria do Produto");
            csvBuilder.Append(";");
            csvBuilder.Append("Subcategoria do Produto");
            csvBuilder.Append(";");
            csvBuilder.Append("Movimenta Estoque");
            csvBuilder.Append(";");
            csvBuilder.Append("Estoque mínimo");
            csvBuilder.Append(";");
            csvBuilder.Append("Quantidade em Estoque");
            csvBuilder.Append(";");
            csvBuilder.Append("Marca");
            csvBuilder.Append(";");
            csvBuilder.Append("Modelo");
            csvBuilder.Append(";");
            csvBuilder.Append("Código Balança");
            csvBuilder.Append(";");
            csvBuilder.Append("Código Interno");
            csvBuilder.Append(";");
            csvBuilder.Append("Tags");
            csvBuilder.Append(";");
            csvBuilder.Append("Tipo");
            csvBuilder.Append(";");
            csvBuilder.Append("NCM");
            csvBuilder.Append(";");
            csvBuilder.Append("Origem");
            csvBuilder.Append(";");
            csvBuilder.Append("CEST");
            csvBuilder.Append(";");
            csvBuilder.Append("Categoria PDV");
            csvBuilder.Append(";");
            csvBuilder.Append("Botão PDV");
            csvBuilder.Append(";");
            csvBuilder.Append("Categoria na Loja Virtual");
            csvBuilder.Append(";");
            csvBuilder.Append("Subcategoria na Loja Virtual");
            csvBuilder.Append(";");
            csvBuilder.Append("Nome na Loja Virtual");
            csvBuilder.Append(";");
            csvBuilder.Append("Preço De");
            csvBuilder.Append(";");
            csvBuilder.Append("Preço Por");
            csvBuilder.Append(";");
            csvBuilder.Append("Altura (cm)");
            csvBuilder.Append(";");
            csvBuilder.Append("Largura (cm)");
            csvBuilder.Append(";");
            csvBuilder.Append("Profundidade (cm)");
            csvBuilder.Append(";");
            csvBuilder.Append("Peso (Kg)");
            csvBuilder.Append(";");
            csvBuilder.Append("Descrição do Produto");
            csvBuilder.Append(";");
            csvBuilder.Append("Garantia");
            csvBuilder.Append(";");
            csvBuilder.Append("Itens Inclusos");
            csvBuilder.Append(";");
            csvBuilder.Append("Especificações");
            csvBuilder.AppendLine();

            foreach (var item in list)
            {
                // Each item line comes from ExportItemCSV and gets its own line break, so the file
                // also ends with one. An empty list yields only the header line.
                csvBuilder.AppendLine(this.ExportItemCSV(item));
            }

            // The text is encoded as UTF-8, and the encoding's preamble, the byte order mark, is
            // put in front. This lets programs that open the file detect UTF-8 and show the
            // accented headers correctly.
            byte[] byteArray = Encoding.UTF8.GetBytes(csvBuilder.ToString());
            byte[] preamble = Encoding.UTF8.GetPreamble();
            byte[] byteArrayWithPreamble = preamble.Concat(byteArray).ToArray();
            return byteArrayWithPreamble;
        }

        /// <summary>
        /// Formats one item as a single CSV line, with no trailing line break, in the same
        /// 38-column order as the header in ExportCSV. Text fields are wrapped in double quotes and
        /// numbers are left bare. A null text value prints as an empty quoted field, because string
        /// formatting treats null arguments as empty.
        /// </summary>
        private string ExportItemCSV(ItemXls item)
        {
            var csvBuilder = new StringBuilder();

            csvBuilder.AppendFormat("\"{0}\"", item.BarCode);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.ItemType);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.Name);
            csvBuilder.Append(";");
            // Numbers use the invariant culture, so the decimal separator is always a dot and no
            // thousands separator appears, whatever the server culture. Money gets two decimals,
            // so 1234.5 becomes 1234.50. Stock, dimensions and weight get three, so 2.5 becomes
            // 2.500.
            csvBuilder.AppendFormat("{0}", item.Cost.ToString("0.00", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.SaleValue.ToString("0.00", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.WholesaleValue.ToString("0.00", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.WholesaleAmount.ToString("0.00", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.ItemUnitName);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.ActiveValue);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.CategoryName);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.SubcategoryName);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.InStockValue);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.StockMinimum.ToString("0.000", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.StockCurrent.ToString("0.000", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.BrandName);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.Model);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.BalanceCode);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.InternalCode);
            csvBuilder.Append(";");
            // Tag names are joined with ';' inside one quoted field, so a reader that honours
            // quotes sees a single column: tags A and B give "A;B". A null Tags list yields an
            // empty field. A null tag or tag name adds an empty entry, because string.Join treats
            // null as empty.
            csvBuilder.AppendFormat("\"{0}\"", string.Join(";", item.Tags?.Select(x => x?.Name)?.ToList() ?? new List<string>()));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.TaxItemTypeValue);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.NcmCode);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.CstDescription);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.CestCode);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.PdvGroup);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.PdvCombo);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.EcommerceCategoryName);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.EcommerceSubcategoryName);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.EcommerceName);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.EcommerceListPrice.ToString("0.00", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.EcommerceSaleValue.ToString("0.00", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            // Dimensions are written as height, width, length, in the order of the Altura, Largura
            // and Profundidade headers, and weight follows them.
            csvBuilder.AppendFormat("{0}", item.Heigth.ToString("0.000", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.Width.ToString("0.000", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.Length.ToString("0.000", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("{0}", item.GrossWeith.ToString("0.000", CultureInfo.InvariantCulture));
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.Description);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.Warranty);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.IncludedItens);
            csvBuilder.Append(";");
            csvBuilder.AppendFormat("\"{0}\"", item.Specification);

            return csvBuilder.ToString();
        }

        /// <summary>
        /// Passes the search term and filters straight to the data layer, where the meaning of each
        /// filter value is decided. isActive defaults to true and isService to null.
        /// </summary>
        public List<Item> Autocomplete(string searchTerm, RalsaZo.Models.General.ItemAutocompleteOriginEnum origin, bool? isService = null, bool? isActive = true)
        {
            return new ItemDataAccess(this.installAttributes, this.logger).Autocomplete(searchTerm, origin, isService, isActive);
        }

        /// <summary>
        /// Atualiza o custo de um item.
        /// </summary>
        /// <remarks>
        /// RN Lembrar de não permitir quando a empresa estiver configurada como CMP
        /// </remarks>
        /// <exception cref="System.Exception">Não é possível atualizar manualmente o custo do produto quando utilizado o método de valorização de estoque 'Custo Médio Ponderado'</exception>
        public void UpdateItemCost(List<PurchaseOrderItem> itens)
        {
            // Reads the company configuration with ID 1 and checks its stock valuation method
            // before touching any item, so when the check throws no cost is written.
            RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration company = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            // The comparison is against the PEPS enum value; any other valuation method lets the
            // update go ahead.
            if (company.StockValorizationMethod == (int)StockValorizationMethodEnum.PEPS)
            {
                throw new Exception("Não é possível atualizar manualmente o custo do produto quando utilizado o método de valorização de estoque 'Custo Médio Ponderado'");
            }

            // Hands the whole purchase order item list to the data layer in a single call.
            new ItemDataAccess(this.installAttributes, this.logger).UpdateItemCost(itens);
        }

        /// <summary>
        /// clientID is optional and is passed through unchanged, null when not given.
        /// </summary>
        public Item GetForSale(int itemID, int? clientID = null)
        {
            return new ItemDataAccess(this.installAttributes, this.logger).GetForSale(itemID, clientID);
        }

        public List<SaleValueForClient> GetSaleValuesForClient(int clientID, List<int> itemIDList)
        {
            return new ItemDataAccess(this.installAttributes, this.logger).GetSaleValuesForClient(clientID, itemIDList);
        }

        /// <summary>
        /// An ItemID of 0 marks a new item, which is inserted, and any other ID is updated. Both
        /// paths return the ID used to re-read the item, so the caller gets the stored version back
        /// from GetForSale rather than the object it passed in.
        /// </summary>
        public Item SaveForSale(Item item)
        {
            int itemID;
            if (item.ItemID == 0)
            {
                itemID = new ItemDataAccess(installAttributes, logger).Insert(item);
            }
            else
            {
                itemID = new ItemDataAccess(installAttributes, logger).Update(item);
            }

            return GetForSale(itemID);
        }

        public Item GetForInvoice(int itemID)
        {
            return new ItemDataAccess(this.installAttributes, this.logger).GetForInvoice(itemID);
        }

        /// <summary>
        /// Renders one item as HTML by filling a template with the property values of its printable
        /// model.
        /// </summary>
        public string GetPrintableItem(int itemID)
        {
            var printableItem = this.GetItemPrintable(itemID);

            // The template file is looked up by name together with the install's SourceId.
            var itemHtml = RalsaZo.Utils.Application.GetHtmlTemplate("ItemTemplate.html", this.installAttributes.SourceId);

            // For white-label installs, the element whose markup contains class="by-free" style="
            // is hidden by putting display: none; at the start of its style attribute. The match
            // is exact text, so markup that orders or spaces these attributes differently is left
            // unchanged.
            if (this.installAttributes.IsWhiteLabel)
            {
                itemHtml = itemHtml.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
            }

            // The element with class "by" is hidden the same way for every install, white-label or
            // not.
            itemHtml = itemHtml.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");

            // Each public property fills its placeholder: the text [Name] is replaced with the
            // HTML-encoded value of the property called Name, so Caneta & Tinta becomes Caneta
            // &amp; Tinta. Matching is case-sensitive, placeholders with no matching property stay
            // in the output, and a null value removes its placeholder. The cast requires every
            // public property of the printable model to be a string, or an InvalidCastException is
            // thrown.
            var properties = printableItem.GetType().GetProperties();
            foreach (var prop in properties)
            {
                itemHtml = itemHtml.Replace("[" + prop.Name + "]", System.Net.WebUtility.HtmlEncode((string)prop.GetValue(printableItem, null)));
            }

            return itemHtml;
        }
    }
}
