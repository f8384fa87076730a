/*
 * Manages the current install's services: paging, listing, exporting, single reads with their item
 * unit, writes, and a spreadsheet import. The import runs in three calls sharing a process id.
 * ValidateXls bulk-loads the sheet into the ServiceImportValidation table tagged with a new GUID
 * and returns the validation results with that id. ImportXls then copies the staged rows for that
 * id, and RemoveTempTable deletes them. The other methods pass the install's client id and
 * optional filters to stored procedures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Dapper;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Catalog
{
    public class ServiceDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ServiceDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// searchTerm is sent only when non-empty and active only when set, so a null leaves that
        /// filter out of the call.
        /// </summary>
        public PagedList<Service> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, bool? active = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchTerm))
                parameters.Add("searchTerm", searchTerm);
            if (active != null)
                parameters.Add("active", active);

            return Database.ExecutePagedList<Service>("ServicePagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Without serviceID only installID is sent; with it ServiceList also gets the id, and the
        /// result is still a list.
        /// </summary>
        public List<Service> List(int? serviceID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (serviceID != null)
                parameters.Add("serviceID", serviceID);

            return Database.Query<Service>("ServiceList", parameters, logger);
        }

        public void Insert(Service service)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ItemUnitID", service.ItemUnitID);
            parameters.Add("Name", service.Name);
            parameters.Add("Active", service.Active);
            parameters.Add("Value", service.Value);
            parameters.Add("Cost", service.Cost);

            // The id from ServiceInsert is written back to service.ServiceID, so the caller's
            // object carries the new key.
            service.ServiceID = Database.ExecuteScalar("ServiceInsert", parameters, logger);
        }

        public void Update(Service service)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ServiceID", service.ServiceID);
            parameters.Add("ItemUnitID", service.ItemUnitID);
            parameters.Add("Name", service.Name);
            parameters.Add("Active", service.Active);
            parameters.Add("Value", service.Value);
            parameters.Add("Cost", service.Cost);

            Database.Execute("ServiceUpdate", parameters, logger, 180);
        }

        public void Delete(int serviceID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("serviceID", serviceID);
            Database.Execute("ServiceDelete", parameters, logger, 180);
        }

        public Service Get(int serviceID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("serviceID", serviceID);

            // ServiceGet returns two result sets, read in order: the service row first, then its
            // item unit.
            var results = Database.QueryMultiple<Service, ItemUnit>("ServiceGet", parameters, logger, 180);

            var result = results.Result1.FirstOrDefault();
            // If no service matches, the first result set is empty and result is returned as
            // null.
            if (result != null)
                result.ItemUnit = results.Result2.FirstOrDefault();

            return result;
        }

        /// <summary>
        /// Takes the same filters as GetPagedList but without paging, and returns ServiceXls rows
        /// for a spreadsheet export.
        /// </summary>
        public List<ServiceXls> ExportData(string searchTerm, bool? active)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (!string.IsNullOrEmpty(searchTerm))
                parameters.Add("searchTerm", searchTerm);
            if (active != null)
                parameters.Add("active", active);

            return Database.Query<ServiceXls>("ServiceExportXls", parameters, logger);
        }

        public ImportTableValidate ValidateXls(Stream stream)
        {
            var integrationConnectionString = Database.GetConnectionString(DatabaseEnum.Write, logger, true);
            var processId = Guid.NewGuid();
            var installId = installAttributes.ClientId;
            // Any failure reading the sheet or bulk-copying it is rethrown as
            // InvalidOperationException with a user-facing message, and the original is kept as
            // the inner exception.
            try
            {
                using (var DT = ExcelReader.Read2(stream, false, true))
                {
                    var ProcessID = new DataColumn("ProcessID", typeof(string));
                    // Adding a column with a DefaultValue fills that value into rows already in
                    // the table, so every sheet row gets the same process id and install id.
                    ProcessID.DefaultValue = processId.ToString();
                    DT.Columns.Add(ProcessID);

                    var InstallID = new DataColumn("InstallID", typeof(int));
                    InstallID.DefaultValue = installId;
                    DT.Columns.Add(InstallID);

                    // With no ColumnMappings, SqlBulkCopy maps columns by position, so the sheet
                    // columns followed by ProcessID and InstallID must match the column order of
                    // ServiceImportValidation.
                    using (SqlBulkCopy sqlBC = new SqlBulkCopy(integrationConnectionString))
                    {
                        // BulkCopyTimeout is in seconds, so the copy may run for about 16 minutes
                        // before it fails.
                        sqlBC.BulkCopyTimeout = 1000;
                        sqlBC.DestinationTableName = "[ServiceImportValidation]";
                        sqlBC.WriteToServer(DT);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Planilha inválida, favor conferir os dados digitados de acordo o modelo de importação.", ex);
            }

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ProcessID", processId.ToString());
            // ServiceImportValidate returns three result sets in order: the item count as a
            // string, the validation messages, and the parsed services.
            var result = Database.QueryMultiple<string, ImportValidationMessage, ServiceXls>("ServiceImportValidate", parameters, logger, 180);
            // Convert.ToInt32 turns a missing count (null) into 0 and "25" into 25; ProcessId is
            // the same GUID string used to stage the rows.
            return new ImportTableValidate
            {
                ProcessId = processId.ToString(),
                ItemQuantity = Convert.ToInt32(result.Result1.FirstOrDefault()),
                ValidationMessages = result.Result2,
                Services = result.Result3
            };
        }

        /// <summary>
        /// Runs ServiceImportCopy for the rows staged under processId and logs the elapsed
        /// milliseconds. The event is written only on success, because a failure jumps to the catch
        /// before the log line.
        /// </summary>
        public void ImportXls(string processId)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("installID", installAttributes.ClientId);
                parameters.Add("processId", processId);
                    
                Database.ExecuteScalar("ServiceImportCopy", parameters, logger);
                logger.WriteEvent("importacao xls serviço", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Ocorreu um erro na importação do arquivo com serviços. Refaça a importação e verifique se o último item foi inserido. Os registros já inseridos não serão duplicados -- {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Staged rows are deleted by ProcessID alone, with no install id, so only the GUID keeps
        /// one import's rows apart from another's.
        /// </summary>
        public void RemoveTempTable(string processID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("ProcessID", processID);
            Database.Execute("DeleteServiceImportValidation", parameters, logger, 180);
        }

        private class MessagesImportaValidationMessage
        {
            public string Message { get; set; }
        }

        private enum GetServiceTableEnum
        {
            Service = 0,
            ItemUnit = 1
        }
    }
}
