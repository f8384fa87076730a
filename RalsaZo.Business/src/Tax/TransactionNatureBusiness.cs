/*
 * Business layer for transaction natures, their CFOP rules and CFOP item rules, passing requests
 * to TransactionNatureDataAccess and exporting filtered records as a spreadsheet. Every method
 * builds a fresh data-access object from the two fields set in the constructor, so no other state
 * is kept between calls. Save is the one method that coordinates several steps: the parent is
 * inserted before its child rules so they can take the new ID, and an existing parent is updated
 * last. Single-rule methods stamp the installation's ClientId on new records before storing them.
 */
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace RalsaZo.Business.Tax
{
    public class TransactionNatureBusiness
    {
        /// <summary>
        /// Supplies ClientId, which is written as InstallID on new CFOP rules and CFOP items, and
        /// is handed to every data-access object this class creates.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TransactionNatureBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Builds the workbook in memory and returns its bytes; the filter arguments are passed
        /// unchanged to the data-access Export query, and a null filter is forwarded as null.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, 
            string searchTerm = null, 
            string code = null, 
            string description = null,
            int? operationTypeID = null,
            bool? isActive = null)
        {
            // Starts as an HSSF (.xls) workbook and is replaced by an XSSF (.xlsx) workbook only
            // when Xlsx is requested, so any other file type yields the legacy format.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
            }
            var Sheet = wb.CreateSheet("Plan 1");
            int row_index = 0;
            // Row 0 is the header row; data rows start at index 1 because row_index is incremented
            // before each new row is created.
            IRow row = Sheet.CreateRow(row_index);

            IFont hfont = wb.CreateFont();
            hfont.FontHeightInPoints = 12;
            hfont.FontName = "Arial";
            hfont.IsBold = true;

            ICellStyle styleheader = wb.CreateCellStyle();
            styleheader.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleheader.FillPattern = FillPattern.SolidForeground;
            styleheader.Alignment = HorizontalAlignment.Center;
            styleheader.SetFont(hfont);

            // Header order here must match the cell indexes 0 to 3 filled in the data loop, and
            // the count of this list also sets how many columns are auto-sized.
            List<ExportColumnInfo> exportColumnInfoList = new List<ExportColumnInfo>();
            exportColumnInfoList.Add(new ExportColumnInfo() { Name = "Código" });
            exportColumnInfoList.Add(new ExportColumnInfo() { Name = "Nome" });
            exportColumnInfoList.Add(new ExportColumnInfo() { Name = "Tipo da Operação" });
            exportColumnInfoList.Add(new ExportColumnInfo() { Name = "Ativo" });

            for (int i = 0; i < exportColumnInfoList.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(exportColumnInfoList[i].Name);
                cell.CellStyle = styleheader;
            }

            TransactionNatureDataAccess transactionnatureDataAccess = new TransactionNatureDataAccess(installAttributes, logger);
            List<TransactionNatureExport> transactionnatureExportList = transactionnatureDataAccess.Export(searchTerm, code, description, operationTypeID, isActive);
            foreach (var transactionnatureExport in transactionnatureExportList)
            {
                row_index += 1;
                row = Sheet.CreateRow(row_index);
                row.CreateCell(0).SetCellValue(transactionnatureExport.Code);
                row.CreateCell(1).SetCellValue(transactionnatureExport.Description);
                row.CreateCell(2).SetCellValue(transactionnatureExport.OperationType);
                row.CreateCell(3).SetCellValue(transactionnatureExport.ActiveValue);
            }

            // Pads the sheet with filler rows until index 20 exists, giving at least 21 rows
            // including the header. With 3 records row_index ends at 3, so rows 4 to 20 are added,
            // which is 17 filler rows; with 20 or more records none are added. Only columns 0 and
            // 1 get a space.
            while (row_index < 20)
            {
                row_index += 1;
                row = Sheet.CreateRow(row_index);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Runs after all rows are written so the widths fit both the headers and the data.
            for (int i = 0; i < exportColumnInfoList.Count; i++)
            {
                Sheet.AutoSizeColumn(i);
            }

            // The workbook is written to a memory stream and copied out with ToArray, so the
            // returned array is still valid after the stream is disposed.
            using (var exportData = new MemoryStream())
            {
                wb.Write(exportData);
                return exportData.ToArray();
            }
        }

        public TransactionNature Get(int transactionNatureID)
        {
            TransactionNatureDataAccess transactionnatureDataAccess = new TransactionNatureDataAccess(installAttributes, logger);
            var transactionNature = transactionnatureDataAccess.Get(transactionNatureID);
            return transactionNature;
        }

        /// <summary>
        /// Defaults to the first page of 20 rows; the name and description filters are both
        /// forwarded to the data layer.
        /// </summary>
        public PagedList<TransactionNature> GetPagedList(
            int page = 1,
            int pageSize = 20, 
            string code = null,
            string name = null,
            string description = null,
            int? operationTypeID = null,
            bool? isActive = null)
        {
            TransactionNatureDataAccess transactionnatureDataAccess = new TransactionNatureDataAccess(installAttributes, logger);
            return transactionnatureDataAccess.GetPagedList(page, pageSize, code, name, description, operationTypeID, isActive);
        }

        public PagedList<TransactionNatureCfopItem> GetCfopItemPagedList(
            int transactionNatureId,
            int page = 1,
            int pageSize = 20)
        {
            return new TransactionNatureDataAccess(installAttributes, this.logger)
                .GetCfopItemPagedList(transactionNatureId, page, pageSize);
        }

        /// <summary>
        /// An ID of zero marks a new transaction nature. It is inserted first, and the generated ID
        /// is written back onto the object so the child rules below can reference it. For an
        /// existing record the children are stored first and Update runs last. changeStatus goes to
        /// Insert or Update, never both. The same object is returned with any new IDs filled in.
        /// </summary>
        public TransactionNature Save(TransactionNature transactionNature, bool? changeStatus)
        {
            TransactionNatureDataAccess transactionnatureDataAccess = new TransactionNatureDataAccess(installAttributes, logger);
            var add = false;
            if (transactionNature.TransactionNatureID == 0)
            {
                add = true;
                transactionNature.TransactionNatureID = transactionnatureDataAccess.Insert(transactionNature, changeStatus);
                var pa = JsonConvert.SerializeObject(transactionNature);
                var pa1 = JsonConvert.SerializeObject(changeStatus);
            }
            
            if (transactionNature.CfopList != null)
            {
                foreach (var transactionNatureCfop in transactionNature.CfopList)
                {
                    // CFOP rules keep an InstallID they already carry and get ClientId only when
                    // it is zero.
                    if (transactionNatureCfop.InstallID == 0)
                    {
                        transactionNatureCfop.InstallID = this.installAttributes.ClientId;
                    }

                    // A CFOP rule whose TransactionNatureCfopID is still zero has not been stored yet;
                    // it takes the parent's ID and is added. Rules that already carry an ID are
                    // left as they are, so a rule is never added twice on a repeated save.
                    if (transactionNatureCfop.TransactionNatureCfopID == 0)
                    {
                        transactionNatureCfop.TransactionNatureID = transactionNature.TransactionNatureID;
                        transactionNatureCfop.TransactionNatureCfopID = transactionnatureDataAccess.CfopAdd(transactionNatureCfop);
                    }
                }
            }

            if (transactionNature.CfopItemList != null)
            {
                foreach (var transactionNatureCfopItem in transactionNature.CfopItemList)
                {
                    // Only items with a zero ID are added; they always get ClientId and the parent
                    // ID, which overwrites any values they had before. Items with an ID are not
                    // touched here.
                    if (transactionNatureCfopItem.TransactionNatureCfopItemID == 0)
                    {
                        transactionNatureCfopItem.InstallID = this.installAttributes.ClientId;
                        transactionNatureCfopItem.TransactionNatureID = transactionNature.TransactionNatureID;
                        transactionNatureCfopItem.TransactionNatureCfopItemID = transactionnatureDataAccess.CfopItemAdd(transactionNatureCfopItem);
                    }
                }
            }

            // A record inserted in this call skips Update, since Insert already received the same
            // data and changeStatus.
            if (!add)
            {
                transactionnatureDataAccess.Update(transactionNature, changeStatus);
            }

            return transactionNature;
        }

        public void Delete(int transactionNatureID)
        {
            TransactionNatureDataAccess transactionnatureDataAccess = new TransactionNatureDataAccess(installAttributes, this.logger);
            transactionnatureDataAccess.Delete(transactionNatureID);
        }

        /// <summary>
        /// Overwrites InstallID with ClientId and stores the generated ID on the given rule, which
        /// is then returned.
        /// </summary>
        public TransactionNatureCfop CfopAdd(TransactionNatureCfop transactionNatureCfop)
        {
            transactionNatureCfop.InstallID = this.installAttributes.ClientId;
            transactionNatureCfop.TransactionNatureCfopID = new TransactionNatureDataAccess(installAttributes, logger).CfopAdd(transactionNatureCfop);
            return transactionNatureCfop;
        }

        /// <summary>
        /// Returns the same instance it received; no value from the data layer is copied back onto
        /// it.
        /// </summary>
        public TransactionNatureCfop CfopEdit(TransactionNatureCfop transactionNatureCfop)
        {
            var result = transactionNatureCfop;
            new TransactionNatureDataAccess(installAttributes, logger).CfopEdit(transactionNatureCfop);
            return result;
        }

        public int CfopDelete(int transactionNatureTaxCfopId)
        {
            return new TransactionNatureDataAccess(installAttributes, logger).CfopDelete(transactionNatureTaxCfopId);
        }

        /// <summary>
        /// Stamps ClientId, stores the new ID, then copies ItemID from the attached Item, so the
        /// Item property must be set before this call.
        /// </summary>
        public TransactionNatureCfopItem CfopItemAdd(TransactionNatureCfopItem transactionNatureCfopItem)
        {
            transactionNatureCfopItem.InstallID = this.installAttributes.ClientId;
            transactionNatureCfopItem.TransactionNatureCfopItemID = new TransactionNatureDataAccess(installAttributes, logger).CfopItemAdd(transactionNatureCfopItem);
            transactionNatureCfopItem.ItemID = transactionNatureCfopItem.Item.ItemID;
            return transactionNatureCfopItem;
        }

        public TransactionNatureCfopItem CfopItemEdit(TransactionNatureCfopItem transactionNatureCfopItem)
        {
            // The value returned by the data layer's edit is written into
            // TransactionNatureCfopItemID, so the returned object carries whatever ID that call
            // reports.
            transactionNatureCfopItem.TransactionNatureCfopItemID = new TransactionNatureDataAccess(installAttributes, logger).CfopItemEdit(transactionNatureCfopItem);
            return transactionNatureCfopItem;
        }

        public void CfopItemDelete(int transactionNatureTaxCfopItemId)
        {
            new TransactionNatureDataAccess(installAttributes, logger).CfopItemDelete(transactionNatureTaxCfopItemId);
        }

        /// <summary>
        /// True when the data layer returns a count greater than zero for this item; a result of
        /// zero or less gives false.
        /// </summary>
        public bool CfopItemExists(TransactionNatureCfopItem cfopItem)
        {
            return new TransactionNatureDataAccess(installAttributes, logger).CfopItemExists(cfopItem) > 0;
        }

        /// <summary>
        /// Returns the data layer's unfiltered and unpaged list of transaction natures.
        /// </summary>
        public List<TransactionNature> List()
        {
            TransactionNatureDataAccess transactionNatureDataAccess = new TransactionNatureDataAccess(installAttributes, logger);
            return transactionNatureDataAccess.List();
        }

        public List<TransactionNatureCfopItem> GetCfopItemList()
        {
            TransactionNatureDataAccess transactionNatureDataAccess = new TransactionNatureDataAccess(installAttributes, logger);
            return transactionNatureDataAccess.GetCfopItemList();
        }
    }
}
