// Stand-in for NanoXLSX (not served): Workbook.Load reading the first worksheet of an .xlsx file, as XlsxReader calls it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace NanoXLSX
{
    /// <summary>
    /// The real NanoXLSX Cell also carries its address, column and row numbers and style; this stub
    /// keeps only Value and DataType.
    /// </summary>
    public class Cell
    {
        public enum CellType { STRING, NUMBER, DATE, TIME, BOOL, FORMULA, EMPTY, DEFAULT }

        public object Value { get; set; }
        public CellType DataType { get; set; }
    }

    public class Worksheet
    {
        public string SheetName { get; set; }
        public Dictionary<string, Cell> Cells { get; } = new Dictionary<string, Cell>();
    }

    public class Workbook
    {
        private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace PackageRel = "http://schemas.openxmlformats.org/package/2006/relationships";

        public Worksheet CurrentWorksheet { get; private set; }

        /// <summary>
        /// Only the first sheet listed in workbook.xml is read and exposed as CurrentWorksheet; the
        /// real Workbook.Load reads every sheet into Worksheets and accepts import options.
        /// </summary>
        public static Workbook Load(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                XElement workbook = Read(zip, "xl/workbook.xml");
                XElement sheet = workbook.Descendants(Main + "sheet").First();
                string target = Read(zip, "xl/_rels/workbook.xml.rels").Elements(PackageRel + "Relationship")
                    .First(r => (string)r.Attribute("Id") == (string)sheet.Attribute(Rel + "id")).Attribute("Target").Value;
                target = target.StartsWith("/") ? target.Substring(1) : "xl/" + target;

                var sharedStrings = new List<string>();
                if (zip.GetEntry("xl/sharedStrings.xml") != null)
                    sharedStrings = Read(zip, "xl/sharedStrings.xml").Elements(Main + "si")
                        .Select(si => string.Concat(si.Descendants(Main + "t").Select(t => t.Value))).ToList();
                List<Cell.CellType> styleTypes = zip.GetEntry("xl/styles.xml") != null ? StyleTypes(Read(zip, "xl/styles.xml")) : new List<Cell.CellType>();

                var worksheet = new Worksheet { SheetName = (string)sheet.Attribute("name") };
                foreach (XElement c in Read(zip, target).Descendants(Main + "c"))
                    worksheet.Cells[(string)c.Attribute("r")] = ReadCell(c, sharedStrings, styleTypes);
                return new Workbook { CurrentWorksheet = worksheet };
            }
        }

        private static XElement Read(ZipArchive zip, string name)
        {
            using (var entry = zip.GetEntry(name).Open())
                return XElement.Load(entry);
        }

        private static Cell ReadCell(XElement c, List<string> sharedStrings, List<Cell.CellType> styleTypes)
        {
            string type = (string)c.Attribute("t");
            string value = (string)c.Element(Main + "v");
            if (c.Element(Main + "f") != null)
                return new Cell { DataType = Cell.CellType.FORMULA, Value = c.Element(Main + "f").Value };
            if (type == "inlineStr")
                return new Cell { DataType = Cell.CellType.STRING, Value = string.Concat(c.Descendants(Main + "t").Select(t => t.Value)) };
            if (value == null)
                return new Cell { DataType = Cell.CellType.EMPTY, Value = string.Empty };
            if (type == "s")
                return new Cell { DataType = Cell.CellType.STRING, Value = sharedStrings[int.Parse(value, CultureInfo.InvariantCulture)] };
            if (type == "str")
                return new Cell { DataType = Cell.CellType.STRING, Value = value };
            if (type == "b")
                return new Cell { DataType = Cell.CellType.BOOL, Value = value == "1" };

            double number = double.Parse(value, CultureInfo.InvariantCulture);
            int style = (int?)c.Attribute("s") ?? 0;
            Cell.CellType cellType = style < styleTypes.Count ? styleTypes[style] : Cell.CellType.NUMBER;
            if (cellType == Cell.CellType.DATE)
                return new Cell { DataType = cellType, Value = DateTime.FromOADate(number) };
            if (cellType == Cell.CellType.TIME)
                return new Cell { DataType = cellType, Value = TimeSpan.FromDays(number) };
            return new Cell { DataType = Cell.CellType.NUMBER, Value = number };
        }

        /// <summary>
        /// For each cell style, whether its number format shows a date, a time or a number.
        /// </summary>
        private static List<Cell.CellType> StyleTypes(XElement styles)
        {
            var formats = styles.Descendants(Main + "numFmt").ToDictionary(f => (int)f.Attribute("numFmtId"), f => (string)f.Attribute("formatCode"));
            var cellXfs = styles.Element(Main + "cellXfs");
            if (cellXfs == null)
                return new List<Cell.CellType>();
            return cellXfs.Elements(Main + "xf").Select(xf =>
            {
                int id = (int?)xf.Attribute("numFmtId") ?? 0;
                if ((id >= 14 && id <= 17) || id == 22)
                    return Cell.CellType.DATE;
                if ((id >= 18 && id <= 21) || (id >= 45 && id <= 47))
                    return Cell.CellType.TIME;
                string code;
                if (formats.TryGetValue(id, out code))
                {
                    code = code.ToLowerInvariant();
                    if (code.Contains("y") || code.Contains("d"))
                        return Cell.CellType.DATE;
                    if (code.Contains("h") || code.Contains("s"))
                        return Cell.CellType.TIME;
                }
                return Cell.CellType.NUMBER;
            }).ToList();
        }
    }
}
