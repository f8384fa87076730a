/*
 * Reads and writes the employees of the current install through stored procedures, sending
 * installAttributes.ClientId as installID on every call except RemoveTempTable. The paged list and
 * the export share FilterParameters for their optional filters. Insert and Update share
 * EmployeeParameters, which also packs the employee's documents into a table-valued parameter.
 * Spreadsheet import takes three calls in order. ValidateXls bulk-copies the sheet into a staging
 * table under a new ProcessID and returns what the validation found. ImportXls then copies that
 * batch using the same ID, and RemoveTempTable deletes the staged rows.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace RalsaZo.DataAccess.Person
{
    /// <summary>
    /// Employees of the current install, kept the way SupplierDataAccess keeps suppliers: filters
    /// left null or empty are not sent, so the procedure's own defaults apply.
    /// </summary>
    public class EmployeeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EmployeeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Employee Get(int employeeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EmployeeID", employeeID);

            // Result sets in the order EmployeeGet returns them: the employee, then its documents.
            var dataSet = Database.QueryMultiple<Employee, EmployeeDocument>("EmployeeGet", parameters, logger, 180);
            // Only the first row of the first result set is used, and further rows are ignored.
            // When that set is empty the method returns null, and the document set that was read
            // is dropped.
            var employee = dataSet.Result1.FirstOrDefault();
            if (employee != null)
            {
                employee.EmployeeDocumentList = dataSet.Result2;
            }

            return employee;
        }

        /// <summary>
        /// Returns every employee of the install with no filter. Unlike most calls here, it passes
        /// no 180-second timeout argument.
        /// </summary>
        public List<Employee> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<Employee>("EmployeeList", parameters, logger);
        }

        /// <summary>
        /// Same shape as List. Which employees come back is decided by EmployeeSellerList alone.
        /// </summary>
        public List<Employee> ListSellers()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<Employee>("EmployeeSellerList", parameters, logger);
        }

        /// <summary>
        /// Same shape as List. Which employees come back is decided by EmployeeBuyerList alone.
        /// </summary>
        public List<Employee> ListBuyers()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<Employee>("EmployeeBuyerList", parameters, logger);
        }

        /// <summary>
        /// page and pageSize go both into the parameters and to ExecutePagedList. code is added
        /// here rather than in FilterParameters, so Export has no code filter. Example: page 2,
        /// pageSize 20, cpf "" and code "A1" sends installID, page=2, pageSize=20 and Code=A1, but
        /// no Cpf.
        /// </summary>
        public PagedList<Employee> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string cpf = null, string cnpj = null, string code = null, string phone = null, string email = null, int? isBlocked = null)
        {
            var parameters = FilterParameters(searchTerm, cpf, cnpj, phone, email, isBlocked);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(code))
            {
                parameters.Add("Code", code);
            }

            return Database.ExecutePagedList<Employee>("EmployeePagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// The ID returned by EmployeeInsert is written back into employee.EmployeeID.
        /// </summary>
        public void Insert(Employee employee)
        {
            var parameters = EmployeeParameters(employee);

            // The returned value overwrites whatever EmployeeID the object held before.
            // EmployeeParameters adds no EmployeeID, so the procedure never sees the old one.
            employee.EmployeeID = Database.ExecuteScalar("EmployeeInsert", parameters, logger);
        }

        public void Update(Employee employee)
        {
            var parameters = EmployeeParameters(employee);
            // Added after the shared set because EmployeeParameters leaves EmployeeID out for
            // Insert.
            parameters.Add("EmployeeID", employee.EmployeeID);

            Database.Execute("EmployeeUpdate", parameters, logger, 180);
        }

        public void Delete(int employeeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EmployeeID", employeeID);

            Database.Execute("EmployeeDelete", parameters, logger, 180);
        }

        public List<RecordDependencyItem> ListDependencies(int employeeID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EmployeeID", employeeID);

            return Database.Query<RecordDependencyItem>("EmployeeListDependencies", parameters, logger);
        }

        /// <summary>
        /// Both values are sent even when null, unlike the text fields in EmployeeParameters that
        /// skip empty values. So calling with no nu_waiter_number passes WaiterNumber as null.
        /// </summary>
        public void UpdateEmployeeWaiterNumber(int id_employee, string ds_waiter_password, int? nu_waiter_number = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("EmployeeID", id_employee);
            parameters.Add("WaiterPassword", ds_waiter_password);
            parameters.Add("WaiterNumber", nu_waiter_number);

            Database.Execute("EmployeeUpdateWaiterNumber", parameters, logger, 180);
        }

        /// <summary>
        /// Every matching row, unpaged, one flat row per employee with its first address.
        /// </summary>
        public List<EmployeeXls> Export(string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? isBlocked = null)
        {
            // Takes the same optional filters as GetPagedList, without code, page or pageSize.
            var parameters = FilterParameters(searchTerm, cpf, cnpj, phone, email, isBlocked);

            return Database.Query<EmployeeXls>("EmployeeExport", parameters, logger, 180);
        }

        /// <summary>
        /// Stages the spreadsheet rows under a new ProcessID (the sheet's columns by position, then
        /// ProcessID and InstallID) and returns what EmployeeImportValidate finds in them.
        /// </summary>
        public ImportTableValidate ValidateXls(Stream stream)
        {
            // Fetched before the try block, so a failure to get the connection string is not
            // replaced by the spreadsheet error message below.
            var connectionString = Database.GetConnectionString(DatabaseEnum.Default, logger, true);
            // A new ID on each call keeps this batch's staged rows apart from other batches in the
            // same staging table. It is the key that ImportXls and RemoveTempTable take later.
            var processID = Guid.NewGuid();

            try
            {
                // No ColumnMappings are set, so SqlBulkCopy maps columns by ordinal. A sheet with
                // an extra or missing column shifts ProcessID and InstallID into the wrong
                // destination columns.
                using (var table = ExcelReader.Read2(stream))
                {
                    var dcProcessID = new DataColumn("ProcessID", typeof(string));
                    // A DataColumn's DefaultValue also fills rows that are already in the table,
                    // so every row read from the sheet carries this batch's ID.
                    dcProcessID.DefaultValue = processID.ToString();
                    table.Columns.Add(dcProcessID);

                    var dcInstallID = new DataColumn("InstallID", typeof(int));
                    dcInstallID.DefaultValue = installAttributes.ClientId;
                    table.Columns.Add(dcInstallID);

                    using (var sqlBulkCopy = new SqlBulkCopy(connectionString))
                    {
                        // BulkCopyTimeout is in seconds, so the copy may run for up to 1000
                        // seconds before it fails.
                        sqlBulkCopy.BulkCopyTimeout = 1000;
                        sqlBulkCopy.DestinationTableName = "[EmployeeImportValidation]";
                        sqlBulkCopy.WriteToServer(table);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the sheet or copying it is rethrown as this fixed user
                // message, with the cause kept as InnerException.
                throw new InvalidOperationException("Planilha inválida, favor conferir os dados digitados de acordo o modelo de importação.", ex);
            }

            // Validation runs outside the try block, so an error from the procedure is not
            // wrapped.
            var parametersValidate = new DynamicParameters();
            parametersValidate.Add("installID", installAttributes.ClientId);
            parametersValidate.Add("ProcessID", processID.ToString());

            // Result sets: the row count, the validation messages, the rows with errors.
            var resultValidate = Database.QueryMultiple<int, ImportValidationMessage, EmployeeXls>("EmployeeImportValidate", parametersValidate, logger, 180);

            // ItemQuantity is 0 when the first result set is empty. ProcessId is returned as a
            // string so the caller can pass it to ImportXls and RemoveTempTable.
            return new ImportTableValidate
            {
                ProcessId = processID.ToString(),
                ItemQuantity = resultValidate.Result1.FirstOrDefault(),
                ValidationMessages = resultValidate.Result2,
                Employees = resultValidate.Result3
            };
        }

        /// <summary>
        /// Expects the ProcessId returned by ValidateXls. The scalar result of the copy is
        /// discarded.
        /// </summary>
        public void ImportXls(string processId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("installID", installAttributes.ClientId);
                parameters.Add("ProcessID", processId);

                Database.ExecuteScalar("EmployeeImportCopy", parameters, logger);
            }
            catch (Exception ex)
            {
                // The message carries the full exception text and also keeps the exception as
                // InnerException.
                throw new InvalidOperationException("Ocorreu um erro. Refaça a importação e verifique se o último item foi inserido. Os registros já inseridos não serão duplicados." + ex?.ToString(), ex);
            }
        }

        /// <summary>
        /// Unlike every other call here, no installID is sent, so the staged rows are chosen by
        /// ProcessID alone.
        /// </summary>
        public void RemoveTempTable(string processID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("ProcessID", processID);

            Database.Execute("DeleteEmployeeImportValidation", parameters, logger, 180);
        }

        /// <summary>
        /// Only installID is always sent. Null or empty strings and an isBlocked with no value are
        /// left out. Example: searchTerm "ana", cpf null and isBlocked 0 sends installID,
        /// SearchTerm=ana and IsBlocked=0, because 0 still has a value.
        /// </summary>
        private DynamicParameters FilterParameters(string searchTerm, string cpf, string cnpj, string phone, string email, int? isBlocked)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }

            if (!string.IsNullOrEmpty(cpf))
            {
                parameters.Add("Cpf", cpf);
            }

            if (!string.IsNullOrEmpty(cnpj))
            {
                parameters.Add("Cnpj", cnpj);
            }

            if (!string.IsNullOrEmpty(phone))
            {
                parameters.Add("Phone", phone);
            }

            if (!string.IsNullOrEmpty(email))
            {
                parameters.Add("Email", email);
            }

            if (isBlocked.HasValue)
            {
                parameters.Add("IsBlocked", isBlocked);
            }

            return parameters;
        }

        /// <summary>
        /// The employee's own fields and its documents (dbo.EmployeeDocumentTableType). As for
        /// suppliers, a physical person sends CPF, ID document, gender and birthday, any other
        /// type CNPJ, IE and IM; empty texts are not sent.
        /// </summary>
        private DynamicParameters EmployeeParameters(Employee employee)
        {
            // These six are sent even when null or default. Only the text fields below go through
            // AddIfNotEmpty.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("UserID", employee.UserID);
            parameters.Add("PersonEntityType", employee.PersonEntityType);
            parameters.Add("OfficialName", employee.OfficialName);
            parameters.Add("Blocked", employee.Blocked);
            parameters.Add("Outsourced", employee.Outsourced);

            AddIfNotEmpty(parameters, "Name", employee.Name);
            AddIfNotEmpty(parameters, "Code", employee.Code);
            AddIfNotEmpty(parameters, "Observation", employee.Observation);
            AddIfNotEmpty(parameters, "Phone", employee.Phone);
            AddIfNotEmpty(parameters, "Mobile", employee.Mobile);
            AddIfNotEmpty(parameters, "Email", employee.Email);
            AddIfNotEmpty(parameters, "Site", employee.Site);

            // Any value other than Individual takes the else branch and sends the company
            // identifiers.
            if (employee.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                AddIfNotEmpty(parameters, "Cpf", employee.Cpf);
                AddIfNotEmpty(parameters, "DocumentNumber", employee.DocumentNumber);
                AddIfNotEmpty(parameters, "DocumentIssuer", employee.DocumentIssuer);
                AddIfNotEmpty(parameters, "DocumentState", employee.DocumentState);
                // Sent even when unset, unlike the text fields around it.
                parameters.Add("PersonGender", employee.PersonGender);

                if (employee.Birthday.HasValue)
                {
                    // Sent as text rather than a DateTime, for example 1990-03-07 for 7 March
                    // 1990, leaving the conversion to the procedure.
                    parameters.Add("Birthday", employee.Birthday.Value.ToString("yyyy-MM-dd"));
                }
            }
            else
            {
                AddIfNotEmpty(parameters, "Cnpj", employee.Cnpj);
                AddIfNotEmpty(parameters, "Ie", employee.Ie);
                AddIfNotEmpty(parameters, "Im", employee.Im);
            }

            // Always sent, as an empty table when there are no documents, so each Insert or Update
            // passes the full document list.
            parameters.Add("EmployeeDocumentList", Database.GetTableValueParameter(CreateEmployeeDocumentListParameter(employee.EmployeeDocumentList), "dbo.EmployeeDocumentTableType"));

            return parameters;
        }

        /// <summary>
        /// Treats null and empty alike. A string of only spaces is still sent.
        /// </summary>
        private static void AddIfNotEmpty(DynamicParameters parameters, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                parameters.Add(name, value);
            }
        }

        /// <summary>
        /// Columns follow the order of dbo.EmployeeDocumentTableType. A null or empty list gives an
        /// empty table.
        /// </summary>
        private DataTable CreateEmployeeDocumentListParameter(List<EmployeeDocument> employeeDocumentList)
        {
            var tb = new DataTable();
            tb.Columns.Add("EmployeeDocumentID", typeof(int));
            tb.Columns.Add("EmployeeID", typeof(int));
            tb.Columns.Add("DocumentTypeID", typeof(int));
            tb.Columns.Add("Document", typeof(string));
            tb.Columns.Add("DocumentUrl", typeof(string));

            if (employeeDocumentList != null && employeeDocumentList.Count > 0)
            {
                foreach (var document in employeeDocumentList)
                {
                    // Values are added by position, so their order must match the columns added
                    // above.
                    tb.Rows.Add(document.EmployeeDocumentID,
                                document.EmployeeID,
                                document.DocumentTypeID,
                                document.Document,
                                document.DocumentUrl);
                }
            }

            return tb;
        }
    }
}
