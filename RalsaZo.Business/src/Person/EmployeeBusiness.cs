/*
 * Handles employees for the current tenant: reads, saves and deletes through EmployeeDataAccess,
 * and uploads attached documents before each save. It also reports dependent records and moves
 * employee data to and from NPOI spreadsheets. Export pulls filtered rows from the data access and
 * hands them to ExportSheet, which also builds the errors workbook for ValidateXls. Spreadsheet
 * import is split into calls: ValidateXls checks an uploaded stream and returns the rejected rows
 * as a downloadable .xls, while ImportXls and RemoveTempTable act on a process ID.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Models.General;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RalsaZo.Utils;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// Employee Business
    /// </summary>
    public class EmployeeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Used by SaveDocuments to upload each attached file; built once per EmployeeBusiness with
        /// the same install attributes and logger.
        /// </summary>
        private readonly DocumentFileBusiness documentFileBusiness;

        public EmployeeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.documentFileBusiness = new DocumentFileBusiness(installAttributes, logger);
        }

        /// <summary>
        /// nu_waiter_number is optional, and null is passed to the data access unchanged.
        /// </summary>
        public void UpdateEmployeeWaiterNumber(int id_employee, string ds_waiter_password, int? nu_waiter_number = null)
        {
            new EmployeeDataAccess(installAttributes, logger).UpdateEmployeeWaiterNumber(id_employee, ds_waiter_password, nu_waiter_number);
        }

        /// <summary>
        /// Method used to retrieve employee from Employee
        /// </summary>
        /// <param name="EmployeeID">Employee ID</param>
        /// <returns>Employee object</returns>
        public Employee Get(int EmployeeID)
        {
            return new EmployeeDataAccess(installAttributes, logger).Get(EmployeeID);
        }

        /// <summary>
        /// Method used to retrieve employees from Employee
        /// </summary>
        /// <returns>List of Employee object</returns>
        public List<Employee> List()
        {
            return new EmployeeDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Method used to retrieve seller employees
        /// </summary>
        /// <returns>List of Employee object</returns>
        public List<Employee> SellerList()
        {
            // Loads all users once and attaches each seller's User by matching UserID; a seller
            // with no matching user gets User = null, and each lookup is a linear scan of the user
            // list.
            var sellers = new EmployeeDataAccess(installAttributes, logger).ListSellers();
            var users = new UserDataAccess(installAttributes, logger).List();

            foreach (Employee seller in sellers)
            {
                seller.User = users.FirstOrDefault(x => x.UserID == seller.UserID);
            }

            return sellers;
        }

        /// <summary>
        /// Method used to retrieve buyer employees
        /// </summary>
        /// <returns>List of Employee object</returns>
        public List<Employee> BuyerList()
        {
            // Same user pairing as SellerList, applied to the buyer list.
            var Employees = new EmployeeDataAccess(installAttributes, logger).ListBuyers();
            var users = new UserDataAccess(installAttributes, logger).List();

            foreach (Employee Employee in Employees)
            {
                Employee.User = users.FirstOrDefault(x => x.UserID == Employee.UserID);
            }

            return Employees;
        }

        /// <summary>
        /// Method used to retrieve paginated employees from Employee
        /// </summary>
        /// <param name="page">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="searchTerm">Name filter</param>
        /// <returns>List of Employee object</returns>
        public PagedList<Employee> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string cpf = null, string cnpj = null, string code = null, string phone = null, string email = null, int? isBlocked = null)
        {
            // Every filter, null ones included, is passed unchanged to the data access, which
            // decides how each one is applied.
            return new EmployeeDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, cpf, cnpj, code, phone, email, isBlocked);
        }

        /// <summary>
        /// Method used to save employee from Employee
        /// </summary>
        /// <param name="Employee">Employee object</param>
        /// <returns>Employee object</returns>
        public Employee Save(Employee Employee)
        {
            // Documents are uploaded before the employee row is written, so the saved document
            // URLs are stored with it. For a new employee the ID is still 0 at this point, so
            // files go under a new unique folder in "employee/" (one level, as DownloadDocument
            // reads the last three URL segments).
            if (Employee?.EmployeeDocumentList != null && Employee.EmployeeDocumentList.Any())
            {
                SaveDocuments(Employee);
            }

            // EmployeeID 0 selects an insert; any other value updates the existing row.
            if (Employee.EmployeeID == 0)
            {
                new EmployeeDataAccess(installAttributes, logger).Insert(Employee);
            }
            else
            {
                new EmployeeDataAccess(installAttributes, logger).Update(Employee);
            }

            // Returns a fresh read by the object's EmployeeID rather than the input object, so the
            // caller sees the values as stored.
            return Get(Employee.EmployeeID);
        }

        private void SaveDocuments(Employee employee)
        {
            // Existing employees use their ID as the folder; new ones get a GUID in "N" format (32
            // hex digits, no hyphens), so files for different new employees do not share a folder.
            string folder = employee.EmployeeID == 0 ? Guid.NewGuid().ToString("N") : employee.EmployeeID.ToString();
            foreach (EmployeeDocument doc in employee.EmployeeDocumentList)
            {
                // Entries without a DocumentFile are skipped and keep whatever DocumentUrl they
                // already had.
                if (doc.DocumentFile != null)
                {
                    // Backslashes become '/' before Path.GetFileName, so a client path keeps only
                    // its last part: "C:\docs\rg.pdf" with folder "42" becomes
                    // "employee/42/rg.pdf"; a null FileName gives "employee/42/".
                    doc.DocumentFile.FileName = "employee/" + folder + "/" + Path.GetFileName(doc.DocumentFile.FileName?.Replace('\\', '/'));
                    // The URL returned by the upload is stored on the document so it is written
                    // together with the employee.
                    doc.DocumentUrl = this.documentFileBusiness.UploadDocument(doc.DocumentFile);
                }
            }
        }

        /// <summary>
        /// Method used to delete employee from Employee
        /// </summary>
        /// <param name="EmployeeID">Employee ID</param>
        public void Delete(int EmployeeID)
        {
            new EmployeeDataAccess(installAttributes, logger).Delete(EmployeeID);
        }

        /// <summary>
        /// Method used retrieve Employee dependency
        /// </summary>
        /// <param name="EmployeeID">Employee ID</param>
        /// <returns>RecordDependency object</returns>
        public RecordDependency GetRecordDependency(int EmployeeID)
        {
            var retorno = new RecordDependency();

            // ListDependencies is always set, but HasDependencies and Message are only filled when
            // at least one dependency exists.
            var dependencias = new EmployeeDataAccess(installAttributes, logger).ListDependencies(EmployeeID);
            retorno.ListDependencies = dependencias;

            if (dependencias.Count > 0)
            {
                retorno.HasDependencies = true;
                retorno.Message = Database.GetRecordDependencyMessage(dependencias, 20);
            }

            return retorno;
        }

        /// <returns>Spreadsheet file bytes</returns>
        public byte[] Export(DownloadFileInfo downloadFileInfo, string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? isBlocked = null)
        {
            // Accepts the same filters as GetPagedList except code, and passes them all to the
            // data access export.
            var list = new EmployeeDataAccess(installAttributes, logger).Export(searchTerm, cpf, cnpj, phone, email, isBlocked);

            return ExportSheet(downloadFileInfo, list);
        }

        public byte[] ExportSheet(DownloadFileInfo downloadFileInfo, List<EmployeeXls> list, bool showErrorsColumn = false)
        {
            // Starts with an HSSF (.xls) workbook and switches to XSSF (.xlsx) only when the
            // requested type is Xlsx; any other type gets .xls.
            IWorkbook wb = new HSSFWorkbook();
            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            // Row 0 holds the headers; rowNumber always points at the last row written.
            ISheet ws = wb.CreateSheet("Plan 1");
            int rowNumber = 0;
            IRow wr = ws.CreateRow(rowNumber);

            // Criando um estilo para ser utilizado nos cabeçalhos
            IFont headerFontStyle = wb.CreateFont();
            // Header cells get 12 pt bold Arial, centered, on a solid 25% grey fill.
            headerFontStyle.FontHeightInPoints = 12;
            headerFontStyle.FontName = "Arial";
            headerFontStyle.IsBold = true;

            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(headerFontStyle);

            // Criando os cabeçalhos
            List<ExportColumnInfo> exportColumnList = new List<ExportColumnInfo>();

            // Header order fixes the column indexes: the row loop writes cells by hard-coded index
            // 0 to 21, so adding or moving a header needs the same change there.
            exportColumnList.Add(new ExportColumnInfo() { Name = "Código" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Nome/Razão Social" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Apelido/Nome fantasia" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Sexo (M ou F)" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "CPF" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "RG" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Expedição RG" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "UF do RG" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "CNPJ" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "IE" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Telefone" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Celular" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Fax" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Email" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Site" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Endereço" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Número" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Complemento" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Bairro" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Cidade" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "Estado" });
            exportColumnList.Add(new ExportColumnInfo() { Name = "CEP" });

            // The optional errors column takes index 22, right after the 22 data columns, matching
            // cell 22 in the row loop.
            if (showErrorsColumn)
            {
                exportColumnList.Add(new ExportColumnInfo() { Name = "Erros" });
            }

            for (int i = 0; i < exportColumnList.Count; i++)
            {

                ICell cell = wr.CreateCell(i);
                cell.SetCellValue(exportColumnList[i].Name);
                cell.CellStyle = cellStyle;
            }

            // Preenchendo as linhas com os dados, sem estilos
            foreach (var row in list)
            {
                // Data rows start at row 1 and carry no cell style.
                rowNumber++;
                wr = ws.CreateRow(rowNumber);

                wr.CreateCell(0).SetCellValue(row.Code);
                wr.CreateCell(1).SetCellValue(row.OfficialName);
                wr.CreateCell(2).SetCellValue(row.Name);
                wr.CreateCell(3).SetCellValue(row.PersonGender);
                wr.CreateCell(4).SetCellValue(row.Cpf);
                wr.CreateCell(5).SetCellValue(row.DocumentNumber);
                wr.CreateCell(6).SetCellValue(row.DocumentIssuer);
                wr.CreateCell(7).SetCellValue(row.DocumentState);
                wr.CreateCell(8).SetCellValue(row.Cnpj);
                wr.CreateCell(9).SetCellValue(row.Ie);
                wr.CreateCell(10).SetCellValue(row.Phone);
                wr.CreateCell(11).SetCellValue(row.Mobile);
                wr.CreateCell(12).SetCellValue(row.Fax);
                wr.CreateCell(13).SetCellValue(row.Email);
                wr.CreateCell(14).SetCellValue(row.Site);
                wr.CreateCell(15).SetCellValue(row.Address);
                wr.CreateCell(16).SetCellValue(row.Number);
                wr.CreateCell(17).SetCellValue(row.Complement);
                wr.CreateCell(18).SetCellValue(row.District);
                wr.CreateCell(19).SetCellValue(row.City);
                wr.CreateCell(20).SetCellValue(row.State);
                wr.CreateCell(21).SetCellValue(row.Zipcode);

                if (showErrorsColumn)
                {
                    wr.CreateCell(22).SetCellValue(row.Erros);
                }
            }

            // Pads the sheet so rows run up to index 20, each padding row holding a single space
            // in its first two cells; e.g. 3 data rows leave rowNumber at 3 and rows 4 to 20 are
            // added, while 20 or more data rows add nothing.
            while (rowNumber < 20)
            {
                rowNumber++;
                wr = ws.CreateRow(rowNumber);
                wr.CreateCell(0).SetCellValue(" ");
                wr.CreateCell(1).SetCellValue(" ");
            }

            // Auto-sizing runs after every row, padding included, has been written, so column
            // widths fit all content.
            for (int i = 0; i < exportColumnList.Count; i++)
            {
                ws.AutoSizeColumn(i);
            }

            byte[] returnByteArray;
            // The workbook is written into memory and returned as bytes in the chosen format.
            using (var stream = new MemoryStream())
            {
                wb.Write(stream);
                returnByteArray = stream.ToArray();
            }

            return returnByteArray;
        }

        public ImportTableValidate ValidateXls(Stream stream)
        {
            // Only the data-access validation is timed; the elapsed milliseconds go into the
            // logged event.
            Stopwatch sw = Stopwatch.StartNew();

            var importTableValidate = new EmployeeDataAccess(installAttributes, logger).ValidateXls(stream);

            logger.WriteEvent($"Validação: arquivo XLS funcionários", null, System.Reflection.MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            // The errors file is always .xls with the errors column, built from the rows returned
            // in Employees; with no rows no file is built and ErrorsFile stays null.
            DownloadFileInfo downloadFileInfo = new DownloadFileInfo("xls");
            byte[] byteArray = importTableValidate.Employees.Count > 0 ? ExportSheet(downloadFileInfo, importTableValidate.Employees, true) : null;
            // Wrapped as a data URI with the Excel MIME type so the Base64 content can be handed
            // to a client as a ready download.
            importTableValidate.ErrorsFile = byteArray == null ? null : "data:application/vnd.ms-excel;base64," + Convert.ToBase64String(byteArray);

            // ErrorsQuantity counts the rows in Employees, not the individual errors in them.
            importTableValidate.ErrorsQuantity = importTableValidate.Employees.Count;

            return importTableValidate;
        }

        /// <summary>
        /// ImportXls and RemoveTempTable only pass the process ID on; which rows are imported or
        /// removed is decided entirely by EmployeeDataAccess.
        /// </summary>
        public void ImportXls(string processId)
        {
            new EmployeeDataAccess(installAttributes, logger).ImportXls(processId);
        }

        public void RemoveTempTable(string processID)
        {
            new EmployeeDataAccess(installAttributes, logger).RemoveTempTable(processID);
        }
    }
}
