/*
 * Serves point-of-sale operations: it exports a filtered list to an Excel workbook, pages and
 * fetches single operations, and builds a printable HTML coupon for one operation. The coupon path
 * goes from GetPrintablePosOperation to GetPosOperationPrintable. That method loads the operation,
 * the company configuration and a billing address, then renders the payment details as HTML table
 * rows. Each property of the printable model then replaces its bracketed placeholder in the
 * template. The other methods hand their arguments to a new PosOperationDataAccess on every call,
 * and Save chooses insert or update by whether the ID is zero.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Pos
{
    public class PosOperationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PosOperationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Builds the sheet in memory and returns the written workbook as bytes. It writes a bold
        /// grey header row of five titles, then one row per exported operation in the same column
        /// order, then blank filler rows. The filters pass unchanged to
        /// PosOperationDataAccess.Export.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, string searchTerm = null, int? posID = null, int? posOperationTypeID = null, int? employeeID = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
        {
            //definindo o tipo de arquivo
            IWorkbook workbook = new HSSFWorkbook();
            // The workbook starts as HSSF and is swapped for XSSF only when the requested type is
            // Xlsx; every other file type keeps the HSSF workbook.
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            ISheet excelSheet = workbook.CreateSheet("Plan 1");

            // rowNumber always holds the index of the last row created. The header takes row 0,
            // and each data or filler row increments it before creating the row.
            int rowNumber = 0;
            IRow row = excelSheet.CreateRow(rowNumber);

            //criando as configurações do Font
            IFont font = workbook.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            //criando as configurações da primeira linha com os títulos das colunas
            ICellStyle titleHeaderCellStyle = workbook.CreateCellStyle();
            // The fill colour is an index from the HSSF palette, and it is used for the XSSF
            // workbook as well.
            titleHeaderCellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            titleHeaderCellStyle.FillPattern = FillPattern.SolidForeground;
            titleHeaderCellStyle.Alignment = HorizontalAlignment.Center;
            titleHeaderCellStyle.SetFont(font);

            //definindo o cabecalho das colunas e cada propriedade que deve ser gravada na comprovação
            List<ExportColumnInfo> headerInfo = new List<ExportColumnInfo>();
            // These titles only label the columns. The data loop below writes cells by fixed
            // indexes 0 to 4, so adding or reordering a title needs the same change there. The
            // list count also sets how many columns are autosized.
            headerInfo.Add(new ExportColumnInfo() { Name = "ID" });
            headerInfo.Add(new ExportColumnInfo() { Name = "Data" });
            headerInfo.Add(new ExportColumnInfo() { Name = "PDV" });
            headerInfo.Add(new ExportColumnInfo() { Name = "Operador" });
            headerInfo.Add(new ExportColumnInfo() { Name = "Ação" });

            for (int i = 0; i < headerInfo.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(headerInfo[i].Name);
                cell.CellStyle = titleHeaderCellStyle;
            }

            PosOperationDataAccess pdv = new PosOperationDataAccess(installAttributes, logger);
            List<PosOperationExport> list = pdv.Export(searchTerm, posID, posOperationTypeID, employeeID, issueDateFrom, issueDateTo);

            foreach (PosOperationExport item in list)
            {
                rowNumber += 1;
                row = excelSheet.CreateRow(rowNumber);

                var cell = row.CreateCell(0);
                // The ID is written as a numeric cell. The date below is written as text in
                // day/month/year 24-hour form, so the sheet holds it as a string, not as a date
                // value.
                cell.SetCellValue(item.PosOperationID);

                cell = row.CreateCell(1);
                cell.SetCellValue(item.IssueDate.ToString("dd/MM/yyyy HH:mm:ss"));

                cell = row.CreateCell(2);
                cell.SetCellValue(item.Pos);

                cell = row.CreateCell(3);
                cell.SetCellValue(item.Employee);

                cell = row.CreateCell(4);
                cell.SetCellValue(item.PosOperationType);

            }
            // Pads short results with blank rows until row 20 exists, giving at least 21 rows in
            // all. For example, 3 operations end at row 3, so rows 4 to 20 are added with a single
            // space in the first two columns. With 20 or more operations, no filler is added.
            while (rowNumber < 20)
            {
                rowNumber += 1;
                row = excelSheet.CreateRow(rowNumber);

                var cell = row.CreateCell(0);
                cell.SetCellValue(" ");

                cell = row.CreateCell(1);
                cell.SetCellValue(" ");
            }
            //ajustar o tamanho da coluna conforme o tamanho do texto
            for (int columnCount = 0; columnCount < headerInfo.Count; columnCount++)
            {
                // Autosizing runs after every row is written, so each width covers the header and
                // all data text.
                excelSheet.AutoSizeColumn(columnCount);
            }

            //finalizando o excel, escrevendo no stream e convertendo para array de byte, para o retorno do método.
            using (var exportData = new MemoryStream())
            {
                // The bytes are copied out with ToArray before the using block disposes the
                // stream.
                workbook.Write(exportData);
                return exportData.ToArray();
            };
        }

        /// <summary>
        /// Every filter is handed on unchanged and in the same order to
        /// PosOperationDataAccess.GetPagedList. No defaults are applied here beyond page 1 and page
        /// size 20.
        /// </summary>
        public PagedList<PosOperation> GetPagedList(int page = 1, int pageSize = 20, int? posID = null, 
            int? operatorID = null, int? operationTypePosID = null, string searchString = null, DateTime? dueDateToFrom = null, DateTime? dueDateTo = null)
        {
            PosOperationDataAccess pdv = new PosOperationDataAccess(installAttributes, logger);

            return pdv.GetPagedList(page, pageSize, posID, operatorID, operationTypePosID, searchString, dueDateToFrom, dueDateTo);
        }

        public PosOperation Get(int posOperationID)
        {
            return new PosOperationDataAccess(installAttributes, logger).Get(posOperationID);
        }

        public PosOperation GetCloseDetail(int posOperationID)
        {
            return new PosOperationDataAccess(installAttributes, logger).GetCloseDetail(posOperationID);
        }

        /// <summary>
        /// Fills the coupon template by reflection: each public property of the printable model
        /// replaces the text "[PropertyName]" in the HTML. The cast requires every property to hold
        /// a string or null. A null value removes its placeholder, and any placeholder without a
        /// matching property stays in the output.
        /// </summary>
        public string GetPrintablePosOperation(int OperationID)
        {
            PosOperationPrintable operation = GetPosOperationPrintable(OperationID);
                                                
            // The template is looked up by file name together with the install's SourceId.
            string html = Application.GetHtmlTemplate("CouponOperationsTemplate.html", installAttributes.SourceId);

            foreach (var prop in operation.GetType().GetProperties())
                html = html.Replace("[" + prop.Name + "]", (string)prop.GetValue(operation, null));

            return html;
        }

        private PosOperationPrintable GetPosOperationPrintable(int OperationID)
        {

            // A zero ID is rejected before any lookup. An operation that cannot be loaded also
            // throws, so callers always receive a filled model or an exception.
            if (OperationID == 0)
                throw new Exception("OperationID não pode ser 0.");

            PosOperation operation = Get(OperationID);

            if (operation == null)
                throw new Exception("Não foi possível recuperar a PosOperation.");

            PosOperationPrintable operationPrintable = new PosOperationPrintable();

            // Company details are always read from configuration ID 1.
            CompanyConfiguration companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            operationPrintable.CompanyOfficialName = Application.FormatOrEmpty(companyConfiguration.OfficialName, "");
            operationPrintable.CompanyCnpj = Application.FormatOrEmpty(companyConfiguration.Cnpj, "");
            operationPrintable.CompanyIe = Application.FormatOrEmpty(companyConfiguration.Ie, "");
            operationPrintable.CompanyPhone = Application.FormatOrEmpty(companyConfiguration.Phone, "");


            operationPrintable.PosOperationDate = operation.PosOperationDate.ToString();
            operationPrintable.PosOperationTypeName = operation.PosOperationType;
            operationPrintable.PosName = operation.PosName;
            // Operator names of 25 characters or more are cut to 22 characters plus "...", which
            // keeps them at 25. For example, a 30-character name prints as its first 22 characters
            // followed by "...". Names of up to 24 characters print whole.
            operationPrintable.OperatorName = operation.OperatorAlternativeName.Length >= 25 ? operation.OperatorAlternativeName.Substring(0, 22) + "..." : operation.OperatorAlternativeName;
            operationPrintable.OfflineID = operation.OfflineID;


            // Uses the first company address whose InFatAddress is above zero. When none matches,
            // both address parts keep their default value.
            var companyAddressInfo = new CompanyAddressBusiness(installAttributes, logger).List().Where(x => x.InFatAddress > 0).FirstOrDefault();
            if (companyAddressInfo != null)
            {
                operationPrintable.CompanyAddressFirstPart = !string.IsNullOrEmpty(companyAddressInfo.StreetName) ? companyAddressInfo.StreetName + ", " + companyAddressInfo.StreetNumber : string.Empty;
                // The second part is built from quarter, city and state, and only when
                // CompanyFullAddress is non-empty.
                operationPrintable.CompanyAddressSecondPart = !string.IsNullOrEmpty(companyAddressInfo.CompanyFullAddress) ?
                   companyAddressInfo.Quarter + " - "+ companyAddressInfo.City  + " - " + companyAddressInfo.StateUF : string.Empty;
            }

            // An item row takes the payment type, the amount and a suffix tag. The total row below
            // takes the amount and a suffix.
            string itemTemplate = "<tr>" +
                                   "   <td colspan=\"2\"> {0}: R$ {1} {2} </td>" +
                                   "</tr>";

            string totalTemplate = "<tr>" +
                                      "   <td colspan=\"2\"> TOTAL: R$ {0} {1} </td>" +
                                      "</tr>";
            // Fechamento por Read
            if (operation.PosOperationTypeID == 3)
            {
                // For type 3, every detail is listed twice. The first list shows the calculated
                // PosOperationValue. The second shows PosOperationBalance, tagged "(A MENOR)"
                // below zero, "(A MAIOR)" above zero and untagged at zero.
                StringBuilder calculatedValues = new StringBuilder();
                decimal totalValueGeneral = 0;
                foreach (PosOperationDetail detail in operation.PosOperationDetails)
                {
                    calculatedValues.AppendFormat(itemTemplate, detail.PosPaymentType, detail.PosOperationValue.ToString("#,##0.00"), "");
                    // Each value is added after being rounded through its two-decimal text, so the
                    // total matches the printed lines. For example, 10.456 prints as 10.46 and
                    // adds 10.46. The formatting and the parse both use the current culture.
                    totalValueGeneral = totalValueGeneral + Convert.ToDecimal(detail.PosOperationValue.ToString("#,##0.00"));
                }

                StringBuilder differentValues = new StringBuilder();
                decimal totalDifferentValueGeneral = 0;

                foreach (PosOperationDetail detail in operation.PosOperationDetails)
                {
                    differentValues.AppendFormat(itemTemplate, detail.PosPaymentType, detail.PosOperationBalance.ToString("#,##0.00"), detail.PosOperationBalance == 0 ? string.Empty : detail.PosOperationBalance < 0 ? "(A MENOR)" : "(A MAIOR)");
                    // The difference total adds PosOperationManualValue minus PosOperationValue,
                    // unrounded, while the lines show PosOperationBalance. For example, a manual
                    // value of 95 against 100 adds -5, and a negative total is tagged "(A MENOR)".
                    totalDifferentValueGeneral = totalDifferentValueGeneral + Convert.ToDecimal((detail.PosOperationManualValue - detail.PosOperationValue));
                }

                // Each section starts with a heading row and ends with its total row. The
                // calculated total carries no tag, and the difference total is tagged by its sign.
                operationPrintable.CalculatedValues = "<tr><td colspan=\"2\">VALORES CALCULADOS:</td></td>" + calculatedValues.ToString() + String.Format(totalTemplate, totalValueGeneral.ToString("#,##0.00"), string.Empty);
                operationPrintable.DifferentValues = "<tr><td colspan=\"2\">DIFERENCAS:</td></td>" + differentValues.ToString() + String.Format(totalTemplate, totalDifferentValueGeneral.ToString("#,##0.00"), totalDifferentValueGeneral < 0 ? "(A MENOR)" : (totalDifferentValueGeneral > 0 ? "(A MAIOR)" : ""));
            }

            // fechamento por sangria/suprimento
            else
            {

                // For other types, details are split by IsCredit. Credit details fill
                // CalculatedValues and the rest fill DifferentValues, and both show
                // PosOperationValue with no tag.
                StringBuilder calculatedValues = new StringBuilder();
                decimal totalValueGeneral = 0;
                foreach (PosOperationDetail detail in operation.PosOperationDetails.Where(x => x.IsCredit))
                {
                    calculatedValues.AppendFormat(itemTemplate, detail.PosPaymentType, detail.PosOperationValue.ToString("#,##0.00"), "");
                    totalValueGeneral = totalValueGeneral + Convert.ToDecimal(detail.PosOperationValue.ToString("#,##0.00"));
                }

                StringBuilder differentValues = new StringBuilder();
                decimal totalDifferentValueGeneral = 0;

                foreach (PosOperationDetail detail in operation.PosOperationDetails.Where(x => !x.IsCredit))
                {
                    differentValues.AppendFormat(itemTemplate, detail.PosPaymentType, detail.PosOperationValue.ToString("#,##0.00"), "");
                    totalDifferentValueGeneral = totalDifferentValueGeneral + Convert.ToDecimal(detail.PosOperationValue.ToString("#,##0.00"));
                }

                // A section, including its total row, stays an empty string when it has no
                // matching details. These totals use the default decimal ToString, not the grouped
                // two-decimal format used for type 3.
                operationPrintable.CalculatedValues = operation.PosOperationDetails.Where(x => x.IsCredit).Count() > 0 ? calculatedValues.ToString() + String.Format(totalTemplate, totalValueGeneral.ToString(), "") : "";
                operationPrintable.DifferentValues = operation.PosOperationDetails.Where(x => !x.IsCredit).Count() > 0 ? differentValues.ToString() + String.Format(totalTemplate, totalDifferentValueGeneral.ToString(), "") : "";
            }
            return operationPrintable;
        }

        /// <summary>
        /// Returns the nullable ID that the data access gives for the offline ID, unchanged.
        /// </summary>
        public int? PosOperationGetByOfflineID(string offlineID)
        {
            return new PosOperationDataAccess(installAttributes, logger).PosOperationGetIDByOfflineID(offlineID);
        }

        /// <summary>
        /// An ID of zero means insert and any other ID means update. The same instance is returned,
        /// so changes the data access makes to it reach the caller.
        /// </summary>
        public PosOperation Save(PosOperation posOperation)
        {
            if (posOperation.PosOperationID == 0)
            {
                new PosOperationDataAccess(installAttributes, logger).Insert(posOperation);
            }
            else
            {
                new PosOperationDataAccess(installAttributes, logger).Update(posOperation);
            }

            return posOperation;
        }

        /// <summary>
        /// Returns the data-access answer for the given operation type and date, with no logic
        /// added here.
        /// </summary>
        public bool PdvCheckOperationQuantityInStoreOpenCloseControl(int operationTypeID, DateTime operationDate)
        {
            return new PosOperationDataAccess(installAttributes, logger).PdvCheckOperationQuantityInStoreOpenCloseControl(operationTypeID, operationDate);
        }

        /// <summary>
        /// Returns the list of strings that the data access gives for the close-operation offline
        /// ID, unchanged.
        /// </summary>
        public List<string> GetOperationsByCloseOperationListOfflineID(string pdvCloseOperationListOfflineID)
        {
            return new PosOperationDataAccess(installAttributes, logger).GetOperationsByCloseOperationListOfflineID(pdvCloseOperationListOfflineID);
        }
    }
}
