/*
 * Loads the current worksheet of an xlsx stream with NanoXLSX into a DataTable. The first row's
 * non-empty texts become column names, and the following rows become data. Row boundaries are
 * found while walking the cells in order, and values are converted to text, booleans or DBNull.
 * Rows whose fields are all blank are dropped from the returned copy.
 */
using NanoXLSX;
using System;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;

namespace RalsaZo
{
    public class XlsxReader
    {
        public static DataTable Read(Stream stream)
        {
            Worksheet sheet = Workbook.Load(stream).CurrentWorksheet;
            var result = new DataTable(sheet.SheetName);

            int countline = 0;
            int countColumn = 0;
            DataRow dr = null;

            foreach (var cell in sheet.Cells)
            {
                // A new row starts only when the cell for the next A address arrives, so every row
                // needs a column-A cell and cells must come row by row.
                if (cell.Key == $"A{countline + 1}")
                {
                    countline++;
                    countColumn = -1;
                    // From the third row on, the previous data row is stored before a new one
                    // starts, and the loop below stores the last row.
                    if (countline > 2 && dr != null)
                    {
                        result.Rows.Add(dr);
                    }

                    if (countline > 1)
                    {
                        dr = result.NewRow();
                    }
                }

                if (countline == 1 && !string.IsNullOrEmpty(cell.Value.Value.ToString().Trim()))
                {
                    // Repeated header texts are not renamed, so a duplicate makes Columns.Add
                    // throw.
                    result.Columns.Add(cell.Value.Value.ToString().Trim());
                }

                if (countline > 1)
                {
                    // Values are placed by their order within the row, not by column letter: the
                    // reset to -1 puts the A cell in column 0, and extra cells are dropped.
                    countColumn = countColumn + 1;
                    if (countColumn <= result.Columns.Count - 1 && dr != null)
                    {
                        dr[countColumn] = GetCellValue(cell.Value);
                    }
                }
            }

            //Adiciona a última linha preenchida
            if (dr != null)
            {
                result.Rows.Add(dr);
            }


            var clearTable = new DataTable(sheet.SheetName);
            // Clone copies the schema without any rows, and the rows that survive are copied in as
            // value arrays. Unlike ExcelReader, this returns an empty table when no row survives.
            clearTable = result.Clone();

            result.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull || string.IsNullOrWhiteSpace(field as string) || (field.ToString().Trim().ToLower() == "null"))).ToList()
            .ForEach(r => { clearTable.Rows.Add(r.ItemArray); });

            return clearTable;//Tabela Sem linhas em Branco
        }

        static object GetCellValue(Cell cell)
        {
            object result = DBNull.Value;

            switch (cell.DataType)
            {
                case Cell.CellType.BOOL:
                    if(!string.IsNullOrEmpty(cell.Value.ToString()))
                        result = bool.Parse(cell.Value.ToString());

                    break;
                case Cell.CellType.EMPTY:
                    result = DBNull.Value;
                    break;
                case Cell.CellType.STRING:
                    result = cell.Value.ToString().Trim();
                    break;
                case Cell.CellType.FORMULA:
                    result = cell.Value.ToString().Trim();
                    break;
                case Cell.CellType.NUMBER: 
                    if(!string.IsNullOrEmpty(cell.Value.ToString()))
                        result = double.Parse(cell.Value.ToString().Trim()).ToString("0.####");
                    break;
                case Cell.CellType.DATE:
                    // A date or time that fails to parse keeps the DBNull default.
                    if (!string.IsNullOrEmpty(cell.Value.ToString()) && DateTime.TryParse(cell.Value.ToString(), out var dt))
                        result = dt.ToString("dd/MM/yyyy");
                    break;
                case Cell.CellType.TIME:
                    if (!string.IsNullOrEmpty(cell.Value.ToString()) && DateTime.TryParse(cell.Value.ToString(), out var dtTIme))
                        result = dtTIme.ToString("dd/MM/yyyy HH:mm:ss");
                    break;
                default:
                    if (!string.IsNullOrEmpty(cell.Value.ToString()))
                        result = cell.Value.ToString().Trim();
                    break;

            }
            return result;
        }
    }
}
