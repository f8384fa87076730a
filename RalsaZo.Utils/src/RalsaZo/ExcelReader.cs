/*
 * Loads an Excel workbook from a stream through NPOI and turns its sheets into DataTables. Column
 * names come from each sheet's first row, and later rows become data rows whose cells are
 * converted to trimmed text, booleans, date text or DBNull. Read2 and FileToStream convert only
 * the first sheet, while ReadAllSheets returns one table per sheet in a DataSet. Rows left blank
 * after conversion are filtered out before each table is returned.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace RalsaZo
{
    public static class ExcelReader
    {
        #region NPOI
        public static DataTable Read2(Stream stream, bool isStreamFromS3 = false, bool validadDate = true)
        {
            var workbook = CreateWorkbook(stream);
            var sheet = workbook.GetSheetAt(0);
            return SheetToDataTable(sheet, validadDate);
        }
        public static DataSet ReadAllSheets(Stream stream)
        {
            var workbook = CreateWorkbook(stream);
            var dataSet = new DataSet();
            for (int sheetIndex = 0; sheetIndex < workbook.NumberOfSheets; sheetIndex++)
            {
                var sheet = workbook.GetSheetAt(sheetIndex);
                dataSet.Tables.Add(SheetToDataTable(sheet));
            }
            return dataSet;
        }

        /// <summary>
        /// The stream is closed as soon as Read2 returns, and the returned table keeps its own
        /// copies of the cell values.
        /// </summary>
        public static DataTable FileToStream(string filePath)
        {
            using (Stream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
             return ExcelReader.Read2(fileStream);
            }

        }
        /// <summary>
        /// A sheet without a first row yields an empty table with no columns.
        /// </summary>
        static DataTable SheetToDataTable(ISheet sheet, bool validadDate = true)
        {
            var dataTable = new DataTable(sheet.SheetName);
            var duplitedHead = new HashSet<string>();

            var headerRow = sheet.GetRow(0);
            if (headerRow == null)
                return dataTable;
            foreach (ICell headerCell in headerRow)
            {
                // Repeated header texts get underscores until they are unique, so three "Name"
                // headers become "Name", "Name_" and "Name__"; otherwise Columns.Add would reject
                // the duplicate.
                var headText = headerCell.ToString().Trim();
                while (duplitedHead.Contains(headText)) headText += "_";

                duplitedHead.Add(headText);
                dataTable.Columns.Add(headText);
            }

            var count = 0;
            foreach (IRow row in sheet)
            {
                // Sheet enumeration yields only rows that exist, so the first row it yields is the
                // header row read above.
                if (count++ == 0)//PulaCabecalho
                    continue;

                var dataRow = dataTable.NewRow();
                foreach (ICell cell in row.Cells)
                {
                    // Cells to the right of the last header column have no column to hold them and
                    // are dropped.
                    if (cell.ColumnIndex >= dataTable.Columns.Count)
                        continue;
                    dataRow[cell.ColumnIndex] = GetCellValue(cell, validadDate);
                }
                dataTable.Rows.Add(dataRow);
            }

            // A row is removed when every field is DBNull, whitespace-only text or the text null
            // in any letter case, such as a row holding "" and "NULL".
            var rowsNotNull = dataTable.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull || string.IsNullOrWhiteSpace(field as string) || (field.ToString().Trim().ToLower() == "null"))).ToList();

            // CopyToDataTable throws on an empty sequence, so when no row survives, the unfiltered
            // table is returned.
            if (rowsNotNull.Count > 0)
            {
                return rowsNotNull.CopyToDataTable();
            }

            return dataTable;
        }

        static IWorkbook CreateWorkbook(Stream stream)
        {
            //Utiliza o CreateWorkbookfrom stream
            IWorkbook workbook = null;
            //ImportOption.SheetContentOnly -> Importa apenas o conteúdo das planilhas (textos e fórmulas)
            try
            {
                // If loading only the sheet content throws, the exception is swallowed and the
                // workbook is loaded again below with default options, whose exceptions propagate.
                workbook = WorkbookFactory.Create(stream, ImportOption.SheetContentOnly);
            }
            catch (Exception)
            {
                //Caso ocora erro, ele tenta abrir o arquivo normalmente
            }
            if (workbook == null)
            {
                workbook = WorkbookFactory.Create(stream);
            }

            return workbook;
        }

        static object GetCellValue(ICell cell, bool validadDate = true)
        {
            object result = null;
            switch (cell.CellType)
            {
                case CellType.Boolean:
                    result = cell.BooleanCellValue;
                    break;
                case CellType.Blank:
                    result = DBNull.Value;
                    break;
                case CellType.String:
                    result = cell.StringCellValue.Trim();
                    break;
                case CellType.Formula:
                    // Formulas yielding a boolean keep it, error results become DBNull, and any
                    // other non-numeric result is read as text.
                    if(cell.CachedFormulaResultType == CellType.Numeric)
                    {
                        // The number is converted with the current culture and no format, so 1.5
                        // may become "1.5" or "1,5".
                        result = cell.NumericCellValue.ToString().Trim();
                    }
                    else if (cell.CachedFormulaResultType == CellType.Boolean)
                    {
                        result = cell.BooleanCellValue;
                    }
                    else if (cell.CachedFormulaResultType == CellType.Error)
                    {
                        result = DBNull.Value;
                    }
                    else
                    {
                        result = cell.StringCellValue.Trim();
                    }
                    break;
                case CellType.Numeric:
                    // IsDateFormatted judges by value range only, not by the cell format; with
                    // validadDate false every numeric cell stays number text.
                    if (validadDate && ExcelReader.IsDateFormatted(cell))
                    {
                        result = cell.DateCellValue?.ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        result = cell.NumericCellValue.ToString().Trim();
                    }
                    break;
                default:
                    result = cell.StringCellValue.Trim();
                    break;
            }
            return result;
        }

        static bool IsDateFormatted(ICell cell)
        {
            try
            {
                // A value counts as a date when it lies strictly between the serial of the fixed
                // lower bound and the serial one year from now, so a plain quantity such as 30000
                // comes out as a date while 500 stays "500".
                return cell.NumericCellValue > (DateUtil.GetExcelDate(new DateTime(1971, 1, 1))) && cell.NumericCellValue < (DateUtil.GetExcelDate(DateTime.Now.AddYears(1))) && DateUtil.IsValidExcelDate(cell.NumericCellValue);
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
