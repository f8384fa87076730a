/*
 * Keeps one client's tax calculation rules. Plain reads and writes go to TaxCalcDataAccess, and
 * rules can be exported as an xls/xlsx sheet or as a CSV. A sheet in that same layout can be
 * imported back in two steps. First, ValidateImportFileUsingUrl downloads the file from S3, checks
 * each row through ResolveImportIDs and ValidateIcmsCst, and caches the result in Redis under a
 * ProcessId. Then ImportXlsUsingUrl, called directly or from the queue entry point, reads that
 * entry back, and ImportXls saves the rows. Export and import share the header texts of
 * ListFileColumns, and import undoes the column moves that ValidationTaxCalc makes on export.
 */
using RalsaZo.Common;
using RalsaZo.Extensions;
using RalsaZo.Utils;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Text;
using RalsaZo.Models.Tax;
using System.Linq;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using System.Configuration;
using System.Diagnostics;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using static RalsaZo.Utils.AmazonHelper;

namespace RalsaZo.Business.Tax
{
    public partial class TaxCalcBusiness
    {
        #region Fields
        /// <summary>
        /// Carries the ClientId that scopes the S3 paths and the Redis keys used below, and is
        /// handed to every data-access and business object these methods create.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Shared with every data-access and business object created here; the import methods also
        /// use it to log elapsed times.
        /// </summary>
        private readonly ILogger logger;
        #endregion

        #region Constants
        /// <summary>
        /// {0} is the client ID and {1} the ProcessId, so a ProcessId from one client cannot read
        /// another client's validation.
        /// </summary>
        private const string CACHE_KEY_VALIDATION = "ClientImport_{0}_{1}"; //0=ClientID; 1=CacheID
        /// <summary>
        /// Lifetime in minutes of a cached validation result: it is the TimeSpan passed to
        /// SetCache, and ImportXlsUsingUrl prints it in its log messages when the entry is not
        /// found.
        /// </summary>
        private const int EXPIRATION_MINUTES_CACHE_VALIDATION = 60; 
        #endregion

        #region Ctor
        /// <summary>
        /// Both values are kept for the life of the object; nothing else is stored between calls,
        /// so each method works only from its arguments and these two fields.
        /// </summary>
        public TaxCalcBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Regras
        /// <summary>
        /// Each call builds a fresh TaxCalcDataAccess; ValidateImportFile treats a null result from
        /// the data layer's Get as a rule that does not exist.
        /// </summary>
        public TaxCalc Get(int taxCalcID)
        {
            TaxCalc taxCalc = new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).Get(taxCalcID);
            return taxCalc;
        }

        /// <summary>
        /// The code is passed unchanged to GetByPartnerLegacyToken, and the result is returned as
        /// the data layer gives it.
        /// </summary>
        public TaxCalc GetByPartnerLegacyCode(string partnerLegacyCode)
        {
            return new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).GetByPartnerLegacyToken(partnerLegacyCode);
        }

        /// <summary>
        /// Paging and every filter are applied by the data layer; the parameters are forwarded
        /// unchanged and in the same order, so a null filter means whatever GetPagedList makes of
        /// it.
        /// </summary>
        public PagedList<TaxCalc> GetPagedList(int page, int pageSize, string searchTerm, int? taxClassID, int? taxTributeID, int? invoiceModelID, double? aliquoteIni, double? aliquoteFim, string activityCodeName, string taxationCode, int? invoiceUFID, string productName, string cfop, string ncm, string csts_csosn, int? ItemTypeID)
        {
            PagedList<TaxCalc> taxCalcList = new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, taxClassID, taxTributeID, invoiceModelID, aliquoteIni, aliquoteFim, activityCodeName, taxationCode, invoiceUFID, productName, cfop, ncm, csts_csosn, ItemTypeID);
            return taxCalcList;
        }

        /// <summary>
        /// The caller should use the returned TaxCalc, since that is what Insert or Update gives
        /// back rather than the object passed in.
        /// </summary>
        public TaxCalc Save(TaxCalc taxCalc)
        {
            // TaxCalcID 0 means a new rule; any other value updates the existing one.
            if (taxCalc.TaxCalcID == 0)
            {
                return new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).Insert(taxCalc);
            }
            else
            {
                return new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).Update(taxCalc);
            }
        }

        /// <summary>
        /// No existence check is made here; the ID goes straight to the data layer.
        /// </summary>
        public void Delete(int taxCalcID)
        {
            new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).Delete(taxCalcID);
        }

        /// <summary>
        /// The comparison that decides what counts as similar is done entirely by the data layer's
        /// ListSimilarsIfExisting.
        /// </summary>
        public List<TaxCalc> ListSimilarsIfExisting(TaxCalc taxCalc)
        {
            return new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).ListSimilarsIfExisting(taxCalc);

        }

        public List<TaxCalc> List()
        {
            return new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// The optional numeric filters default to 0, not null, so a caller that leaves them out
        /// passes 0 to Export. The arguments are reordered on the way: Export receives taxClassID
        /// and taxTributeID first, in the same order GetPagedList uses.
        /// </summary>
        public List<ExportTaxCalc> GetExportData(DownloadFileInfo downloadFileType, string searchTerm = null, string cfop = null, double? aliquoteIni = 0, double? aliquoteFim = 0, string activityCodeName = null, string csts_csosn = null, int? invoiceModelID = 0, int? invoiceUFID = 0, int? ItemTypeID = 0, string ncm = null, string productName = null, string taxationCode = null, int? taxClassID = 0, int? taxTributeID = 0) {

            return new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).Export(searchTerm, taxClassID, taxTributeID, invoiceModelID, aliquoteIni, aliquoteFim, activityCodeName, taxationCode, invoiceUFID, productName, cfop, ncm,csts_csosn, ItemTypeID);
            
        }
        #endregion
        /// <summary>
        /// The cells of each row are written by position and must follow collumnList one to one; a
        /// column added in one place and not in the other moves every later column.
        /// </summary>
        public byte[] ExportSheet(DownloadFileInfo downloadFileInfo, List<ExportTaxCalc> list, bool showColumnErrors = false)
        {
            // The default format is .xls (HSSF); only an Xlsx request switches to XSSF.
            IWorkbook workbook = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                workbook = new XSSFWorkbook();
            }
            // All rows, header included, go on this one sheet; ValidateImportFile reads a
            // DataTable built from the uploaded file and matches its columns by header text, not
            // by sheet name.
            ISheet sheet1 = workbook.CreateSheet("Plan 1");
            // Row 0 holds the header and data rows start at 1; the same counter drives the padding
            // loop after the data, so it must be the index of the last row written.
            int currentRowIndex = 0;

            IRow header = sheet1.CreateRow(currentRowIndex);
            ICell cell;
            // The font and the header style are created once and shared by every header cell,
            // rather than creating one style per cell.
            IFont headerFont = workbook.CreateFont();
            headerFont.FontHeightInPoints = 12;
            headerFont.FontName = "Arial";
            headerFont.IsBold = true;

            ICellStyle cellStyleHeader = workbook.CreateCellStyle();
            cellStyleHeader.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyleHeader.FillPattern = FillPattern.SolidForeground;
            cellStyleHeader.Alignment = HorizontalAlignment.Center;
            cellStyleHeader.SetFont(headerFont);

            // Same grey fill and centring as the header but without the bold font; it is applied
            // only to the Erro cells written when showColumnErrors is true.
            ICellStyle cellStyleError = workbook.CreateCellStyle();
            cellStyleError.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyleError.FillPattern = FillPattern.SolidForeground;
            cellStyleError.Alignment = HorizontalAlignment.Center;

            // Only the header texts come from ListFileColumns; its own list order is not used
            // here, so the sequence of Add calls below is what defines the sheet's column order.
            List<ExportColumnInfo> collumnList = new List<ExportColumnInfo>();
            // A non-null bool means the "Erro" column is listed even when it is false;
            // FindFileColumn is still called for Errors only if showColumnErrors is true.
            List<FileCollumn> listFileColumns = ListFileColumns(showColumnErrors);

            // FindFileColumn is called with required left at true, so a type missing from
            // listFileColumns throws InvalidOperationException before any row is written.
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxTributeName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Name, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxClassName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxRegimeName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ValidateStart, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ValidateEnd, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.InvoiceModelName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.StateDestination, listFileColumns).Name });
            // This header is over a cell that joins BarCode, two spaces and ItemName, and not over
            // an item code alone.
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Item, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxCfopName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ItemTypeName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxNcmName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.IsNotPayer, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Aliquote, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DifalAliquote, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxCstName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxIcmsModeName, listFileColumns).Name });
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxIcmsSTModeName, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.FixedPrice, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.SubstitutionAliquote, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ModeAliquote, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ReductionPercentual, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.SubstReductionPercentual, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.FcpAliquote, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ExemptionAliquote, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ExemptionName, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DeferralAliquote, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.SubstituteTax, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.PricePreviouslyRetained, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.IcmsStWithheldPreviously, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.EffectiveReductionPercentual, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.EffectiveTaxAliquote, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.FcpTaxSubstitution, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.BenefitCode, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ActivityCode, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxationCode, listFileColumns).Name});
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Cnae, listFileColumns).Name});
     
            
            // The Erro column is added before TaxCalcID, so TaxCalcID stays the last column
            // whether or not errors are shown.
            if (showColumnErrors) {
                collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Errors, listFileColumns).Name});
            }
            
            // TaxCalcID is added last in both variants: with Erro it is the 39th column, without
            // Erro the 38th.
            collumnList.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.TaxCalcID, listFileColumns).Name });
            

            // The hidden-header case is picked by comparing the header text with "TaxCalcID", so
            // it depends on that literal staying the Name that ListFileColumns gives the TaxCalcID
            // column.
            for (int i = 0; i < collumnList.Count; i++)
            {
                cell = header.CreateCell(i);
                if (collumnList[i].Name == "TaxCalcID") {
                    cell.SetCellValue(collumnList[i].Name);
                    // This header cell has no style of its own yet, so IsHidden is set on the
                    // workbook's default style, which every other unstyled cell shares.
                    cell.CellStyle.IsHidden=true;
                }
                else
                {
                    cell.SetCellValue(collumnList[i].Name);
                    cell.CellStyle = cellStyleHeader;
                }
            }

            // Each item gets its own row; the cell order below must match collumnList exactly,
            // because cells are placed by the running index i and not by column type.
            foreach (ExportTaxCalc item in list)
            {
                currentRowIndex++;
                IRow row = sheet1.CreateRow(currentRowIndex);
                int i = 0;
                // This list holds column placements, not errors: each entry names the column that
                // one of SubstitutionAliquote, FixedPrice or FcpAliquote should appear in, and it
                // has at most three entries.
                var listErrors = this.ValidationTaxCalc(item);

                row.CreateCell(i++).SetCellValue(item.TaxTributeName);
                row.CreateCell(i++).SetCellValue(item.Name);
                row.CreateCell(i++).SetCellValue(item.TaxClassName);
                row.CreateCell(i++).SetCellValue(item.TaxRegimeName);
                // A DateTime prints with the current culture's date and time pattern, so the text
                // depends on the server culture; import turns it back with
                // Parser.ToDateTimeNullable.
                row.CreateCell(i++).SetCellValue(item.ValidateStart?.ToString());
                row.CreateCell(i++).SetCellValue(item.ValidateEnd?.ToString());
                row.CreateCell(i++).SetCellValue(item.InvoiceModelName?.ToString());
                row.CreateCell(i++).SetCellValue(item.StateDestination);
                // On import, the whole cell text goes into ItemName. For a row with a TaxCalcID,
                // ItemID is taken from the stored rule instead of from this text.
                row.CreateCell(i++).SetCellValue(item.BarCode + "  " + item.ItemName);
                // Import keeps only the text before the first space as the CFOP code, so a value
                // such as "5102 something" is read back as "5102".
                row.CreateCell(i++).SetCellValue(item.TaxCfopCode);
                row.CreateCell(i++).SetCellValue(item.ItemTypeName);
                row.CreateCell(i++).SetCellValue(item.TaxNcmCode);
                // Written as the text the export model holds; on import only "Sim", ignoring case,
                // is read as a non-payer, and a blank cell becomes null.
                row.CreateCell(i++).SetCellValue(item.IsNotPayer);
                // A double prints in the current culture, so 18.5 becomes "18,5" on a pt-BR
                // server; a null value gives an empty cell.
                row.CreateCell(i++).SetCellValue(item.Aliquote?.ToString());
                // The DIFAL, fixed price, substitution, FCP, withheld-previously and FCP-ST
                // columns are filled from ValidationTaxCalc, which places each of these source
                // values in exactly one of the paired columns; the other column of each pair is
                // left empty.
                row.CreateCell(i++).SetCellValue((listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.DifalAliquote)?.Value : string.Empty);
                // Only the numeric CST code is written under the CST/CSOSN header; import reads
                // the first space-separated token of this cell as an int and looks it up for the
                // row's tribute.
                row.CreateCell(i++).SetCellValue(item.TaxCstCode?.ToString());
                row.CreateCell(i++).SetCellValue(item.TaxIcmsModeName);
                row.CreateCell(i++).SetCellValue(item.TaxIcmsSTModeName);
                // The cell is empty when ValidationTaxCalc sent FixedPrice to
                // IcmsStWithheldPreviously instead, or when FixedPrice is null.
                row.CreateCell(i++).SetCellValue((listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.FixedPrice)?.Value : string.Empty);
                // The cell is filled only when ValidationTaxCalc did not move the value to the
                // Alíquota interna column.
                row.CreateCell(i++).SetCellValue((listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.SubstitutionAliquote)?.Value : string.Empty);
                row.CreateCell(i++).SetCellValue(item.ModeAliquote?.ToString());
                row.CreateCell(i++).SetCellValue(item.ReductionPercentual?.ToString());
                row.CreateCell(i++).SetCellValue(item.SubstReductionPercentual?.ToString());
                // The cell is empty when the FCP value was sent to the FcpTaxSubstitution column.
                row.CreateCell(i++).SetCellValue((listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.FcpAliquote)?.Value : string.Empty);
                row.CreateCell(i++).SetCellValue(item.ExemptionAliquote?.ToString());
                row.CreateCell(i++).SetCellValue(item.ExemptionName);
                row.CreateCell(i++).SetCellValue(item.DeferralAliquote?.ToString());
                row.CreateCell(i++).SetCellValue(item.SubstituteTax?.ToString());
                row.CreateCell(i++).SetCellValue(item.PricePreviouslyRetained?.ToString());
               
                // The second half of the FixedPrice pair: a row has a value here or in the
                // FixedPrice column, never in both.
                row.CreateCell(i++).SetCellValue((listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.IcmsStWithheldPreviously)?.Value : string.Empty);
                row.CreateCell(i++).SetCellValue(item.EffectiveReductionPercentual?.ToString());
                row.CreateCell(i++).SetCellValue(item.EffectiveTaxAliquote?.ToString());
                // The second half of the FCP pair; import reads FcpAliquote first and falls back
                // to this column.
                row.CreateCell(i++).SetCellValue((listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.FcpTaxSubstitution)?.Value : string.Empty);
                row.CreateCell(i++).SetCellValue(item.BenefitCode);
                row.CreateCell(i++).SetCellValue(item.ActivityCode);
                row.CreateCell(i++).SetCellValue(item.TaxationCode);
                // Cnae is the last visible data column; after it come only the optional Erro cell
                // and the hidden TaxCalcID.
                row.CreateCell(i++).SetCellValue(item.Cnae);

               
                if (showColumnErrors)
                    {
                        // Rows with no error message get an empty string, so the error style still
                        // marks the cell in every exported row.
                        ICell errorCell = row.CreateCell(i++);
                        errorCell.SetCellValue(!string.IsNullOrEmpty(item.Erros) ? item.Erros : string.Empty);
                        errorCell.CellStyle = cellStyleError; 
                    }
                // At this point i equals the index of the TaxCalcID header, with or without the
                // Erro column, because both loops add the same columns in the same order.
                ICell cellH = row.CreateCell(i);
                // Marks the shared default style as hidden again; SetColumnHidden is what actually
                // hides the TaxCalcID column, which has to stay last so import can read it back.
                cellH.CellStyle.IsHidden = true;
                cellH.Sheet.SetColumnHidden(i, true);
                // The int is stored as a numeric cell; import reads it back through ToString and
                // Parser.ToInt32, and a value greater than 0 makes that row an Update.
                cellH.SetCellValue(item.TaxCalcID);
                i++;

            }
            // Pads the sheet to at least 20 data rows with blank cells in the first two columns;
            // longer lists are not changed.
            while (currentRowIndex < 20)
            {

                // Padding rows hold a single space in the first two cells only.
                currentRowIndex++;
                IRow row = sheet1.CreateRow(currentRowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");

            }

            // AutoSizeColumn runs after all rows exist so the widths take the data into account,
            // not just the headers.
            for (int i = 0; i < collumnList.Count; i++)
            {
                sheet1.AutoSizeColumn(i);
            }

            byte[] fileOutput;
            using (System.IO.MemoryStream ms = new MemoryStream())
            {
                // Write serialises the whole workbook into the memory stream; the bytes are copied
                // out with ToArray before the stream is disposed.
                workbook.Write(ms);
                fileOutput = ms.ToArray();
            }
            return fileOutput;
        }

        /// <summary>
        /// Any non-null value, false included, adds the "Erro" column; TaxCalcID is always last.
        /// </summary>
        public List<FileCollumn> ListFileColumns(bool? showCollumnError = null)
        {
            
            // These texts are the contract for both sides: export writes them as headers, and
            // ValidateImportFile finds columns by comparing trimmed headers with them, ignoring
            // case. Renaming one makes files exported earlier fail with a missing-column error.
            // Every column is built with the defaults, not read-only and required.
            List<FileCollumn> list = new List<FileCollumn>();
            list.Add(new FileCollumn(FileCollumnTypes.TaxTributeName, "Imposto/Taxa"));
            list.Add(new FileCollumn(FileCollumnTypes.Name, "Nome/Descrição"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxClassName, "Se aplica a serviço?"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxRegimeName, "Regime Fiscal"));
            list.Add(new FileCollumn(FileCollumnTypes.ValidateStart, "Vigência de"));
            list.Add(new FileCollumn(FileCollumnTypes.ValidateEnd, "Vigência até"));
            list.Add(new FileCollumn(FileCollumnTypes.InvoiceModelName, "Modelo de NF"));
            list.Add(new FileCollumn(FileCollumnTypes.StateDestination, "Estado do Destinatário"));
            list.Add(new FileCollumn(FileCollumnTypes.Item, "Código do Produto/Serviço"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxCfopName, "CFOP"));
            list.Add(new FileCollumn(FileCollumnTypes.ItemTypeName, "Tipo de Item"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxNcmName, "Código NCM"));
            // The header reads "Consumidor final", while the value behind it is IsNotPayer; import
            // sets NotPayer true only for "Sim".
            list.Add(new FileCollumn(FileCollumnTypes.IsNotPayer, "Consumidor final"));
            list.Add(new FileCollumn(FileCollumnTypes.Aliquote, "Alíquota"));
            // This header belongs to the DifalAliquote column, which receives SubstitutionAliquote
            // in the cases ValidationTaxCalc picks.
            list.Add(new FileCollumn(FileCollumnTypes.DifalAliquote, "Alíquota interna"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxCstName, "CST/CSOSN"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxIcmsModeName, "Modalidade de Determinação da BC do ICMS"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxIcmsSTModeName, "Modalidade de Determinação da BC do ICMS ST"));
            list.Add(new FileCollumn(FileCollumnTypes.FixedPrice, "Preço Fixo | Tabela | Pauta (R$)"));
            list.Add(new FileCollumn(FileCollumnTypes.SubstitutionAliquote, "Alíquota Substituição (%)"));
            list.Add(new FileCollumn(FileCollumnTypes.ModeAliquote, "Alíquota IVA | MVA (%)"));
            list.Add(new FileCollumn(FileCollumnTypes.ReductionPercentual, "Percentual de Redução da Base de Cálculo ICMS"));
            list.Add(new FileCollumn(FileCollumnTypes.SubstReductionPercentual, "Percentual de Redução da Base de Cálculo ICMS ST"));
            list.Add(new FileCollumn(FileCollumnTypes.FcpAliquote, "Percentual para FCP"));
            list.Add(new FileCollumn(FileCollumnTypes.ExemptionAliquote, "ICMS desonerado"));
            list.Add(new FileCollumn(FileCollumnTypes.ExemptionName, "Motivo da desoneração"));
            list.Add(new FileCollumn(FileCollumnTypes.DeferralAliquote, "ICMS diferido"));
            list.Add(new FileCollumn(FileCollumnTypes.SubstituteTax, "Valor do ICMS próprio do substituto"));
            list.Add(new FileCollumn(FileCollumnTypes.PricePreviouslyRetained, "Valor da BC do ICMS ST retido anteriormente"));
            list.Add(new FileCollumn(FileCollumnTypes.IcmsStWithheldPreviously, "Valor do ICMS ST retido anteriormente"));
            list.Add(new FileCollumn(FileCollumnTypes.EffectiveReductionPercentual, "Percentual de redução da base de cálculo efetiva"));
            list.Add(new FileCollumn(FileCollumnTypes.EffectiveTaxAliquote, "Alíquota do ICMS efetiva"));
            list.Add(new FileCollumn(FileCollumnTypes.FcpTaxSubstitution, "Percentual de FCP retido anteriormente por substituição tributária (%)"));
            list.Add(new FileCollumn(FileCollumnTypes.BenefitCode, "Código do benefício"));
            list.Add(new FileCollumn(FileCollumnTypes.ActivityCode, "Código da Atividade/Item Lista Serviço"));
            list.Add(new FileCollumn(FileCollumnTypes.TaxationCode, "Código de Tributação"));
            list.Add(new FileCollumn(FileCollumnTypes.Cnae, "CNAE"));
            // ExportSheet passes its bool, so its list always has Erro. ExportCSV and
            // ValidateImportFile pass nothing, so Erro is neither written to the CSV nor required
            // when importing. An error sheet uploaded back still matches, and its extra Erro
            // column is ignored.
            if (showCollumnError.HasValue)
            {
                list.Add(new FileCollumn(FileCollumnTypes.Errors, "Erro"));
            }
            // With Erro the list has 39 entries and without it 38; TaxCalcID is the last in both
            // cases.
            list.Add(new FileCollumn(FileCollumnTypes.TaxCalcID, "TaxCalcID"));
            return list;
        }

        /// <summary>
        /// Trace for ICMS, NF-e, CST 60, IsNotPayer "Sim", destination "RJ", SubstitutionAliquote
        /// 18 and FcpAliquote 2: the second flag is true, so 18 goes to DifalAliquote. The third
        /// flag is also true, but the second blocks it, so 2 stays in FcpAliquote. Values are
        /// written with the current culture's ToString.
        /// </summary>
        public List<ValidateTaxCalc> ValidationTaxCalc(ExportTaxCalc tax) {

            List<ValidateTaxCalc> validate = new List<ValidateTaxCalc>();
            // These flags only decide where a value moves in the exported sheet (see ExportSheet);
            // they work on display names, so a change to the names "ICMS", "NF-e" or "Sim"
            // silently changes where the value goes.
            bool ufNotEqualSp = tax.TaxTributeName == "ICMS" && tax.InvoiceModelName == "NF-e" && tax.TaxCstCode == 0;
            // TaxCstName must be non-empty as well, and the destination is compared with the
            // literal "SP", so a null destination also counts as different from SP.
            bool cstForUfNotEqualSp = !string.IsNullOrEmpty(tax.TaxCstName) && (tax.TaxCstCode == 60 || tax.TaxCstCode == 500) && tax.IsNotPayer == "Sim" && tax.StateDestination != "SP";
            // True for ICMS with model NF-e or NFS-e and CST 60 or 500, whatever the destination
            // state or payer flag.
            bool isNotDifalForUfNotEqualSp = (tax.TaxTributeName == "ICMS") && (tax.InvoiceModelName == "NF-e" || tax.InvoiceModelName == "NFS-e") && (tax.TaxCstCode == 60 || tax.TaxCstCode == 500);

            // SubstitutionAliquote goes to the "Alíquota interna" (DIFAL) column when the row is
            // ICMS NF-e with CST 0, or CST 60/500 for a non-payer outside SP; otherwise it stays
            // in its own column.
            if (tax.SubstitutionAliquote != null)
            {
                // Either flag alone is enough to move the value; a row whose rate is null adds no
                // entry at all, so both paired cells stay empty.
                if (ufNotEqualSp || cstForUfNotEqualSp)
                {
                    validate.Add(new ValidateTaxCalc(FileCollumnTypes.DifalAliquote, tax.SubstitutionAliquote.ToString()));
                }
                else
                {
                    validate.Add(new ValidateTaxCalc(FileCollumnTypes.SubstitutionAliquote, tax.SubstitutionAliquote.ToString()));
                }
            }
            if (tax.FixedPrice != null)
            {
                // The ST mode names are matched exactly and with case; any other text, a null
                // included, gives no match.
                var listTaxStMode = new[] { "Preço tabelado ou máximo sugerido (R$)", "Lista Negativa (%)", "Lista Positiva (%)", "Lista Neutra (%)", "Pauta (R$)" };
                var listTaxMode = new[] { "Pauta (Valor)", "Preço Tabelado Máx. (valor)" };

                // FirstOrDefault over a string array gives the matching string or null, so a
                // non-null result only means the mode name is in the list.
                var modeNormal = listTaxMode.FirstOrDefault(x => x == tax.TaxIcmsModeName);
                var modeSt = listTaxStMode.FirstOrDefault(x => x == tax.TaxIcmsSTModeName);

                // FixedPrice stays in its own column when the ICMS mode is a fixed-value mode, or
                // when the ST mode is one of the listed ones and the row is not ICMS NF-e/NFS-e
                // with CST 60/500; otherwise it is shown as ICMS ST withheld previously.
                if ((!isNotDifalForUfNotEqualSp && modeSt != null) || modeNormal != null)
                {
                    validate.Add(new ValidateTaxCalc(FileCollumnTypes.FixedPrice, tax.FixedPrice.ToString()));
                }
                else
                {
                    validate.Add(new ValidateTaxCalc(FileCollumnTypes.IcmsStWithheldPreviously, tax.FixedPrice.ToString()));
                }
            }
            if (tax.FcpAliquote != null)
            {
                // FCP goes to the "retained by substitution" column only for ICMS NF-e/NFS-e with
                // CST 60/500, and only if the non-payer-outside-SP case does not apply.
                if (isNotDifalForUfNotEqualSp && !cstForUfNotEqualSp)
                {
                    validate.Add(new ValidateTaxCalc(FileCollumnTypes.FcpTaxSubstitution, tax.FcpAliquote.ToString()));
                }
                else
                {
                    validate.Add(new ValidateTaxCalc(FileCollumnTypes.FcpAliquote, tax.FcpAliquote.ToString()));
                }

            }
            // The list is empty when SubstitutionAliquote, FixedPrice and FcpAliquote are all
            // null; callers then write empty strings in all six paired columns.
            return validate;
        }

         /// <summary>
         /// With required false a missing column gives null, and callers that read .Name would then
         /// throw NullReferenceException.
         /// </summary>
         private FileCollumn FindFileColumn(FileCollumnTypes columnType, List<FileCollumn> list, bool required = true)
        {
            // The first entry with the type wins; ListFileColumns holds each type at most once.
            var listItem = list.FirstOrDefault(a => a.ColumnType == columnType);
            if (listItem == null && required)
            {
                // With the default required true, a missing column throws; it never returns null.
                throw new InvalidOperationException(string.Format("Collumn {0} not configured in list", columnType));
            }

            return listItem;
        }

        /// <summary>
        /// The separator comes from the current culture (";" on pt-BR, "," on en-US), so the same
        /// data gives different files on different servers. The header has no Erro column and every
        /// line ends with a separator.
        /// </summary>
        public byte[] ExportCSV(List<ExportTaxCalc> list)
        {
            string listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            // This header sequence is kept separately from the one in ExportSheet and from
            // ListFileColumns, so adding a column means changing all three, and the row loop below
            // as well.
            var listFileColumns = ListFileColumns();
            StringBuilder line = new StringBuilder();
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxTributeName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Name, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxClassName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxRegimeName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ValidateStart, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ValidateEnd, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.InvoiceModelName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.StateDestination, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Item, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxCfopName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ItemTypeName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxNcmName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.IsNotPayer, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Aliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.DifalAliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxCstName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxIcmsModeName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxIcmsSTModeName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.FixedPrice, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.SubstitutionAliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ModeAliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ReductionPercentual, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.SubstReductionPercentual, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.FcpAliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ExemptionAliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ExemptionName, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.DeferralAliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.SubstituteTax, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.PricePreviouslyRetained, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.IcmsStWithheldPreviously, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.EffectiveReductionPercentual, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.EffectiveTaxAliquote, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.FcpTaxSubstitution, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.BenefitCode, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ActivityCode, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxationCode, listFileColumns).Name, listSeparator);
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Cnae, listFileColumns).Name, listSeparator);
            // TaxCalcID is written as an ordinary visible column here; the CSV has no way to hide
            // it.
            line.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.TaxCalcID, listFileColumns).Name, listSeparator);

            
            foreach (ExportTaxCalc item in list)
            {
                // The same placement rule as the sheet is used, so the six paired columns are
                // filled the same way in both formats.
                var listErrors = this.ValidationTaxCalc(item);
                // The line break comes before each data row, so the file ends after the last row's
                // trailing separator and has no final line break.
                line.Append("\r\n");
                // Values are wrapped in quotes but embedded quotes are not doubled, so a name with
                // a quote breaks the field.
                line.AppendFormat("\"{0}\"{1}", item.TaxTributeName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.Name, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.TaxClassName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.TaxRegimeName, listSeparator);
                // A null DateTime? formats as an empty string; otherwise the current culture's
                // date pattern is used, as in the sheet.
                line.AppendFormat("\"{0}\"{1}", item.ValidateStart, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.ValidateEnd, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.InvoiceModelName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.StateDestination, listSeparator);
                // A single space is used here, while the sheet puts two spaces between BarCode and
                // ItemName.
                line.AppendFormat("\"{0}\"{1}", item.BarCode + " " + item.ItemName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.TaxCfopCode, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.ItemTypeName, listSeparator);
                // Here the NCM name is written, while the sheet export writes TaxNcmCode.
                line.AppendFormat("\"{0}\"{1}", item.TaxNcmName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.IsNotPayer, listSeparator);
                // A nullable with no value prints as an empty string, so null numbers give "" and
                // not a failure.
                line.AppendFormat("\"{0}\"{1}", item.Aliquote.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", (listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.DifalAliquote)?.Value : string.Empty, listSeparator);
                // Only the numeric CST code is written, as in the sheet; a null code gives "".
                line.AppendFormat("\"{0}\"{1}", item.TaxCstCode, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.TaxIcmsModeName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.TaxIcmsSTModeName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", (listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.FixedPrice)?.Value : string.Empty, listSeparator);
                line.AppendFormat("\"{0}\"{1}", (listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.SubstitutionAliquote)?.Value : string.Empty, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.ModeAliquote.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.ReductionPercentual.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.SubstReductionPercentual.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}",  (listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.FcpAliquote)?.Value : string.Empty, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.ExemptionAliquote.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.ExemptionName, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.DeferralAliquote.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.SubstituteTax.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.PricePreviouslyRetained.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", (listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.IcmsStWithheldPreviously)?.Value : string.Empty, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.EffectiveReductionPercentual.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.EffectiveTaxAliquote.ToString(), listSeparator);
                line.AppendFormat("\"{0}\"{1}", (listErrors.Count > 0) ? listErrors.FirstOrDefault(x => x.ColumnName == FileCollumnTypes.FcpTaxSubstitution)?.Value : string.Empty, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.BenefitCode, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.ActivityCode, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.TaxationCode, listSeparator);
                line.AppendFormat("\"{0}\"{1}", item.Cnae, listSeparator);
                // Every row ends with the separator after TaxCalcID, matching the header line.
                line.AppendFormat("\"{0}\"{1}", item.TaxCalcID, listSeparator);
            }

            var utf8 = Encoding.UTF8;
            var utf8Bytes = utf8.GetBytes(line.ToString());
            // The UTF-8 BOM is put first so spreadsheet programs read the accented headers
            // correctly.
            var withpreamb = utf8.GetPreamble().Concat(utf8Bytes).ToArray();

            return withpreamb;
        }

        /// <summary>
        /// Validates an uploaded file in S3, uploads a sheet with only the faulty rows when there
        /// are errors, and caches the result in Redis for 60 minutes under
        /// ClientImport_{client}_{process}; the returned ProcessId is the key to ImportXlsUsingUrl.
        /// </summary>
        public ImportTableValidate ValidateImportFileUsingUrl(string s3ItemFullUrl, bool checkInDatabase)
        {
            // The same S3 place is used both to download the uploaded file and to upload the sheet
            // of faulty rows.
            S3Places s3Place = S3Places.ImportData;

            // The client ID from installAttributes is passed with the URL; the filename used below
            // comes from the returned info.
            var s3FileInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, this.installAttributes.ClientId, s3ItemFullUrl);
            // The test is a substring match, so ".xlsx" and names like "a.xls.txt" also pass.
            if(s3FileInfo.ItemFilename.IndexOf(".xls") == -1)
                throw new InvalidOperationException("Extensão do arquivo realizado upload deve ser .xls");


            // Replace changes every ".xls" in the name, and ".xlsx" is first turned into ".xls"
            // so the name matches the sheet format; the time suffix keeps repeated validations of one
            // file from overwriting each other.
            string outputNewFileName = s3FileInfo.ItemFilename.Replace(".xlsx", ".xls").Replace(".xls", string.Format("_Errors_{0}.xls", DateTime.Now.ToString("HH-mm-ss_fff")));

            ImportTableValidate newImport;
            // The timer is stopped right after validation, so the times logged later cover
            // download and validation but not the upload or the cache write.
            var timer = Stopwatch.StartNew();
            try
            {
                // The using block disposes the S3 stream as soon as validation returns, because
                // ValidateImportFile copies it into memory first.
                using (var streamItemsToImport = AmazonHelper.DownloadStreamUsingS3ItemFullUrl(s3Place, this.installAttributes.ClientId, s3ItemFullUrl))
                {
                    newImport = ValidateImportFile(streamItemsToImport, checkInDatabase, true);
                    timer.Stop();
                }
                
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, "Validação Importação Matriz Fiscal -- Não foi possível baixar do S3 o arquivo enviado para importação de Matriz Fiscal", string.Format("S3Url={0}", s3ItemFullUrl), System.Reflection.MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Não foi possível acessar o arquivo enviado, tente novamente -- " + e.Message);
            }

            // A file-level error returns early with no ProcessId and no cache entry, so that
            // result cannot be imported.
            if (!string.IsNullOrEmpty(newImport.ErrorsFile))
            {
                this.logger.WriteMessage("Validação Importação Matriz Fiscal -- Arquivo com erro", string.Format("S3Url={0}, Erro={1}", s3ItemFullUrl, newImport.ErrorsFile)
                                         , System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);
                return newImport;
            }

            // Rows without errors are still cached and importable; the upload below is only for
            // the user to see and correct the faulty rows.
            if (newImport.ErrorsQuantity > 0)
            {
                try
                {
                    //Somente itens que possuem erro
                    List<ExportTaxCalc> listErrors = newImport.TaxCalcListExport.Where(a => !string.IsNullOrEmpty(a.Erros)).ToList();

                    // Passing "xls" selects the HSSF format, which matches the .xls name built
                    // above; true adds the Erro column so each faulty row shows its message.
                    byte[] newExportItemsToSend = ExportSheet(new DownloadFileInfo("xls"), listErrors, true);

                    // The link returned by the upload is stored in the result, so it is also part
                    // of the cached entry and of the final log line.
                    newImport.ErrorsLinkFile = AmazonHelper.UploadByteArray(S3Places.ImportData, this.installAttributes.ClientId, outputNewFileName, newExportItemsToSend);
                }
                catch (Exception e)
                {
                    this.logger.WriteError(e, "Validação Importação Matriz Fiscal -- Não foi possível escrever no S3 o arquivo com os erros", string.Format("S3Url={0}", s3ItemFullUrl), System.Reflection.MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException("Não foi possível registrar o arquivo com os erros do arquivo enviado, tente novamente", e);
                }
            }

            try
            {
                // A GUID's 36-character text minus its four hyphens leaves 32 lowercase
                // hexadecimal characters, which become the id the caller later passes to
                // ImportXlsUsingUrl.
                newImport.ProcessId = Guid.NewGuid().ToString().Replace("-", "").ToLower();
                string firstCache = string.Format(CACHE_KEY_VALIDATION, this.installAttributes.ClientId, newImport.ProcessId);
                // The whole result is cached, row list included, so the later import works from
                // this snapshot and does not read the file again.
                RedisHelper.SetCache<ImportTableValidate>(this.logger, firstCache, newImport, TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));
            }
            catch (Exception e)
            {
                this.logger.WriteError(e, "Validação Importação Matriz Fiscal -- Não foi possível escrever no Redis o resultado da validação", string.Format("S3Url={0}", s3ItemFullUrl), System.Reflection.MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Não foi possível registrar no servidor o resultado da validação, tente novamente", e);
            }

            // "Linhas OK" logs the count of every parsed row, faulty ones included, because it is
            // taken from the whole list.
            this.logger.WriteMessage("Validação Importação Matriz Fiscal", string.Format("S3Url={0}, Linhas OK={1}, Linhas Erro={2}, Arquivo Erros={3}, ProccessID={4}", s3ItemFullUrl, newImport.TaxCalcListExport.Count, newImport.ErrorsQuantity, newImport.ErrorsLinkFile, newImport.ProcessId)
                                     , System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);
            return newImport;
        }

        /// <summary>
        /// The two paths differ in the stream handed to ExcelReader.Read2 and in its second
        /// argument: false for a caller's stream, true for the in-memory copy.
        /// </summary>
        public ImportTableValidate ValidateImportFile(Stream stream, bool checkInDatabase, bool isStreamFromS3)
        {
            DataTable dt;
            if (!isStreamFromS3)
            {
                dt = ExcelReader.Read2(stream, false, true);
            }
            else
            {
                // The S3 stream is copied into memory first, because the reader needs a seekable
                // stream; the copy's position stays at the end, and the true flag passed to Read2
                // may cover that.
                MemoryStream ms = new MemoryStream();
                stream.CopyTo(ms);
                dt = ExcelReader.Read2(ms, true, true);
            }
            // Both paths meet in the DataTable overload, which does all header matching and row
            // checks.
            return this.ValidateImportFile(dt, checkInDatabase);
        }

        /// <summary>
        /// Reads the sheet laid out as ListFileColumns (headers matched by name, ignoring case). A
        /// missing column is a file-level error (ErrorsFile). Each row becomes an ExportTaxCalc: the
        /// names are turned into IDs (tribute, model, regime, state, CFOP, NCM, CST, item type,
        /// exemption), a row with a TaxCalcID keeps the stored rule's item and ICMS modes and is an
        /// Update, any other an Insert; a value that ExportSheet moved to another column
        /// (ValidationTaxCalc) is read back from it. Faulty rows carry the reason in Erros.
        /// </summary>
        public ImportTableValidate ValidateImportFile(DataTable dataTable, bool checkInDatabase)
        {
            ImportTableValidate importValidate = new ImportTableValidate() { TaxCalcListExport = new List<ExportTaxCalc>() };
            // A fresh list is built on each call because ColumnIndex is written into these objects
            // below; sharing one list would carry one file's indexes into the next.
            List<FileCollumn> fileColumns = ListFileColumns();
            List<string> columnsNotFound = new List<string>();
            foreach (var fileColumn in fileColumns)
            {
                // The first header that matches wins; a second column with the same header text is
                // ignored.
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    if (dataTable.Columns[i].ColumnName.Trim().Equals(fileColumn.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileColumn.ColumnIndex = i;
                        break;
                    }
                }
                // Every column from ListFileColumns has IsReadonly false, so any header not found
                // is reported; all missing names are gathered before returning.
                if (fileColumn.ColumnIndex == -1 && !fileColumn.IsReadonly)
                    columnsNotFound.Add(string.Format("Coluna \"{0}\" não encontrada", fileColumn.Name));
            }
            if (columnsNotFound.Count > 0)
            {
                importValidate.ErrorsFile = "O arquivo enviado não possui as mesmas colunas do arquivo modelo.\r\n " + string.Join(", ", columnsNotFound);
                return importValidate;
            }

            // The CFOP, exemption, CST and item type lists are loaded once per file and searched
            // in memory for each row; the NCM lookup in ResolveImportIDs still queries the
            // database once per row.
            List<TaxCfop> cfopList = new TaxCfopBusiness(installAttributes, logger).List(null, null, null, null);
            List<TaxExemption> taxExemption = new TaxExemptionBusiness(installAttributes, logger).List();
            List<TaxCst> cstList = new TaxCstBusiness(installAttributes, logger).List();
            List<TaxItemType> itemTypeList = new TaxItemTypeBusiness(installAttributes, logger).List();
            var taxCalcDataAccess = new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger);

            foreach (DataRow row in dataTable.Rows)
            {
                // Rows that Database.IsDataRowEmpty reports as empty are skipped entirely; they
                // are not added to the list and are not counted.
                if (Database.IsDataRowEmpty(row, dataTable.Columns.Count))
                    continue;

                // The lambdas capture the current row, so value and number always read from the
                // row being processed; every call looks the column up in fileColumns again.
                Func<FileCollumnTypes, string> value = columnType => { GetRowValue(columnType, fileColumns, row, out FileCollumn column, out string rowValue); return rowValue; };
                // A blank cell stays null instead of becoming 0; a filled cell goes through
                // Parser.ToDecimal and is then cast to double.
                Func<FileCollumnTypes, double?> number = columnType => value(columnType) == null ? null : (double)RalsaZo.Library.Parser.ToDecimal(value(columnType));

                // The ?? pairs undo the moves made by ValidationTaxCalc on export. For example, an
                // exported SubstitutionAliquote of 18 that sits in Alíquota interna leaves the
                // SubstitutionAliquote cell blank, so null falls back to DifalAliquote and gives
                // 18. The NCM comes from the TaxNcmName column into TaxNcmCode, and the CST text
                // goes into TaxCstName for ResolveImportIDs.
                var taxCalc = new ExportTaxCalc()
                {
                    TaxCalcID = RalsaZo.Library.Parser.ToInt32(value(FileCollumnTypes.TaxCalcID)),
                    TaxTributeName = value(FileCollumnTypes.TaxTributeName),
                    Name = value(FileCollumnTypes.Name),
                    TaxClassName = value(FileCollumnTypes.TaxClassName),
                    TaxRegimeName = value(FileCollumnTypes.TaxRegimeName),
                    ValidateStart = RalsaZo.Library.Parser.ToDateTimeNullable(value(FileCollumnTypes.ValidateStart)),
                    ValidateEnd = RalsaZo.Library.Parser.ToDateTimeNullable(value(FileCollumnTypes.ValidateEnd)),
                    InvoiceModelName = value(FileCollumnTypes.InvoiceModelName),
                    StateDestination = value(FileCollumnTypes.StateDestination),
                    ItemName = value(FileCollumnTypes.Item),
                    TaxCfopCode = value(FileCollumnTypes.TaxCfopName),
                    ItemTypeName = value(FileCollumnTypes.ItemTypeName),
                    TaxNcmCode = value(FileCollumnTypes.TaxNcmName),
                    IsNotPayer = value(FileCollumnTypes.IsNotPayer),
                    Aliquote = number(FileCollumnTypes.Aliquote),
                    TaxCstName = value(FileCollumnTypes.TaxCstName),
                    TaxIcmsModeName = value(FileCollumnTypes.TaxIcmsModeName),
                    TaxIcmsSTModeName = value(FileCollumnTypes.TaxIcmsSTModeName),
                    FixedPrice = number(FileCollumnTypes.FixedPrice) ?? number(FileCollumnTypes.IcmsStWithheldPreviously),
                    SubstitutionAliquote = number(FileCollumnTypes.SubstitutionAliquote) ?? number(FileCollumnTypes.DifalAliquote),
                    ModeAliquote = number(FileCollumnTypes.ModeAliquote),
                    ReductionPercentual = number(FileCollumnTypes.ReductionPercentual),
                    SubstReductionPercentual = number(FileCollumnTypes.SubstReductionPercentual),
                    FcpAliquote = number(FileCollumnTypes.FcpAliquote) ?? number(FileCollumnTypes.FcpTaxSubstitution),
                    ExemptionAliquote = number(FileCollumnTypes.ExemptionAliquote),
                    ExemptionName = value(FileCollumnTypes.ExemptionName),
                    DeferralAliquote = number(FileCollumnTypes.DeferralAliquote),
                    SubstituteTax = number(FileCollumnTypes.SubstituteTax),
                    PricePreviouslyRetained = number(FileCollumnTypes.PricePreviouslyRetained),
                    EffectiveReductionPercentual = number(FileCollumnTypes.EffectiveReductionPercentual),
                    EffectiveTaxAliquote = number(FileCollumnTypes.EffectiveTaxAliquote),
                    BenefitCode = value(FileCollumnTypes.BenefitCode),
                    ActivityCode = value(FileCollumnTypes.ActivityCode),
                    TaxationCode = value(FileCollumnTypes.TaxationCode),
                    Cnae = value(FileCollumnTypes.Cnae)
                };
                // Each row is added before it is checked, so faulty rows also reach the error
                // count, the error sheet and the cached list.
                importValidate.TaxCalcListExport.Add(taxCalc);

                if (taxCalc.TaxCalcID > 0)
                {
                    // One database read is made per row that carries a TaxCalcID; the ID on the
                    // sheet is the only link to the stored rule.
                    TaxCalc stored = taxCalcDataAccess.Get(taxCalc.TaxCalcID);
                    if (stored == null)
                    {
                        taxCalc.Erros = "Matriz Fiscal não encontrada";
                        // Continue skips the RecordOperation assignment, ID resolution and every
                        // later check for this row.
                        continue;
                    }
                    // The item and both ICMS mode IDs are set only from the stored rule. For an
                    // Insert row they keep their defaults, and ValidateIcmsCst sees those default
                    // values.
                    taxCalc.ItemID = stored.ItemID.GetValueOrDefault();
                    taxCalc.TaxIcmsModeID = stored.TaxIcmsModeID;
                    taxCalc.TaxIcmsSTModeID = stored.TaxIcmsSTModeID;
                }
                // Whether a row becomes an Update or an Insert depends only on the TaxCalcID read
                // from the sheet; the ID has already been checked above.
                taxCalc.RecordOperation = taxCalc.TaxCalcID > 0 ? RecordOperations.Update : RecordOperations.Insert;
                // ResolveImportIDs stops at the first name it cannot resolve, so a faulty row may
                // have only some of its IDs filled.
                taxCalc.Erros = ResolveImportIDs(taxCalc, cfopList, cstList, itemTypeList, taxExemption);
                if (taxCalc.Erros == null)
                    ValidateIcmsCst(taxCalc, taxExemption, cfopList);
                // A stored rule with the row's own TaxCalcID is not a conflict, which lets an
                // Update match itself. For an Insert the ID is 0, so any match counts. Rows are
                // compared with the database only, not with other rows in the same file.
                if (taxCalc.Erros == null && checkInDatabase && taxCalcDataAccess.ImportCompare(taxCalc).Any(x => x.TaxCalcID != taxCalc.TaxCalcID))
                    taxCalc.Erros = "Já existe uma Matriz Fiscal com esta configuração";
            }

            // Error rows are counted by a non-empty Erros, while Insert and Update rows need Erros
            // to be exactly null; ValidateIcmsCst writes only non-empty messages, so each row
            // falls into one group.
            importValidate.ErrorsQuantity = importValidate.TaxCalcListExport.Count(x => !string.IsNullOrEmpty(x.Erros));
            importValidate.InsertQuantity = importValidate.TaxCalcListExport.Count(x => x.Erros == null && x.RecordOperation == RecordOperations.Insert);
            importValidate.UpdateQuantity = importValidate.TaxCalcListExport.Count(x => x.Erros == null && x.RecordOperation == RecordOperations.Update);
            return importValidate;
        }

        /// <summary>
        /// Fills the IDs of an imported row from its names; returns the first name that matches
        /// nothing, or null.
        /// </summary>
        private string ResolveImportIDs(ExportTaxCalc taxCalc, List<TaxCfop> cfopList, List<TaxCst> cstList, List<TaxItemType> itemTypeList, List<TaxExemption> taxExemption)
        {
            // Spaces are removed and case is ignored, so "icms" parses. As with any Enum.TryParse,
            // a numeric text such as "3" also parses, even to a value the enum does not name.
            if (!Enum.TryParse((taxCalc.TaxTributeName ?? "").Replace(" ", ""), true, out RalsaZo.Models.Fiscal.TaxTribute tribute))
                return "Imposto/Taxa inválido";
            taxCalc.TaxTributeID = (int)tribute;
            // Hyphens are removed first, so "NF-e" becomes "NFe" and matches InvoiceModelEnum.NFe,
            // which ValidateIcmsCst compares against.
            if (!Enum.TryParse((taxCalc.InvoiceModelName ?? "").Replace("-", ""), true, out RalsaZo.Models.Fiscal.InvoiceModelEnum invoiceModel))
                return "Modelo de NF inválido";
            taxCalc.InvoiceModelID = (int)invoiceModel;
            // The regime text loses special characters and spaces before parsing, so "Lucro
            // Presumido" can reach TryParse as LucroPresumido.
            if (!Enum.TryParse(RemoveSpecialCharactersAndSpacing(taxCalc.TaxRegimeName ?? ""), true, out EnumTaxRegime taxRegime))
                return "Regime Fiscal inválido";
            taxCalc.TaxRegimeID = (int)taxRegime;
            // This column never produces an error: "Sim", ignoring case, selects Servicos, and
            // anything else, a blank included, selects ProdutosMercadorias.
            taxCalc.TaxClassID = (int)("Sim".Equals(taxCalc.TaxClassName, StringComparison.CurrentCultureIgnoreCase) ? EnumTaxClass.Servicos : EnumTaxClass.ProdutosMercadorias);
            // NotPayer stays null for a blank cell and is false for any text other than "Sim";
            // ValidateIcmsCst tests it with == true.
            taxCalc.NotPayer = taxCalc.IsNotPayer == null ? null : "Sim".Equals(taxCalc.IsNotPayer, StringComparison.CurrentCultureIgnoreCase);

            // It is reset first so that a blank destination clears any value the object already
            // had.
            taxCalc.StateDestinationID = null;
            if (taxCalc.StateDestination != null)
            {
                // The state text must name an EnumState member other than None; a blank cell never
                // gets here, because value() gives null.
                if (!Enum.TryParse(taxCalc.StateDestination, true, out EnumState state) || state == EnumState.None)
                    return "Estado do Destinatário inválido";
                taxCalc.StateDestinationID = (int)state;
            }
            if (taxCalc.TaxCfopCode != null)
            {
                // Only the text before the first space is compared, and the comparison is exact,
                // so "5102 Venda" is looked up as "5102".
                var cfop = cfopList.FirstOrDefault(x => x.Code == taxCalc.TaxCfopCode.Split(' ')[0]);
                if (cfop == null)
                    return "CFOP inválido";
                taxCalc.TaxCfopID = cfop.TaxCfopID;
            }
            if (taxCalc.ItemTypeName != null)
            {
                // The type matches by name, ignoring case, or by exact code; ItemTypeCode is kept
                // because ValidateIcmsCst requires it for ICMS modes 2 and 3.
                var itemType = itemTypeList.FirstOrDefault(x => x.Name.Equals(taxCalc.ItemTypeName, StringComparison.CurrentCultureIgnoreCase) || x.Code == taxCalc.ItemTypeName);
                if (itemType == null)
                    return "Tipo de Item inválido";
                taxCalc.ItemTypeID = itemType.TaxItemTypeID;
                taxCalc.ItemTypeCode = itemType.Code;
            }
            if (taxCalc.TaxNcmCode != null)
            {
                // Worked example: "8471.30.12 Máquinas" gives "8471.30.12", which becomes
                // "84713012" after the dots are removed and is then looked up.
                string ncmCode = taxCalc.TaxNcmCode.Split(' ')[0].Replace(".", "");
                var ncm = new DataAccess.Tax.NcmDataAccess(installAttributes, logger).ListByCodeList(new List<string>() { ncmCode }).FirstOrDefault();
                if (ncm == null)
                    return "Código NCM inválido";
                taxCalc.TaxNcmCodeID = ncm.NcmID;
            }
            if (taxCalc.TaxCstName != null)
            {
                // "60 - Cobrado anteriormente" gives 60. The CST must belong to the tribute
                // resolved above, so the same code under another tribute is rejected.
                int? cstCode = RalsaZo.Library.Parser.ToInt32Nullable(taxCalc.TaxCstName.Split(' ')[0]);
                var cst = cstList.FirstOrDefault(x => x.Code == cstCode && x.TaxTributeID == taxCalc.TaxTributeID);
                if (cst == null)
                    return "CST/CSOSN inválido";
                taxCalc.TaxCstID = cst.TaxCstID;
                // TaxCstCode is overwritten with the stored code, so the later checks use the
                // database value rather than the text typed on the sheet.
                taxCalc.TaxCstCode = cst.Code;
            }
            if (taxCalc.ExemptionName != null)
            {
                // The reason matches either by its full text, ignoring case, or by its ReasonCode
                // compared with the first space-separated token.
                var exemption = taxExemption.FirstOrDefault(x => x.Reason.Equals(taxCalc.ExemptionName, StringComparison.CurrentCultureIgnoreCase) || x.ReasonCode.ToString() == taxCalc.ExemptionName.Split(' ')[0]);
                if (exemption == null)
                    return "Motivo da desoneração inválido";
                taxCalc.ExemptionCode = exemption.ReasonCode;
            }
            // Null means every filled name was resolved; blank optional cells leave their IDs
            // unset and are not errors here.
            return null;
        }

        /// <summary>
        /// Queue entry point: every failure is logged and returned as IsSuccess false instead of
        /// being thrown, so the queue sees a response either way.
        /// </summary>
        public QueueProcessResponse BackgroundImportXlsUsingUrlQueue(string queueID, string requestJson)
        {
            QueueProcessResponse response = new QueueProcessResponse();
            try
            {
                // Only ProcessId is read from the request; the validation result itself comes from
                // the cache.
                var requestParsed = JsonHelper.Deserialize<Models.Catalog.BackgroundImportXlsUsingUrl>(requestJson);
                if (requestParsed == null)
                {
                    throw new InvalidOperationException("Deserialize requestJson resultou em BackgroundImportXlsUsingUrl=null");
                }

                // The client comes from this instance's installAttributes, which must be the
                // client that ran the validation, because the cache key includes the client ID.
                response.ResponseMessage = ImportXlsUsingUrl(requestParsed.ProcessId);
                // The summary message is also sent as ResponseUrl.
                response.ResponseUrl = response.ResponseMessage;
                response.IsSuccess = true;

                return response;
            }
            catch (Exception e)
            {
                // The exception message is kept in the response so the queue caller sees the
                // reason without reading the log.
                string errorMsg = string.Format("Erro ao processar Importação de produtos em background -- {0}", e.Message);
                this.logger.WriteError(e, errorMsg, string.Format("QueueID={0}", queueID), System.Reflection.MethodBase.GetCurrentMethod());
                response.IsSuccess = false;
                response.ResponseMessage = errorMsg;

                return response;
            }
        }

        public string ImportXlsUsingUrl(string processId)
        {
            // The key is built exactly as in ValidateImportFileUsingUrl; a ProcessId from another
            // client produces a different key and finds nothing.
            string firstCache = string.Format(CACHE_KEY_VALIDATION, this.installAttributes.ClientId, processId);

            Stopwatch timerTemp = Stopwatch.StartNew();
            ImportTableValidate importValidate;
            try
            {
                // A Redis failure is logged as an expired entry, since the caller cannot tell the
                // two apart; a normal miss comes back as null and is handled below.
                importValidate = RedisHelper.GetCache<ImportTableValidate>(logger, firstCache);
                timerTemp.Stop();
            }
            catch (Exception e)
            {
                this.logger.WriteMessage("Importar itens -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo"
                                , string.Format("ProccessID={0}, CacheKey={1}, MaxCache={2} minutes", processId, firstCache, EXPIRATION_MINUTES_CACHE_VALIDATION)
                                , MethodInfo.GetCurrentMethod()
                                , timerTemp.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro ao recuperar a chave do processo de importação, tente reiniciar o processo", e);
            }

            // The validation returns early on file-level errors without caching, so this null also
            // covers a ProcessId that was never issued.
            if (importValidate == null)
            {
                this.logger.WriteMessage("Importar itens -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo"
                                         , string.Format("ProccessID={0}, CacheKey={1}, MaxCache={2} minutes", processId, firstCache, EXPIRATION_MINUTES_CACHE_VALIDATION)
                                         , MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException("Chave do processo de importação não encontrada tente reiniciar o processo");
            }
          
            // The same ProcessId can be imported again while its entry lives, since the entry is
            // only read here and never removed.
            return this.ImportXls(importValidate);
        }

        /// <summary>
        /// Only Insert and Update rows are written; each row is saved on its own with no
        /// transaction, so a failure midway leaves the earlier rows saved.
        /// </summary>
        public string ImportXls(ImportTableValidate importValidate)
        {
            if (importValidate == null)
            {
                throw new ArgumentNullException("importValidate");
            }

            // An empty list throws here rather than returning a message that says zero rules were
            // imported.
            if (importValidate.TaxCalcListExport == null || importValidate.TaxCalcListExport.Count == 0)
            {
                throw new InvalidOperationException("Não há registros para importar");
            }

            Stopwatch timerTemp = Stopwatch.StartNew();

            DataAccess.Tax.TaxCalcDataAccess taxCalcDataAccess = new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger);
            // Rows are selected by RecordOperation alone; Erros is not read anywhere in this
            // method.
            List<ExportTaxCalc> listToProcess = importValidate.TaxCalcListExport.Where(x => x.RecordOperation == RecordOperations.Insert || x.RecordOperation == RecordOperations.Update).ToList();

            try
            {
                // The timer is restarted so the logged time covers only the writes.
                timerTemp = Stopwatch.StartNew();
                foreach (var itemListExport in listToProcess)
                {
                    if (itemListExport.RecordOperation == RecordOperations.Insert)
                    {
                        // Each row is converted through ConvertTaxCalc and written with its own
                        // call, in the file's order.
                        taxCalcDataAccess.Insert(itemListExport.ConvertTaxCalc());
                    }
                    else if (itemListExport.RecordOperation == RecordOperations.Update)
                    {
                        // Update uses the TaxCalcID read from the sheet, which validation
                        // confirmed existed at that time.
                        taxCalcDataAccess.Update(itemListExport.ConvertTaxCalc());
                    }

                }
                timerTemp.Stop();

                this.logger.WriteMessage("Importar Matriz Fiscal -- importação de Matriz Fiscal concluida", string.Empty, MethodInfo.GetCurrentMethod(), timerTemp.ElapsedMilliseconds);
                // Both counts come from listToProcess, so they report what was written, not the
                // counts stored during validation.
                return string.Format("Importação concluída. {0} Matriz Fiscal(s) incluída(s) e {1} Matriz Fiscal(s) atualizada(s)",
                    listToProcess.Count(x => x.RecordOperation == RecordOperations.Insert),
                    listToProcess.Count(x => x.RecordOperation == RecordOperations.Update)
                    );

            }
            catch (Exception e)
            {
                // The logged time covers the writes made up to the failure.
                this.logger.WriteError(e, string.Format("Importar Matriz Fiscal -- Erro ao atualizar Matriz Fiscal -- {0}", e.Message), null, MethodInfo.GetCurrentMethod(), timerTemp.ElapsedMilliseconds);
                throw new InvalidOperationException(string.Format("Erro ao atualizar Matriz Fiscal -- {0}", e.Message), e);
            }
        }

        private void GetRowValue(FileCollumnTypes FileColumnType, List<FileCollumn> fileColumnsList, DataRow row, out FileCollumn fileColumn, out string rowValue)
        {
            fileColumn = fileColumnsList.FirstOrDefault(a => a.ColumnType == FileColumnType);
            // A column missing from the list throws like a required one; only a column that is
            // configured but not found (ColumnIndex -1) reaches the optional-column path.
            if (fileColumn == null || fileColumn.ColumnIndex == -1)
            {
                if (fileColumn == null || fileColumn.IsRequired)
                {
                    throw new InvalidOperationException(string.Format("Collumn {0} not configured in list", FileColumnType));
                }

                rowValue = null;
                return;
            }

            // A DBNull cell gives an empty string from ToString, and surrounding whitespace is
            // trimmed before the emptiness test.
            rowValue = row[fileColumn.ColumnIndex].ToString().Trim();
            // Blank or whitespace-only cells come back as null, so callers need to test only for
            // null.
            rowValue = (rowValue == "" || string.IsNullOrEmpty(rowValue)) ? null : rowValue;
        }

        /// <summary>
        /// Pairs a target column with the value to show in it; built by ValidationTaxCalc for the
        /// export.
        /// </summary>
        public class ValidateTaxCalc {

            public ValidateTaxCalc(FileCollumnTypes columnName, string value) {
                ColumnName = columnName;
                Value = value;
            }        
            /// <summary>
            /// Both properties have private setters, so a placement cannot change after
            /// ValidationTaxCalc creates it.
            /// </summary>
            public FileCollumnTypes ColumnName { get; private set; }
            public string Value { get; private set; }
            
        }

        /// <summary>
        /// ColumnIndex starts at -1, meaning "not found in the file", until the header is matched.
        /// </summary>
        public class FileCollumn {

            /// <summary>
            /// ListFileColumns uses the defaults for every column: not read-only and required. So
            /// in this code an unmatched column fails the header check rather than reading as null.
            /// </summary>
            public FileCollumn(FileCollumnTypes columnType, string name, bool isReadonly = false, bool isRequired = true) {
                ColumnType = columnType;
                Name = name;
                IsReadonly = isReadonly;
                ColumnIndex = -1;
                IsRequired = isRequired;
            }
            public FileCollumnTypes ColumnType { get; set; }
            public string Name { get; set; }
            public bool IsReadonly { get; set; }
            /// <summary>
            /// Set by ValidateImportFile while headers are matched, and read by GetRowValue for
            /// every cell.
            /// </summary>
            public int ColumnIndex { get; set; }
            /// <summary>
            /// Get-only, so whether a column is required is fixed when it is built.
            /// </summary>
            public bool IsRequired { get; }

        }

        /// <summary>
        /// The order of these values is not the column order of the file; exports use
        /// ListFileColumns and the explicit lists in ExportSheet and ExportCSV.
        /// </summary>
        public enum FileCollumnTypes
        {
            TaxTributeName,
            Name,
            TaxClassName,
            TaxRegimeName,
            ValidateStart,
            ValidateEnd,
            InvoiceModelName,
            StateDestination,
            Item,
            TaxCfopName,
            ItemTypeName,
            ItemName,
            TaxNcmName,
            Aliquote,
            DifalAliquote,
            TaxCstName,
            ActivityCode,
            Cnae,
            IsNotPayer,
            TaxationCode,
            FcpAliquote,
            FixedPrice,
            PricePreviouslyRetained,
            SubstitutionAliquote,
            ModeAliquote,
            TaxIcmsModeName,
            TaxIcmsSTModeName,
            ReductionPercentual,
            BenefitCode,
            IcmsStWithheldPreviously,
            EffectiveReductionPercentual,
            EffectiveTaxAliquote,
            FcpTaxSubstitution,
            SubstituteTax,
            ExemptionAliquote,
            ExemptionName,
            SubstReductionPercentual,
            DeferralAliquote,
            Errors,
            TaxCalcID
        }

        /// <summary>
        /// The state, the NCM id text and the date are passed to the data layer unchanged; it
        /// builds the query.
        /// </summary>
        public List<TaxIBPT> SearchIbptTax(string state, string ncmIds, DateTime? lastUpdateStart = null) {

            return new DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).SearchIbptTax(state, ncmIds, lastUpdateStart);

        }


        /// <summary>
        /// Called once per imported row that resolved all its IDs; it also loads the company's
        /// fiscal configuration on every call, so each row costs one more database read.
        /// </summary>
        public void ValidateIcmsCst(ExportTaxCalc taxCalc, List<TaxExemption> taxExemption, List<TaxCfop> cfopList) {

            // Erros holds a single message and every later check overwrites it, so a row with
            // several faults reports only the last failing check; reorder the checks and the
            // reported message changes.
            if (taxCalc.TaxRegimeID == (int)EnumTaxRegime.LucroPresumido)
            {
                // Only ICMS, PIS and IPI are checked against the regime's CST range.
                if (taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS || taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.PIS || taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.IPI) {

                    // TaxCstCode is nullable, and a lifted comparison with null is false, so a row
                    // without a CST passes both regime checks.
                    if (taxCalc.TaxCstCode >= 101 && taxCalc.TaxCstCode <= 900) {

                        // CST 101 to 900 are rejected here for regime 4.
                        taxCalc.Erros = "CST incompativel com sua regra fiscal, apenas CST de 00 a 90 são compartiveis com Lucro presumido";
                    }
                }

            }

            // A row has one regime, so at most one of the two regime blocks can set a message.
            if (taxCalc.TaxRegimeID == (int)EnumTaxRegime.SimplesNacional)
            {
                if (taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS || taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.PIS || taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.IPI)
                {

                    // CST 0 to 90 are rejected for regime 1.
                    if (taxCalc.TaxCstCode >= 0 && taxCalc.TaxCstCode <= 90)
                    {

                        taxCalc.Erros = "CST incompativel com sua regra fiscal, apenas CST de 101 a 900 são compartiveis com Simples Nacional";
                    }
                }

            }

            //seleciona a configuração fiscal da empresa
            var companyConfigurationFiscal = new DataAccess.Configuration.CompanyConfigurationDataAccess(installAttributes, logger).Get();

            //validação simulatenea de campos que ativam o campo fixo
            int[] modeStIcms = new int[] { 2, 3 };
            bool CheckModeIcms = false;
            // TaxIcmsModeID 2 or 3 makes FixedPrice and ItemTypeCode mandatory; CheckModeIcms
            // becomes true only when both are present, and later checks rely on it to accept a
            // FixedPrice value.
            bool fixedPriceIsValid = modeStIcms.Count(x => x == taxCalc.TaxIcmsModeID) > 0;
            if (fixedPriceIsValid)
            {
                
                // FixedPrice here may come from the IcmsStWithheldPreviously column, because
                // import merges the two.
                if (taxCalc.FixedPrice == null)
                {
                    taxCalc.Erros = "Preço Fixo | Tabela | Pauta é obrigatório para está CST";
                }
                else if (taxCalc.ItemTypeCode == null)
                {
                    taxCalc.Erros = "Tipo de item é obrigatório";
                }
                else
                {
                    CheckModeIcms = true;
                }
            }

            //simula se tem canpo difal
            bool difalInstallValidation = (taxCalc.TaxCstCode == 60 || taxCalc.TaxCstCode == 500) && taxCalc.StateDestinationID != null
                && taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe && taxCalc.TaxCstCode != null && taxCalc.NotPayer == true && companyConfigurationFiscal.DefaultFatState != taxCalc.StateDestination;

            // The line above makes difalInstallValidation true for CST 60 or 500 on NF-e for a
            // non-payer whose destination text differs from DefaultFatState. For example, CST 60,
            // NotPayer true, "RJ" and a company in "SP" give true.
            bool validationCst90Nf1 = taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe && taxCalc.TaxCstCode == 90 && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS;

            //simula se tem canpo substituição
            bool validationSubst = taxCalc.TaxTributeID != 7 && taxCalc.TaxTributeID != 8;

            // validationSubst is false only for TaxTributeID 7 or 8, so this block runs only for
            // those two tributes.
            if (!validationSubst) {
                if (taxCalc.SubstitutionAliquote != null && (validationCst90Nf1 || difalInstallValidation))
                {
                    taxCalc.Erros = "Alíquota Substituição não se aplica para está configuração fiscal";
                }
            }            

            //simula se tem campo modalidade b cálculo
            bool validationIcmsTaxable = taxCalc.TaxCstCode == 10 || taxCalc.TaxCstCode == 20 || taxCalc.TaxCstCode == 51 ||
            taxCalc.TaxCstCode == 0 || taxCalc.TaxCstCode == 900 || taxCalc.TaxCstCode == 70;

            //simula se tem campo modalidade b cálculo substituição
            bool validationIcmsSubstTaxable = (taxCalc.TaxCstCode == 10 || taxCalc.TaxCstCode == 30 || taxCalc.TaxCstCode == 60 ||
            taxCalc.TaxCstCode == 70 || taxCalc.TaxCstCode == 201 ||
            taxCalc.TaxCstCode == 202 || taxCalc.TaxCstCode == 203 || taxCalc.TaxCstCode == 500);

            // True when the CST is not in the taxable list, or is 51, when the ICMS mode did not
            // pass the fixed-price check, and when the tribute is neither 7 nor 8.
            bool validationModeAliquote = (!validationIcmsTaxable || taxCalc.TaxCstCode == 51) && !CheckModeIcms && validationSubst;

            // validationModeAliquote is false whenever validationSubst is false, so the test here
            // is: ST mode not 5, tribute 7 or 8, and ICMS mode 2 or 3.
            if (taxCalc.TaxIcmsSTModeID != 5 && !validationSubst && fixedPriceIsValid && !validationModeAliquote)
            {
                if (taxCalc.ModeAliquote != null)
                {
                    taxCalc.Erros = "Alíquota Modalidade (IVA | MVA) não se aplica para está configuração fiscal";
                }
            }

            //difal valor
            bool achiveDifal = false;
            // achiveDifal depends on the company configuration, not on the row: it is true only
            // for tributes 6 to 9 when the default billing state is DF.
            if ((taxCalc.TaxTributeID == 6 || taxCalc.TaxTributeID == 7 || taxCalc.TaxTributeID == 8 || taxCalc.TaxTributeID == 9) && companyConfigurationFiscal.DefaultFatState == "DF")
            {
                achiveDifal = true;
            }
             // Entered for tribute 6 on NF-e when the billing state is DF, or on NFS-e whatever
             // the state.
             if (taxCalc.TaxTributeID == 6 &&
                ((taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe && companyConfigurationFiscal.DefaultFatState == "DF") || taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFSe))
            {

                // Trace: tribute 6, NFS-e, DF requires both codes; tribute 6, NFS-e, any other
                // state takes the else branch, where either code is an error.
                if (achiveDifal && taxCalc.TaxTributeID == 6) {
                    if (string.IsNullOrEmpty(taxCalc.ActivityCode) || string.IsNullOrEmpty(taxCalc.TaxationCode)) {
                        // If both codes are missing, the activity code message is the one
                        // reported.
                        taxCalc.Erros = string.IsNullOrEmpty(taxCalc.ActivityCode) ? "Código da Atividade/Item Lista Serviço é obrigatório" : "Código de Tributação é obrigatório";
                     }
                }
                else {
                        if (!string.IsNullOrEmpty(taxCalc.ActivityCode) ||   !string.IsNullOrEmpty(taxCalc.TaxationCode))
                        {
                            // This Cnae message is always replaced by the next assignment, so a
                            // row in this branch reports the activity or taxation code message
                            // instead.
                            if (!string.IsNullOrEmpty(taxCalc.Cnae)) {
                                taxCalc.Erros = "Cnae não se aplica para essa configuração fiscal";
                            }
                            taxCalc.Erros = !string.IsNullOrEmpty(taxCalc.ActivityCode) ? "Código da Atividade/Item Lista Serviço não se aplica para essa configuração fiscal" : "Código de Tributação não se aplica para essa configuração fiscal";
                        }

                }

            }
           
            //simulação do campo cst já que ele é variavel no excel e nós temos somente o int no formulario
            bool validateTaxCstExemption = (taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe || taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFCe) && ((taxCalc.TaxCstCode == 90 || taxCalc.TaxCstCode == 500) && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS);
            // validateTaxCst is false when the row had no CST text, so the first way to require
            // the ICMS base mode is closed.
            bool validateTaxCst = taxCalc.TaxCstID != null;
            int[] listWithExemption  = {0, 20, 70, 10};
            // The ICMS base mode is required for tribute 1 on model 1 with CST 0, 10, 20 or 70, or
            // for any taxable CST that is neither the exemption case nor CST 90 on model 1;
            // otherwise a value given for it is an error.
            bool showFieldValueIcmsTaxbasisModel = validateTaxCst && (taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe) && (taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS) && listWithExemption.Count(x => x == taxCalc.TaxCstCode) > 0 ;
             // The second way needs a taxable CST, ICMS, and neither the exemption case nor CST 90
             // on NF-e.
             if (!showFieldValueIcmsTaxbasisModel)
            {
                if (validationIcmsTaxable && !validateTaxCstExemption && !validationCst90Nf1 && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS)
                {
                    showFieldValueIcmsTaxbasisModel = true;
                }
            }
            
            //simulação do campo cst já que ele é variavel no excel e nós temos somente o int no formulario
            if (showFieldValueIcmsTaxbasisModel && !difalInstallValidation)
            {
                
                // For Insert rows TaxIcmsModeID keeps the default it was given in
                // ValidateImportFile, so this requirement is decided by that default.
                if (taxCalc.TaxIcmsModeID == null)
                {
                    taxCalc.Erros = String.Format("Modalidade de Determinação da BC do ICMS é obrigatório para CST {0}", taxCalc.TaxCstCode); 
                }
            }
            else
            {
                // When the field is not required, any value present is rejected, including one
                // copied from the stored rule on an Update.
                if (taxCalc.TaxIcmsModeID != null)
                {
                    taxCalc.Erros = String.Format("Modalidade de Determinação da BC do ICMS não faz parte da CST {0}",taxCalc.TaxCstCode); 
                }
            }

            List<int> listValidationToIcmsStTaxbasisModel = new List<int>() { 20, 30, 51, 70, 201, 202, 900 };
            // Operator precedence groups this as (CST in list) OR (CST 10 AND ST mode > 0); a null
            // ST mode makes the comparison false.
            bool validationToIcmsStTaxValue = listValidationToIcmsStTaxbasisModel.Count(x => x == taxCalc.TaxCstCode) > 0 ||
            taxCalc.TaxCstCode == 10 && taxCalc.TaxIcmsSTModeID > 0;

           //determina se o campo ReductionPercentual é valido
            if (taxCalc.ReductionPercentual != null && !(validationToIcmsStTaxValue && validationSubst && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS))
            {

                // The reduction is accepted only for ICMS, tributes other than 7 and 8, and a CST
                // that passes the ST list test.
                taxCalc.Erros = "Percentual de Redução da Base de Cálculo não se aplica para está configuração fiscal";
                
            }

            //simulação do campo cst já que ele é variavel no excel e nós temos somente o int no formulario
            if (validationIcmsSubstTaxable && !validateTaxCstExemption && !validationCst90Nf1 && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS && !difalInstallValidation)
            {
                // Required only when the CST allows ST, it is ICMS, and none of the exemption, CST
                // 90 on NF-e and DIFAL cases applies.
                if (taxCalc.TaxIcmsSTModeID == null)
                {
                    taxCalc.Erros = String.Format("Modalidade de Determinação da BC do ICMS ST é obrigatório para CST {0}", taxCalc.TaxCstCode);
                }
            }
            else
            {
                if (taxCalc.TaxIcmsSTModeID != null)
                {
                    taxCalc.Erros = String.Format("Modalidade de Determinação da BC do ICMS ST não faz parte da CST {0}", taxCalc.TaxCstCode);
                }
            }

            // The ST reduction is accepted only for ICMS on NF-e with CST 70; any other row with a
            // value fails.
            if (!(taxCalc.TaxCstCode == 70 && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS && taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe)) {

                if (taxCalc.SubstReductionPercentual != null)
                {
                    taxCalc.Erros = "Percentual de Redução da BC do ICMS ST não se aplica para está configuração fiscal";
                }
            }

            //Diferimeno só aplica CST 051
            if (taxCalc.TaxCstCode != 51)
            {
                // A null CST is also not 51, so a deferral value on a row without a CST is
                // rejected.
                if (taxCalc.DeferralAliquote != null)
                {
                    taxCalc.Erros = "Percentual de Diferimento não se aplica para está configuração fiscal";
                }
            }

            //Campo Alíquota Substituição
            if (!validationCst90Nf1 && !difalInstallValidation) {
                // The message names "Alíquota interna" because, after import, SubstitutionAliquote
                // may have come from that column.
                if (taxCalc.SubstitutionAliquote  != null && !validationSubst)
                {
                    taxCalc.Erros = "Alíquota interna não se aplica para está configuração fiscal";
                }
            }


            //Campo Código Motivo da Desoneração
            //TaxExemption remove repetidos
            List<string> allowedCSTsExemptionList = new List<string>();
            // The result is a list of distinct TaxCstCode strings taken from the exemption table.
            taxExemption.ForEach(i => { if (allowedCSTsExemptionList.IndexOf(i.TaxCstCode) == -1) { allowedCSTsExemptionList.Add(i.TaxCstCode); } });
            // The CST is compared as text, so code 20 must appear in that list as "20".
            if ((taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS) && allowedCSTsExemptionList.Count(x => x == taxCalc.TaxCstCode.ToString()) > 0)
            {
               
                // When exemption applies, the rate is checked first, so a row missing both reports
                // only the rate.
                if (taxCalc.ExemptionAliquote == null)
                {
                    taxCalc.Erros = "Alíquota de ICMS Desonerado é obrigatório";
                }
                else if (taxCalc.ExemptionCode == null)
                {
                    taxCalc.Erros = "Motivo de Desoneração de ICMS é obrigatório";
                }
            }
            else if (taxCalc.ExemptionAliquote != null)
            {
                
                // Outside the exemption case, a rate is reported before a reason code; only one of
                // the two messages is set.
                taxCalc.Erros = "Alíquota de ICMS Desonerado não se aplica para está configuração fiscal";
            }
            else if (taxCalc.ExemptionCode != null)
            {
                
                taxCalc.Erros = "Motivo de Desoneração de ICMS não se aplica para está configuração fiscal";
            }

            // CSTs that allow the FCP percentage on NF-e.
            int[] listValidationToFCP ={ 20,30,40,41,50,60,70,51,90,201,202,500,900 };
            // The shorter list used for NFC-e.
            int[] listValidationToOnlyNF2FCP ={ 20,40,41,60,201,202,500,900 };

            int[] listValidationNotRecolhe = { 3, 7, 8, 9 };
            // Only tributes 3, 7, 8 and 9 under a DF billing state count as not collected; tribute
            // 6 with DF is left out on purpose of this list.
            bool validationNotRecolhe = achiveDifal && listValidationNotRecolhe.Count(x => x == taxCalc.TaxTributeID) > 0;

            //Erros Validation to Aliquote SubstituteTax
            if (!validateTaxCstExemption || difalInstallValidation)
            {
                // The else-if chain reports only the first filled field, in this order: substitute
                // tax, retained base, fixed price without CheckModeIcms, FCP, effective rate.
                if (taxCalc.SubstituteTax != null) {
                    taxCalc.Erros = "Valor do ICMS próprio do substituto não se aplica para está configuração fiscal";
                }else if (taxCalc.PricePreviouslyRetained != null) {
                    taxCalc.Erros = " Valor da BC do ICMS ST retido anteriormente não se aplica para está configuração fiscal";
                }
                else if (taxCalc.FixedPrice != null && CheckModeIcms == false)
                {
                    taxCalc.Erros = "Valor do ICMS ST retido anteriormente não se aplica para está configuração fiscal";
                }
                else if ((validateTaxCstExemption || validationNotRecolhe) && !difalInstallValidation && taxCalc.FcpAliquote != 0 && taxCalc.FcpAliquote != null)
                {
                    // With the outer test, this branch is reached only when the exemption case is
                    // false, validationNotRecolhe is true and there is no DIFAL case. An FCP of
                    // exactly 0 is accepted.
                    taxCalc.Erros = "Percentual de FCP retido anteriormente por substituição tributária não se aplica para está configuração fiscal";
                }
                else if (taxCalc.EffectiveTaxAliquote != null)
                {
                    taxCalc.Erros = "Alíquota do ICMS efetiva não se aplica para está configuração fiscal";
                }
            }
            
            //Campo Percentual para fcp Aliquote
            var validateQuery30_31_40_41_50_NF2 = (taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe && listValidationToFCP.Count(x => x == taxCalc.TaxCstCode) > 0) || (taxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFCe && listValidationToOnlyNF2FCP.Count(x => x == taxCalc.TaxCstCode) > 0);
            
            // Entered when neither the exemption case nor validationNotRecolhe applies, or for
            // ICMS whose model and CST are in the FCP lists, or in the DIFAL case.
            if (!(validateTaxCstExemption || validationNotRecolhe) || (validateQuery30_31_40_41_50_NF2 && taxCalc.TaxTributeID == (int)Models.Fiscal.TaxTribute.ICMS) || difalInstallValidation)
            {
                // This fails only in the DIFAL case without exemption or validationNotRecolhe. For
                // example, CST 60, non-payer, "RJ" against "SP" skips the FCP check, so a non-zero
                // FCP is accepted there.
                if (validateTaxCstExemption || validationNotRecolhe || !difalInstallValidation)
                {
                    if (taxCalc.FcpAliquote != 0 && taxCalc.FcpAliquote != null)
                    {
                        taxCalc.Erros = "Percentual para FCP não se aplica para está configuração fiscal";
                        // The return skips only the benefit code check below, so a row reports the
                        // FCP message instead of that one.
                        return;
                    }
                }

                // A benefit code is rejected only in the DIFAL case when the model and CST are not
                // in the FCP lists.
                if (!validateQuery30_31_40_41_50_NF2 && difalInstallValidation && !String.IsNullOrEmpty(taxCalc.BenefitCode))
                {
                    taxCalc.Erros = "Código de Benefício Fiscal não se aplica para está configuração fiscal";
                }
            }
            
            
        }

        public T GetValueOrDefault<T>(T value, T valueDefault)
        {
            // This throws InvalidCastException unless T is int, boxed or not, because unboxing
            // needs the exact type; for an int, 0 is taken as "no value" and valueDefault is
            // returned.
            if ((int)(object)value == 0)
            {
                return valueDefault;
            }
            return value;
        }

        /// <summary>
        /// ResolveImportIDs uses this on the regime text before Enum.TryParse. The result depends
        /// on what the library call keeps, followed by the removal of every space.
        /// </summary>
        public String RemoveSpecialCharactersAndSpacing(String taxCalcString)
        {
            if(String.IsNullOrEmpty(taxCalcString)) { 
                return taxCalcString;
            }
            // Null or empty input is returned as it is, before the library call; all spaces are
            // removed after the special characters.
            return RalsaZo.Library.Text.RemoveSpecialCharacters(taxCalcString, false, true, false, false, "")?.Replace(" ", "");
        }

        /// <summary>
        /// The whole list goes to the data layer in one call; no check is made here.
        /// </summary>
        public void UpdateMultipleTaxCalcSimple(List<TaxCalcSimple> listTaxCalcSimple) {
            new RalsaZo.DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).UpdateMultipleTaxCalcSimple(listTaxCalcSimple);
        }


    }
}
