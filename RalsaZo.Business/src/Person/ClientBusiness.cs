/*
 * Business layer for clients. Single-record reads and writes go to ClientDataAccess, and Save
 * first fills missing city IBGE codes from the zipcode, then uploads attached documents under a
 * folder named after the client ID. Spreadsheet import is split into two calls that share state
 * through Redis. ValidateImportFileUsingUrl downloads the sheet from S3, checks every row, uploads
 * an errors sheet made by ExportSheet, and caches the result for 60 minutes under the install's
 * ClientId plus a new ProcessId. ImportXlsUsingUrl reads that entry back and applies the planned
 * inserts and updates, while ListFileColumns supplies the column titles for the import and both
 * exports.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.General;
using System.Linq;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Location;
using RalsaZo.Models.Person;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using RalsaZo.Library;
using RalsaZo.Business.Location;
using RalsaZo.Models.Location;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using NPOI.XSSF.UserModel;
using System.Globalization;
using System.Diagnostics;
using Dapper;
using System.Reflection;
using System.Net;
using Amazon.S3;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// Keeps only three read-only collaborators per instance: the install context, the logger and
    /// the document uploader. Almost every method opens a fresh ClientDataAccess for its own call,
    /// so the class has no cached data between calls.
    /// </summary>
    public class ClientBusiness : IValidateImportFile
    {
        /// <summary>
        /// Install context. Its ClientId goes into S3 paths and Redis keys, SourceId selects the
        /// HTML template for printing, and IsWhiteLabel decides whether branding elements are
        /// hidden in the printable page.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Built once in the constructor and used only by SaveDocuments, which hands it each
        /// attached file and stores the URL it returns on the document.
        /// </summary>
        private readonly DocumentFileBusiness documentFileBusiness;

        /// <summary>
        /// Redis key pattern where {0} is installAttributes.ClientId and {1} the ProcessId, so
        /// validation results of different installs never collide. The validation step and both
        /// import entry points format it the same way, and a key built any other way will not find
        /// the cached result.
        /// </summary>
        const string CACHE_KEY_VALIDATION = "ClientImport_{0}_{1}";
        /// <summary>
        /// Lifetime in minutes of a cached validation result. It is also written into the log when
        /// an import finds no entry, because an import started after this window finds nothing and
        /// the user has to validate the file again.
        /// </summary>
        const int EXPIRATION_MINUTES_CACHE_VALIDATION = 60;

        /// <summary>
        /// Passes the same install context and logger to DocumentFileBusiness, so document uploads
        /// run with the same context as the rest of this class.
        /// </summary>
        public ClientBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.documentFileBusiness = new DocumentFileBusiness(installAttributes, logger);
        }

        /// <summary>
        /// Returns whatever the data access yields for the ID. Save and GetClientPrintable both
        /// rely on it: Save to reload the client after writing, and GetClientPrintable to load the
        /// record it renders.
        /// </summary>
        public Client Get(int clientID)
        {
            return new ClientDataAccess(installAttributes, logger).Get(clientID);
        }

        public List<Client> List()
        {
            return new ClientDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// All filters pass through unchanged; page defaults to 1 and pageSize to 20 when the
        /// caller omits them.
        /// </summary>
        public PagedList<Client> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? clientTypeID = null, int? isBlocked = null, bool? hasEmail = null)
        {
            return new ClientDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, cpf, cnpj, phone, email, clientTypeID, isBlocked, hasEmail);
        }

        /// <summary>
        /// The order of steps matters. IBGE codes are filled before the write so stored addresses
        /// carry them. Insert or Update must leave ClientID set, because the final Get dereferences
        /// ClientID.Value. Documents are uploaded only after that, because their storage path
        /// contains the ID.
        /// </summary>
        public Client Save(Client client)
        {
            if (client.ClientAddressList != null)
                client.ClientAddressList = VerifyCityIbgeCodeExistsAndApply(client.ClientAddressList);

            // A null or zero ID is treated as a new client; any other value updates the existing
            // one.
            if (client.ClientID == null || client.ClientID == 0)
                new ClientDataAccess(installAttributes, logger).Insert(client);
            else
                new ClientDataAccess(installAttributes, logger).Update(client);

            // Documents cause a second write through SaveDocuments. A client without documents, or
            // with an empty list, is written only once.
            if (client?.ClientDocumentList != null && client.ClientDocumentList.Any())
            {
                SaveDocuments(client);
            }

            // Reloads from storage, so the caller receives the persisted state rather than the
            // object it passed in.
            return Get(client.ClientID.Value);
        }

        /// <summary>
        /// Uploads each document that carries a DocumentFile and stores the returned URL on that
        /// document, then writes the whole client again so the URLs are persisted. Documents
        /// without a file keep whatever DocumentUrl they already had.
        /// </summary>
        private void SaveDocuments(Client client)
        {
            foreach (ClientDocument clientDocument in client.ClientDocumentList)
            {
                if (clientDocument.DocumentFile != null)
                {
                    // Prefixes the file name with the client folder. For example, client 42 with
                    // file rg.pdf is uploaded as client/42/rg.pdf. The DocumentFile object itself
                    // is changed, so the caller's object holds the prefixed name afterwards.
                    clientDocument.DocumentFile.FileName = $"client/{client.ClientID}/{clientDocument.DocumentFile.FileName}";
                    // The URL returned by the uploader replaces DocumentUrl on the same document
                    // object, which is what the following Update persists.
                    clientDocument.DocumentUrl = documentFileBusiness.UploadDocument(clientDocument.DocumentFile);
                }
            }

            // Second write of the same client, needed because the document URLs were only known
            // after the uploads.
            new ClientDataAccess(installAttributes, logger).Update(client);
        }

        /// <summary>
        /// Changes the given addresses in place and returns the same list. Only addresses whose
        /// city or state IBGE code is zero, and whose zipcode contains digits, are looked up. A
        /// successful lookup sets CityIbgeCode only; StateIbgeCode is left as it was.
        /// </summary>
        private List<ClientAddress> VerifyCityIbgeCodeExistsAndApply(List<ClientAddress> clientAddressesList)
        {
            //Verifica os que estao sem ibgecode no municipio ou estado;
            if (clientAddressesList.Where(x => x.StateIbgeCode == 0 || x.CityIbgeCode == 0).ToList().Count > 0)
            {
                // The outer Where only avoids this loop when nothing is missing; the same zero
                // test is repeated per address.
                for (int i = 0; i < clientAddressesList.Count; i++)
                {
                    if (clientAddressesList[i].CityIbgeCode == 0 || clientAddressesList[i].StateIbgeCode == 0)
                    {
                        // Zipcodes with no digits, such as an empty string or letters only, are
                        // skipped, so those addresses keep their zero codes. The lookup below
                        // receives the zipcode as typed, not the digits-only form tested here.
                        if (Application.OnlyNumbers(clientAddressesList[i].Zipcode).Length > 0)
                        {
                            //Nao existe este ibgecode, buscar pelo cep a cidade e o estado.
                            var response = new LocationDataAccess(installAttributes, logger).GetZipcodeAddressInfo(clientAddressesList[i].Zipcode);
                            // An unknown zipcode returns null, and the address is left unchanged
                            // without any error being raised.
                            if (response != null)
                            {
                                clientAddressesList[i].CityIbgeCode = response.Ibgecode;
                            }
                        }
                    }
                }
            }
            return clientAddressesList;
        }

        /// <summary>
        /// Deletes without checking references; GetRecordDependency is the separate call that
        /// reports what still points at the client.
        /// </summary>
        public void Delete(int clientID)
        {
            new ClientDataAccess(installAttributes, logger).Delete(clientID);
        }

        /// <summary>
        /// Builds a dependency summary. The raw list is always attached, while HasDependencies and
        /// a readable message are set only when the list is not empty.
        /// </summary>
        public RecordDependency GetRecordDependency(int clientID)
        {
            RecordDependency recordDependency = new RecordDependency();

            List<RecordDependencyItem> dependencies = new ClientDataAccess(installAttributes, logger).ListDependencies(clientID);
            recordDependency.ListDependencies = dependencies;

            if (dependencies.Count > 0)
            {
                recordDependency.HasDependencies = true;
                // The message comes from Database.GetRecordDependencyMessage with the list and 20
                // passed along. With no dependencies, HasDependencies keeps its default and
                // Message stays unset.
                recordDependency.Message = Database.GetRecordDependencyMessage(dependencies, 20);
            }

            return recordDependency;
        }

        /// <summary>
        /// Paged client history, 5 entries per page by default. GetClientPrintable bypasses this
        /// and asks the data access for 1000 entries in one page.
        /// </summary>
        public PagedList<ClientHistory> GetClientHistotyPagedList(int clientID, int page = 1, int pageSize = 5)
        {
            return new ClientDataAccess(installAttributes, logger).GetClientHistoryPagedList(clientID, page, pageSize);
        }

        /// <summary>
        /// Loads export rows with the given filters. The same Export call with every filter null is
        /// what the import validation uses as its list of all stored clients.
        /// </summary>
        public List<ClientXls> GetExportData(DownloadFileInfo downloadFileInfo, string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? clientTypeID = null, int? isBlocked = null)
        {
            return new ClientDataAccess(installAttributes, logger).Export(searchTerm, cpf, cnpj, phone, email, clientTypeID, isBlocked);
        }

        /// <summary>
        /// Builds a one-sheet workbook: a styled header row from the ListFileColumns titles, one
        /// row per client, padding rows, then the serialized bytes. includeID adds the read-only
        /// Código Sistema column first and showColumnErrors adds Erros last. The errors sheet built
        /// during validation turns on both, and its titles are the ones ValidateImportFile looks
        /// for, so a corrected copy can be uploaded again.
        /// </summary>
        public byte[] ExportSheet(DownloadFileInfo downloadFileInfo, List<ClientXls> list, bool showColumnErrors = false, bool includeID = false)
        {
            // Defaults to the legacy .xls workbook (HSSF); only an Xlsx request switches to the
            // OpenXML workbook (XSSF).
            IWorkbook workbook = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
                workbook = new XSSFWorkbook();

            ISheet sheet1 = workbook.CreateSheet("Plan 1");

            // j is the current row index: 0 is the header, data rows start at 1, and padding
            // continues from the last data row.
            int j = 0;

            //Cria o heder
            IRow sheetRow = sheet1.CreateRow(j);

            // Bold 12pt Arial is used only in the header style; data cells keep the workbook
            // default font.
            IFont fontHeader = workbook.CreateFont();
            fontHeader.FontHeightInPoints = 12;
            fontHeader.FontName = "Arial";
            fontHeader.IsBold = true;

            ICellStyle cellHeaderForeColor = workbook.CreateCellStyle();
            cellHeaderForeColor.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellHeaderForeColor.FillPattern = FillPattern.SolidForeground;
            cellHeaderForeColor.Alignment = HorizontalAlignment.Center;
            cellHeaderForeColor.SetFont(fontHeader);

            // Grey, centered style without the bold font. It is applied to the ID and error cells,
            // the two columns the import treats as read-only.
            ICellStyle cellReadOnlyForeColor = workbook.CreateCellStyle();
            cellReadOnlyForeColor.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            cellReadOnlyForeColor.FillPattern = FillPattern.SolidForeground;
            cellReadOnlyForeColor.Alignment = HorizontalAlignment.Center;

            // exportColumns holds only titles. The data cells below are written by position, so
            // their order must follow the order in which titles are added here.
            var exportColumns = new List<ExportColumnInfo>();
            List<FileCollumn> fileColumnsList = ListFileColumns();

            // The ID title goes first when requested, matching the ID cell that each data row
            // writes first.
            if (includeID)
                exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ClientID, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.OfficialName, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AlternativeName, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.ClientType, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.PersonGender, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Cpf, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DocumentNumber, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DocumentIssuer, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DocumentState, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.IcmsContributorType, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Cnpj, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Ie, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Phone, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Mobile, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Fax, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Email, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Site, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressStreet, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressNumber, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressComplement, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressDistrict, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressCity, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressState, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressZipcode, fileColumnsList).Name });
            exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Birthdate, fileColumnsList).Name });

            // The errors title goes last, matching the last cell each data row writes.
            if (showColumnErrors)
                exportColumns.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Errors, fileColumnsList).Name });

            // With both optional columns there are 26 header cells; without them there are 24.
            for (int i = 0; i < exportColumns.Count; i++)
            {
                ICell cell = sheetRow.CreateCell(i);
                cell.SetCellValue(exportColumns[i].Name);
                cell.CellStyle = cellHeaderForeColor;
            }

            //Lista de tipos de clientes
            List<ClientType> clientTypes = new ClientTypeBusiness(installAttributes, logger).List();

            // clientTypes is loaded once before this loop and searched per row by ID, so the
            // database is not queried per client.
            foreach (ClientXls item in list)
            {
                j++;
                sheetRow = sheet1.CreateRow(j);
                int i = 0;

                // ID cell written as text, or as an empty string when the client has no ID, which
                // is the case for new clients listed in the errors sheet.
                if (includeID)
                {
                    ICell columnClientID = sheetRow.CreateCell(i++);
                    columnClientID.SetCellValue(item.ClientID?.ToString() ?? string.Empty);
                    columnClientID.CellStyle = cellReadOnlyForeColor;
                }

                // Maps the stored ICMS contributor ID back to the exact texts the import
                // recognises. 1 and 2 have their own labels; any other value, including null,
                // becomes Não Contribuinte, which the import reads back as 3.
                string icmsIndText = item.IcmsContributorTypeID == 1 ? "Contribuinte do ICMS" : item.IcmsContributorTypeID == 2 ? "Contribuinte Isento de Inscrição" : "Não Contribuinte";

                // A client type ID with no match falls back to a placeholder named Padrão. The
                // import also assigns Padrão to an empty type cell, so the value survives a round
                // trip.
                var clientType = clientTypes.Where(a => a.ClientTypeID == item.ClientTypeID).FirstOrDefault();
                if (clientType == null)
                {
                    clientType = new ClientType();
                    clientType.Name = "Padrão";
                }

                // Data cells follow the header order exactly. A new column needs the same
                // insertion in the title list above, or every later value shifts under the wrong
                // header.
                sheetRow.CreateCell(i++).SetCellValue(item.OfficialName);
                sheetRow.CreateCell(i++).SetCellValue(item.Name);
                sheetRow.CreateCell(i++).SetCellValue(clientType.Name);
                sheetRow.CreateCell(i++).SetCellValue(item.PersonGender);
                sheetRow.CreateCell(i++).SetCellValue(item.Cpf);
                sheetRow.CreateCell(i++).SetCellValue(item.DocumentNumber);
                sheetRow.CreateCell(i++).SetCellValue(item.DocumentIssuer);
                sheetRow.CreateCell(i++).SetCellValue(item.DocumentState);
                sheetRow.CreateCell(i++).SetCellValue(icmsIndText);
                sheetRow.CreateCell(i++).SetCellValue(item.Cnpj);
                sheetRow.CreateCell(i++).SetCellValue(item.Ie);
                sheetRow.CreateCell(i++).SetCellValue(item.Phone);
                sheetRow.CreateCell(i++).SetCellValue(item.Mobile);
                sheetRow.CreateCell(i++).SetCellValue(item.Fax);
                sheetRow.CreateCell(i++).SetCellValue(item.Email);
                sheetRow.CreateCell(i++).SetCellValue(item.Site);
                sheetRow.CreateCell(i++).SetCellValue(item.Address);
                sheetRow.CreateCell(i++).SetCellValue(item.Number);
                sheetRow.CreateCell(i++).SetCellValue(item.Complement);
                sheetRow.CreateCell(i++).SetCellValue(item.District);
                sheetRow.CreateCell(i++).SetCellValue(item.City);
                sheetRow.CreateCell(i++).SetCellValue(item.State);
                sheetRow.CreateCell(i++).SetCellValue(item.Zipcode);
                sheetRow.CreateCell(i++).SetCellValue(item.Birthday);

                if (showColumnErrors)
                {
                    ICell columnErros = sheetRow.CreateCell(i++);
                    // A null or empty error text is written as an empty string.
                    columnErros.SetCellValue(!string.IsNullOrEmpty(item.Erros) ? item.Erros : string.Empty);
                    columnErros.CellStyle = cellReadOnlyForeColor;
                }

            }

            //adicionando linhas em branco
            while (j < 20)
            {
                // Pads the sheet so rows up to index 20 exist. With 3 clients, rows 4 to 20 get a
                // single space in their first two cells. When the data already reaches row 20, no
                // padding is added.
                j++;
                sheetRow = sheet1.CreateRow(j);
                sheetRow.CreateCell(0).SetCellValue(" ");
                sheetRow.CreateCell(1).SetCellValue(" ");
            }

            //set full-width on each column
            for (int i = 0; i < exportColumns.Count; i++)
            {
                // Autosizes only the columns that have a header; padding cells outside them are
                // not sized.
                sheet1.AutoSizeColumn(i);
            }

            using (var memoryStream = new MemoryStream())
            {
                // Writes the whole workbook into memory; the stream is disposed after its bytes
                // are copied into the returned array.
                workbook.Write(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// First step of the S3 import. It resolves the uploaded item, validates it (with database
        /// checks when checkInDatabase is set), publishes an errors sheet when any row failed, and
        /// caches the result for the import step. InvalidOperationException carries messages meant
        /// for the user; any other failure is logged and rewrapped with a generic message.
        /// </summary>
        public ImportTableValidate ValidateImportFileUsingUrl(string s3ItemFullUrl, bool checkInDatabase)
        {
            AmazonHelper.S3Places s3Place = AmazonHelper.S3Places.ClientImport;
            // Only the file name of the S3 item is used, for the extension check and to name the
            // errors file.
            string filename = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installAttributes.ClientId, s3ItemFullUrl).ItemFilename;
            // Any name that contains .xls passes, so both .xls and .xlsx are accepted, while a
            // .csv upload throws.
            if (filename.IndexOf(".xls") == -1)
                throw new InvalidOperationException("Extensão do arquivo realizado upload deve ser .xls");

            // Builds the errors-file name from the upload. For example, clientes.xlsx first
            // becomes clientes.xls, then clientes_Errors_ followed by the current hour, minutes,
            // seconds and milliseconds, ending in .xls. The time suffix gives repeated validations
            // of the same file distinct names.
            string newFileName = filename.Replace(".xlsx", ".xls").Replace(".xls", $"_Errors_{DateTime.Now.ToString("HH-mm-ss_fff")}.xls");

            ImportTableValidate validate;

            // Times the download and validation for the log lines written below.
            var stopWatch = Stopwatch.StartNew();

            try
            {
                // isStreamFromS3 is true, so ValidateImportFile copies the download into memory
                // before parsing it.
                using (var stream = AmazonHelper.DownloadStreamUsingS3ItemFullUrl(s3Place, installAttributes.ClientId, s3ItemFullUrl))
                {
                    validate = ValidateImportFile(stream, checkInDatabase, true);
                    stopWatch.Stop();
                }
            }
            catch (InvalidOperationException)
            {
                // Validation messages raised by ValidateImportFile, such as missing columns, a bad
                // row or an empty file, reach the caller unchanged.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure inside the try is logged with the URL and reported as an
                // access failure, whether it came from the download or from validation.
                logger.WriteError(ex, "Validação Importação Clientes -- Não foi possível baixar do S3 o arquivo enviado para importação de clientes", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Não foi possível acessar o arquivo enviado, tente novamente", ex);
            }

            // A result carrying an ErrorsFile message is returned as is. No errors sheet,
            // ProcessId or cache entry is created, so this result cannot be imported.
            if (!string.IsNullOrEmpty(validate.ErrorsFile))
            {
                logger.WriteMessage("Validação Importação Clientes -- Arquivo com erro", $"S3Url={s3ItemFullUrl}, Erro={validate.ErrorsFile}", MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return validate;
            }

            // Only row errors produce an errors sheet; a fully valid file goes straight to
            // caching.
            if (validate.ErrorsQuantity > 0)
            {
                try
                {
                    //Gera o arquivo com os erros e coloca no S3
                    var errorListClients = validate.Clients.Where(a => !string.IsNullOrEmpty(a.Erros)).ToList();
                    // The errors sheet holds only the failed rows, with the ID and Erros columns
                    // included, and its S3 link is returned in ErrorsLinkFile.
                    var downloadFileInfo = new DownloadFileInfo("xls");
                    var fileContent = ExportSheet(downloadFileInfo, errorListClients, true, true);
                    validate.ErrorsLinkFile = AmazonHelper.UploadByteArray(s3Place, installAttributes.ClientId, newFileName, fileContent);
                }
                catch (Exception ex)
                {
                    // Failure to build or upload the errors sheet aborts the validation, and
                    // nothing is cached.
                    logger.WriteError(ex, "Validação Importação Clientes -- Não foi possível escrever no S3 o arquivo com os erros", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException("Não foi possível registrar o arquivo com os erros do arquivo enviado, tente novamente", ex);
                }
            }

            try
            {
                // A new GUID without dashes, lower-cased: 32 hex characters that the caller later
                // passes to ImportXlsUsingUrl.
                validate.ProcessId = Guid.NewGuid().ToString().Replace("-", "").ToLower();
                string cacheKey = string.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, validate.ProcessId);
                // Stores the whole result for 60 minutes, including every row with its planned
                // RecordOperation. The import step reads only this cached copy and never rereads
                // the file.
                RedisHelper.SetCache(logger, cacheKey, validate, TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Validação Importação Clientes -- Não foi possível escrever no Redis o resultado da validação", $"S3Url={s3ItemFullUrl}", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Não foi possível registrar no servidor o resultado da validação, tente novamente", ex); ;
            }

            // Logs the outcome. Linhas OK is Clients.Count, which includes the rows that have
            // errors.
            logger.WriteMessage("Validação Importação Clientes", $"S3Url={s3ItemFullUrl}, Linhas OK={validate.Clients.Count}, Linhas Erro={validate.ErrorsQuantity}, Arquivo Erros={validate.ErrorsLinkFile}, ProccessID={validate.ProcessId}", MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return validate;
        }

        /// <summary>
        /// Valida importacao, processa e verifica erros e aproveitamento da planilha xls (1997/2010)
        /// </summary>
        /// <param name="stream">Conteúdo do arquivo</param>
        /// <param name="checkInDatabase">Verificar em banco se existem os registros</param>
        /// <param name="isStreamFromS3">Indica se o conteúdo foi obtido do S3</param>
        /// <returns></returns>
        public ImportTableValidate ValidateImportFile(Stream stream, bool checkInDatabase, bool isStreamFromS3, bool validadDate = true, bool ignoreForBrabedor = false)
        {
            // Turns the stream into a DataTable and hands it to the DataTable overload. Streams
            // from S3 are first copied into a MemoryStream and read with a different second flag
            // than local streams.
            DataTable dataTable;

            if (!isStreamFromS3)
            {
                dataTable = ExcelReader.Read2(stream, false, true);
            }
            else
            {
                // The S3 stream is buffered in memory in full before ExcelReader parses it.
                MemoryStream ms = new MemoryStream();
                stream.CopyTo(ms);
                dataTable = ExcelReader.Read2(ms, true, true);
            }
            return ValidateImportFile(dataTable, checkInDatabase);
        }

        /// <summary>
        /// Valida uma planilha de clientes
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="checkInDatabase">Checar na base de dados</param>
        /// <returns></returns>
        public ImportTableValidate ValidateImportFile(DataTable dataTable, bool checkInDatabase)
        {
            // Works in three phases. It maps sheet headers to known columns, parses each non-blank
            // row into a ClientXls, and applies file-level rules; when checkInDatabase is set, it
            // then matches rows against stored clients to plan an insert, an update or no change.
            // Row problems are recorded in Erros; only structural problems throw: missing columns,
            // an unparsable ID, no filled rows, or a failed database load.
            var validate = new ImportTableValidate();

            var stopWatch = Stopwatch.StartNew();

            // A fresh column list on each call, because the loop below writes each column's index
            // into these objects.
            List<FileCollumn> fileColumns = ListFileColumns();

            List<string> columnsNotFound = new List<string>();
            foreach (var fc in fileColumns)
            {
                // Resets the index, so a header missing from this sheet reads as -1 rather than a
                // stale value.
                fc.ColumnIndex = -1; //clear

                //Encontrar que coluna no data table é a que representa esta coluna
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Headers match by title, ignoring case under the current culture; for
                    // example, a header cpf maps to the CPF column. The first matching header
                    // wins.
                    if (dataTable.Columns[i].ColumnName.Equals(fc.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fc.ColumnIndex = i;
                        break;
                    }
                }

                // Read-only columns (Código Sistema and Erros) may be absent; every other column
                // is required.
                if (fc.ColumnIndex == -1 && !fc.IsReadonly)
                    columnsNotFound.Add($"Coluna \"{fc.Name}\" não encontrada");
            }

            // All missing headers are reported in one message, for example Coluna "CPF" não
            // encontrada, Coluna "IE" não encontrada.
            if (columnsNotFound.Count > 0)
                throw new InvalidOperationException($"O arquivo enviado não possui as mesmas colunas do arquivo modelo.\r\n {string.Join(", ", columnsNotFound)}");

            // newClientTypes collects type names that appear in the sheet but not in the database,
            // one entry per name. They are created at import time.
            List<ClientXls> newItens = new List<ClientXls>();
            List<ClientType> newClientTypes = new List<ClientType>();

            for (int i = 0; i < dataTable.Rows.Count; ++i)
            {
                //Cria novo registro de cliente
                var client = new ClientXls();
                // RowNumber is i + 1, so it counts blank rows as well and keeps the row's position
                // even when blanks are skipped.
                client.RowNumber = i + 1;
                // The row is added to the list only after the blank-row check, so the "no rows
                // filled" check further down fires when every row is blank.

                try
                {
                    DataRow dr = dataTable.Rows[i];

                    // Blank rows are skipped without any error and are not added to the list.
                    if (Database.IsDataRowEmpty(dr, dataTable.Columns.Count))
                        continue; //ignora linhas em branco

                    // Rows are added before their cells are parsed, but a row that throws while
                    // parsing aborts the whole call, so a half-filled row never reaches the checks
                    // below.
                    newItens.Add(client);

                    //Cria client novo e prenche os atributos
                    FileCollumn fileCollumn;
                    string collumnValue;

                    // The ID cell is read only when the table has a column named Código Sistema.
                    // Without it every row has a null ClientID, and matching relies on documents
                    // and names.
                    if (dataTable.Columns.Contains(("Código Sistema")))
                    {
                        GetRowValue(FileCollumnTypes.ClientID, fileColumns, dr, out fileCollumn, out collumnValue);
                        if (fileCollumn != null && !string.IsNullOrWhiteSpace(collumnValue))
                        {
                            // A non-numeric ID such as 12a throws, and the catch below turns that
                            // into a message naming the row.
                            client.ClientID = Parser.ToInt32Nullable(collumnValue);
                            if (client.ClientID == null)
                                throw new InvalidOperationException($"\"{collumnValue}\" não é um valor válido para a coluna \"{fileCollumn.Name}\"");
                        }
                    }

                    GetRowValue(FileCollumnTypes.OfficialName, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.OfficialName = collumnValue;

                    GetRowValue(FileCollumnTypes.AlternativeName, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Name = collumnValue;

                    GetRowValue(FileCollumnTypes.ClientType, fileColumns, dr, out fileCollumn, out collumnValue);
                    // Every row gets its own ClientType object, and an empty cell becomes Padrão.
                    client.ClientType = new ClientType();
                    client.ClientType.Name = !string.IsNullOrEmpty(collumnValue) ? collumnValue : "Padrão";

                    GetRowValue(FileCollumnTypes.PersonGender, fileColumns, dr, out fileCollumn, out collumnValue);
                    // Keeps only the first letter, upper-cased: masculino becomes M, while x
                    // becomes X and is rejected later by the gender rule.
                    client.PersonGender = !string.IsNullOrEmpty(collumnValue) ? collumnValue.ToUpper().Substring(0, 1) : collumnValue;

                    GetRowValue(FileCollumnTypes.Cpf, fileColumns, dr, out fileCollumn, out collumnValue);
                    // Valid CPFs are normalized through FormatCpf. Invalid ones are kept as typed
                    // so the CPF rule below flags them.
                    client.Cpf = !string.IsNullOrEmpty(collumnValue) && Validation.IsCpf(collumnValue) ? Validation.FormatCpf(collumnValue) : collumnValue;

                    GetRowValue(FileCollumnTypes.DocumentNumber, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.DocumentNumber = collumnValue;

                    GetRowValue(FileCollumnTypes.DocumentIssuer, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.DocumentIssuer = collumnValue;

                    GetRowValue(FileCollumnTypes.DocumentState, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.DocumentState = collumnValue;

                    GetRowValue(FileCollumnTypes.IcmsContributorType, fileColumns, dr, out fileCollumn, out collumnValue);
                    // Exact, case-sensitive text match. Contribuinte do ICMS gives 1, Contribuinte
                    // Isento de Inscrição gives 2, and anything else, including an empty cell,
                    // gives 3. These are the same texts ExportSheet writes.
                    client.IcmsContributorTypeID = string.IsNullOrEmpty(collumnValue) ? 3 : collumnValue.Equals("Contribuinte do ICMS") ? 1 : collumnValue.Equals("Contribuinte Isento de Inscrição") ? 2 : 3;

                    GetRowValue(FileCollumnTypes.Cnpj, fileColumns, dr, out fileCollumn, out collumnValue);
                    // Same treatment as CPF: only valid CNPJs are reformatted, and invalid ones
                    // stay as typed for the CNPJ rule.
                    client.Cnpj = !string.IsNullOrEmpty(collumnValue) && Validation.IsCnpj(collumnValue) ? Validation.FormatCnpj(collumnValue) : collumnValue;

                    GetRowValue(FileCollumnTypes.Ie, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Ie = collumnValue;

                    GetRowValue(FileCollumnTypes.Phone, fileColumns, dr, out fileCollumn, out collumnValue);
                    // Phone, mobile and fax go through FormatPhone whenever the cell is not empty,
                    // without any validity check.
                    client.Phone = !string.IsNullOrEmpty(collumnValue) ? Validation.FormatPhone(collumnValue) : collumnValue;

                    GetRowValue(FileCollumnTypes.Mobile, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Mobile = !string.IsNullOrEmpty(collumnValue) ? Validation.FormatPhone(collumnValue) : collumnValue;

                    GetRowValue(FileCollumnTypes.Fax, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Fax = !string.IsNullOrEmpty(collumnValue) ? Validation.FormatPhone(collumnValue) : collumnValue;

                    GetRowValue(FileCollumnTypes.Email, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Email = collumnValue;

                    GetRowValue(FileCollumnTypes.Site, fileColumns, dr, out fileCollumn, out collumnValue);
                    // Sites are lower-cased; empty cells are left as they are.
                    client.Site = !string.IsNullOrEmpty(collumnValue) ? collumnValue.ToLower() : collumnValue;

                    GetRowValue(FileCollumnTypes.AddressStreet, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Address = collumnValue;

                    GetRowValue(FileCollumnTypes.AddressNumber, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Number = collumnValue;

                    GetRowValue(FileCollumnTypes.AddressComplement, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Complement = collumnValue;

                    GetRowValue(FileCollumnTypes.AddressDistrict, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.District = collumnValue;

                    GetRowValue(FileCollumnTypes.AddressCity, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.City = collumnValue;

                    GetRowValue(FileCollumnTypes.AddressState, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.State = collumnValue;

                    GetRowValue(FileCollumnTypes.AddressZipcode, fileColumns, dr, out fileCollumn, out collumnValue);
                    client.Zipcode = !string.IsNullOrEmpty(collumnValue) && Validation.IsCpf(collumnValue) ? Validation.FormatZipcode(collumnValue) : collumnValue;

                    GetRowValue(FileCollumnTypes.Birthdate, fileColumns, dr, out fileCollumn, out collumnValue);
                    // A parsable date is rewritten as yyyy-MM-dd. Text that does not parse is kept
                    // as typed and flagged by the date rule below.
                    client.Birthday = !string.IsNullOrEmpty(collumnValue) && Parser.ToDateTimeNullable(collumnValue) != null ? Parser.ToDateTime(collumnValue).ToString("yyyy-MM-dd") : collumnValue;
                }
                catch (Exception ex)
                {
                    // Any failure while reading a row aborts the whole validation with the row
                    // index (i + 1) and the original message.
                    throw new InvalidOperationException($"Erro ao processar a linha {(i + 1)} do arquivo -- {ex.Message}");
                }

            }

            // Reached when every row was blank, because blank rows are never added.
            if (newItens.Count == 0)
                throw new InvalidOperationException("Arquivo inválido, nenhuma linha preenchida");

            //Clientes com ID repetido
            List<int> duplicateClientIDs = newItens.Where(a => a.ClientID != null).GroupBy(a => a.ClientID).Where(g => g.Count() > 1).Select(g => g.Key.Value).ToList();
            // Each rule below assigns Erros outright, so a row failing several rules keeps the
            // message of the last one that applies. For example, a row with an empty name and an
            // invalid CPF ends with CPF inválido. Duplicate IDs are found only among the sheet's
            // own rows, not against the database.
            newItens.Where(a => a.ClientID != null && duplicateClientIDs.Contains(a.ClientID.Value)).ToList().ForEach(a => { a.Erros = "Código Sistema está duplicado. Se você está incluindo um novo registro, deixe esse registro em branco."; });

            //Nome Oficial
            newItens.Where(a => string.IsNullOrEmpty(a.OfficialName)).ToList().ForEach(a => { a.Erros = "Preenchimento do Nome/Razão social é obrigatório"; });

            //CPFs
            newItens.Where(a => !string.IsNullOrEmpty(a.Cpf) && !RalsaZo.Library.Validation.IsCpf(a.Cpf)).ToList().ForEach(a => { a.Erros = "CPF inválido"; });
            // CPFs are grouped by digits only, so 123.456.789-09 and 12345678909 count as the
            // same. Every row in such a group is flagged, including the first.
            List<string> duplicateCpfs = newItens.Where(a => !string.IsNullOrEmpty(a.Cpf)).GroupBy(a => Text.GetNumericCharacters(a.Cpf)).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            newItens.Where(a => duplicateCpfs.Contains(Text.GetNumericCharacters(a.Cpf))).ToList().ForEach(a => { a.Erros = "CPF está duplicado em mais de um cliente"; });

            //CNPJs
            newItens.Where(a => !string.IsNullOrEmpty(a.Cnpj) && !RalsaZo.Library.Validation.IsCnpj(a.Cnpj)).ToList().ForEach(a => { a.Erros = "CNPJ inválido"; });
            // Same grouping for CNPJs by their digits; every member of a duplicated group is
            // flagged.
            List<string> duplicateCnpjs = newItens.Where(a => !string.IsNullOrEmpty(a.Cnpj)).GroupBy(a => Text.GetNumericCharacters(a.Cnpj)).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            newItens.Where(a => duplicateCnpjs.Contains(Text.GetNumericCharacters(a.Cnpj))).ToList().ForEach(a => { a.Erros = "CNPJ está duplicado em mais de um cliente"; });

            //Validação de endereço
            newItens.Where(a => !string.IsNullOrEmpty(a.State) && !Validation.IsValidAddressUf(a.State)).ToList().ForEach(a => { a.Erros = "Estado do endereço é inválido, use a sigla, ex: SP, RJ..."; });
            newItens.Where(a => !string.IsNullOrEmpty(a.State) && !Validation.IsValidZipcode(a.Zipcode)).ToList().ForEach(a => { a.Erros = "CEP do endereço é inválido"; });

            //Validação de data
            newItens.Where(a => !string.IsNullOrEmpty(a.Birthday) && Parser.ToDateTimeNullable(a.Birthday) == null).ToList().ForEach(a => { a.Erros = "Data de aniversário inválida"; });

            //Cliente com CPF e CNPJ
            newItens.Where(a => !string.IsNullOrEmpty(a.Cpf) && !string.IsNullOrEmpty(a.Cnpj)).ToList().ForEach(a => { a.Erros = "Cliente com CPF e CNPJ preenchidos. Os clientes pessoa física devem ter somente o CPF e os clientes pessoa jurídica somente o CNPJ"; });

            //Validando nome duplicado
            var namesList = newItens.Where(a => a.Erros == null && string.IsNullOrEmpty(a.Cpf) && string.IsNullOrEmpty(a.Cnpj)).GroupBy(a => a.OfficialName).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            // Duplicate names are collected only among rows that are still error-free and have
            // neither CPF nor CNPJ. Then every row whose official name is in that set gets the
            // message, compared case-sensitively.
            newItens.Where(a => string.IsNullOrEmpty(namesList.Find(b => b.Equals(a.OfficialName))) == false).ToList().ForEach(a => { a.Erros = "Nome duplicado, mais de um cliente com o mesmo Nome/Razão Social. Altere o nome ou inclua CPF ou CNPJ para os clientes"; });

            //Genero
            string[] genders = new string[] { "M", "F" };
            // PersonGender has already been cut to one upper-case letter, so only M, F or empty
            // pass.
            newItens.Where(a => !string.IsNullOrEmpty(a.PersonGender) && !genders.Contains(a.PersonGender)).ToList().ForEach(a => { a.Erros = "Gênero do cliente inválido. São aceitos: M, F e vazio"; });

            //Endereços
            newItens.Where(a => !string.IsNullOrEmpty(a.Address) && (string.IsNullOrEmpty(a.City) || string.IsNullOrEmpty(a.State) || string.IsNullOrEmpty(a.Zipcode) || string.IsNullOrEmpty(a.Number))).ToList().ForEach(a => { a.Erros = $"Os campos Cidade, Estado, CEP e Número são obrigatórios quando o endereço é preenchido"; });

            // Interim counts; both are computed again after the database phase, which can add more
            // errors.
            validate.ItemQuantity = newItens.Count;
            validate.ErrorsQuantity = newItens.Where(a => !string.IsNullOrEmpty(a.Erros)).Count();

            //Verificar no banco se existe
            if (checkInDatabase)
            {
                List<ClientXls> clientsDb;
                List<ClientType> clientTypesDb;

                try
                {
                    var databaseStopWatch = Stopwatch.StartNew();
                    // Loads every stored client through the unfiltered export, plus all client
                    // types, once. Each row is then matched in memory, and a failure here aborts
                    // with the database message.
                    clientsDb = new ClientDataAccess(installAttributes, logger).Export(null, null, null, null, null, null, null);
                    clientTypesDb = new ClientTypeDataAccess(installAttributes, logger).List();
                    databaseStopWatch.Stop();
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"Erro ao obter a lista de clientes, tente novamente mais tarde -- {ex.Message}", ex);
                }

                // Holds the conflicting stored client found by the duplicate checks below, so its
                // code can appear in the error text.
                ClientXls duplicateClient = null;
                // Used for zipcode lookups of rows whose zipcode differs from the stored client's
                // or that match no stored client.
                LocationBusiness locationBusiness = new LocationBusiness(installAttributes, logger);

                foreach (ClientXls clientImport in newItens)
                {
                    ClientXls clientDb = null;

                    // Every row starts as no change. Rows already in error, or failing a check
                    // below, keep None and are skipped by the import.
                    clientImport.RecordOperation = RecordOperations.None;

                    // Rows that already have an error skip matching entirely.
                    if (string.IsNullOrEmpty(clientImport.Erros))
                    {
                        List<string> differentFieldsNames = new List<string>();

                        //Existe? procurar no banco
                        if (clientImport.ClientID != null)
                            clientDb = clientsDb.Where(a => a.ClientID == clientImport.ClientID).FirstOrDefault();

                        // Matching order: by ID when one is given; then by CPF digits, or else by
                        // CNPJ digits; and last by official name after RemoveDiacritics, among
                        // stored clients that have neither document. A row whose ID matches
                        // nothing still goes on to the document and name steps.
                        if (clientDb == null)
                        {
                            if (!string.IsNullOrEmpty(clientImport.Cpf))
                                clientDb = clientsDb.Where(a => !string.IsNullOrEmpty(a.Cpf) && Text.GetNumericCharacters(a.Cpf).Equals(Text.GetNumericCharacters(clientImport.Cpf))).FirstOrDefault();
                            else if (!string.IsNullOrEmpty(clientImport.Cnpj))
                                clientDb = clientsDb.Where(a => !string.IsNullOrEmpty(a.Cnpj) && Text.GetNumericCharacters(a.Cnpj).Equals(Text.GetNumericCharacters(clientImport.Cnpj))).FirstOrDefault();
                        }

                        //Se nenhum ainda procurar sem cpf e cnpj pelos nomes oficial ou alternativo
                        if (clientDb == null)
                            clientDb = clientsDb.Where(a => string.IsNullOrEmpty(a.Cpf) && string.IsNullOrEmpty(a.Cnpj) && ((Text.RemoveDiacritics(a.OfficialName).Equals(Text.RemoveDiacritics(clientImport.OfficialName)) && Text.RemoveDiacritics(a.Name).Equals(Text.RemoveDiacritics(clientImport.Name))) || Text.RemoveDiacritics(a.OfficialName).Equals(Text.RemoveDiacritics(clientImport.OfficialName)))).FirstOrDefault();

                        //Pegar o id do tipo de cliente em banco
                        var clientTypeAdd = clientTypesDb.Where(a => a.Name.Equals(clientImport.ClientType.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                        // Type names are compared case-insensitively, so Atacado in the sheet
                        // resolves to a stored ATACADO, and both the row's type and its
                        // ClientTypeID take the stored ID.
                        if (clientTypeAdd != null)
                        {
                            clientImport.ClientType.ClientTypeID = clientTypeAdd.ClientTypeID;
                            clientImport.ClientTypeID = clientTypeAdd.ClientTypeID;
                        }
                        else
                        {
                            // Unknown type: ID 0 for now, resolved by name after ImportXlsUsingUrl
                            // creates it. The queued object is the ClientType of the first row
                            // that used that name.
                            clientImport.ClientType.ClientTypeID = 0;
                            // Each unknown name is added only once, even when several rows use it.
                            if (!newClientTypes.Any(a => a.Name.Equals(clientImport.ClientType.Name, StringComparison.CurrentCultureIgnoreCase)))
                                newClientTypes.Add(clientImport.ClientType); //Marca para incluir no banco este tipo de cliente
                        }

                        // Conflict checks run only when a stored match exists. They look for a
                        // different stored client with the same CPF, CNPJ or name, and a hit
                        // records the error and skips the rest of this row.
                        if (clientDb != null)
                        {
                            //Outro cliente já esta cadastrado com este CPF
                            if (!string.IsNullOrEmpty(clientImport.Cpf))
                            {
                                // Example: the row matched client 10 by ID, but client 12 already
                                // has the same CPF digits, so the row fails with a message naming
                                // code 12.
                                duplicateClient = clientsDb.Where(a => a.ClientID != clientDb?.ClientID && !string.IsNullOrEmpty(a.Cpf) && Text.GetNumericCharacters(a.Cpf).Equals(Text.GetNumericCharacters(clientImport.Cpf))).FirstOrDefault();
                                if (duplicateClient != null)
                                {
                                    clientImport.Erros = $"CPF duplicado. Existe um outro cliente (código: {duplicateClient.ClientID}) cadastrado com esse CPF";
                                    continue;
                                }
                            }

                            //Outro cliente já esta cadastrado com este CNPJ
                            if (!string.IsNullOrEmpty(clientImport.Cnpj))
                            {
                                duplicateClient = clientsDb.Where(a => a.ClientID != clientDb?.ClientID && !string.IsNullOrEmpty(a.Cnpj) && Text.GetNumericCharacters(a.Cnpj).Equals(Text.GetNumericCharacters(clientImport.Cnpj))).FirstOrDefault();
                                if (duplicateClient != null)
                                {
                                    clientImport.Erros = $"CNPJ duplicado. Existe um outro cliente (código: {duplicateClient.ClientID}) cadastrado com esse CNPJ";
                                    continue;
                                }
                            }

                            //Validando nome duplicado se CPF e CNPJ estão vazios
                            if (!string.IsNullOrEmpty(clientImport.OfficialName) && string.IsNullOrEmpty(clientImport.Cpf) && string.IsNullOrEmpty(clientImport.Cnpj))
                            {
                                // Unlike the document checks, when the row has no ID the matched
                                // client itself counts as a conflict. A row without ID, CPF or
                                // CNPJ whose name equals stored client 10, also without documents,
                                // fails with a message naming code 10.
                                duplicateClient = clientsDb.Where(a => (a.ClientID != clientDb?.ClientID || clientImport.ClientID == null) && !string.IsNullOrEmpty(a.OfficialName) && string.IsNullOrEmpty(a.Cpf) && string.IsNullOrEmpty(a.Cnpj) && ((Text.RemoveDiacritics(a.OfficialName).Equals(Text.RemoveDiacritics(clientImport.OfficialName)) && Text.RemoveDiacritics(a.Name).Equals(Text.RemoveDiacritics(clientImport.Name))) || Text.RemoveDiacritics(a.OfficialName).Equals(Text.RemoveDiacritics(clientImport.OfficialName)))).FirstOrDefault();
                                if (duplicateClient != null)
                                {
                                    clientImport.Erros = $"Nome duplicado. Existe um outro cliente (código: {duplicateClient.ClientID}) com esse nome e sem CPF ou CNPJ";
                                    continue;
                                }
                            }
                        }

                        //Determinar PF/PJ caso já exista no banco
                        if (clientDb != null)
                            clientImport.PersonEntityTypeID = clientDb == null ? 1 : clientDb?.PersonEntityTypeID;

                        if (!string.IsNullOrEmpty(clientImport.Cnpj))
                            clientImport.PersonEntityTypeID = 0; //0=PJ
                        else if (!string.IsNullOrEmpty(clientImport.Cpf))
                            clientImport.PersonEntityTypeID = 1; //Com CPF, será PF

                        //Caso esteja sendo atualizado e os documentos estão vazios utilizar o que tem na base
                        if (clientImport.PersonEntityTypeID == null && clientDb != null)
                            clientImport.PersonEntityTypeID = clientDb?.PersonEntityTypeID;

                        //Caso não tenha nada preenchido e não exista no cara ele é PF
                        if (clientImport.PersonEntityTypeID == null)
                            clientImport.PersonEntityTypeID = 1;


                        //Localizando o endereco do cliente caso o cep esteja preenchido
                        if (!string.IsNullOrEmpty(clientImport.Zipcode))
                        {

                            //Determinar o endereco do cliente caso o cep seja o mesmo caso nao seja é necessario pesquisar o cep para achar este local
                            if (clientDb != null)
                            {
                                // Same zipcode digits as the stored client: its IBGE codes and
                                // address IDs are copied, so the row refers to the existing
                                // address records.
                                if (Text.GetNumericCharacters(clientImport.Zipcode).Equals(Text.GetNumericCharacters(clientDb.Zipcode)))
                                {
                                    clientImport.IbgeCityCode = clientDb?.IbgeCityCode;
                                    clientImport.IbgeStateCode = clientDb?.IbgeStateCode;
                                    clientImport.ClientAddressID = clientDb?.ClientAddressID;
                                    clientImport.AddressID = clientDb?.AddressID;
                                }
                            }

                            //Caso nao tenha encontrado o endereco do cliente, fazer uma pesquisa pelo CEP
                            if (clientImport.IbgeCityCode == null)
                            {
                                // Different or new zipcode: it is looked up by digits. Success
                                // sets fresh IBGE codes and clears both address IDs; an unknown
                                // zipcode fails the row and leaves it as no change.
                                var response = locationBusiness.GetZipcodeAddressInfo(Text.GetNumericCharacters(clientImport.Zipcode));
                                if (response != null)
                                {
                                    clientImport.IbgeCityCode = response.Ibgecode;
                                    clientImport.IbgeStateCode = response.StateIbgecode;
                                    clientImport.ClientAddressID = null;
                                    clientImport.AddressID = null;
                                }
                                else
                                {
                                    clientImport.Erros = "CEP não encontrado na base de endereços";
                                    continue;
                                }
                            }
                        }

                        // No stored match means insert. A match takes the stored ID and becomes an
                        // update only when AreEqual reports differences, and the names of the
                        // differing fields are kept for the import log.
                        if (clientDb == null)
                        {
                            clientImport.RecordOperation = RecordOperations.Insert;
                        }
                        else
                        {
                            // A row matched by document or name takes the stored ID here, so the
                            // update targets that client even though the sheet had no ID.
                            clientImport.ClientID = clientDb?.ClientID;

                            //Caso o cliente que esteja na planilha seja o mesmo que o cliente que esta no banco nao modificar a base
                            if (!clientDb.AreEqual(clientImport, out differentFieldsNames))
                            {
                                clientImport.RecordOperation = RecordOperations.Update;
                                clientImport.RecordDifferentFields = differentFieldsNames;
                            }
                        }
                    }
                }
            }


            // Final counts, including errors added by the database phase. ItemQuantity counts
            // every non-blank row, failed ones included.
            validate.ItemQuantity = newItens.Count;
            validate.ErrorsQuantity = newItens.Where(a => !string.IsNullOrEmpty(a.Erros)).Count();
            // Clients keeps every row, failed ones included; ImportXlsUsingUrl acts only according
            // to each row's RecordOperation.
            validate.Clients = newItens;

            //Qunatidade de novas
            validate.InsertClientTypeQuantity = newClientTypes.Count;
            validate.ClientTypes = newClientTypes;

            validate.ValidationMessages = new List<ImportValidationMessage>();
            // Each summary count ignores rows with errors. A message is added only when its count
            // is above zero, with singular wording for exactly one.
            validate.InsertQuantity = validate.Clients.Where(a => string.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.Insert).Count();

            if (validate.InsertQuantity > 0)
            {
                validate.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = validate.InsertQuantity == 1 ? $"Será incluido 1 cliente" : $"Serão incluidos {validate.InsertQuantity} clientes"
                });
            }

            validate.UpdateQuantity = validate.Clients.Where(a => string.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.Update).Count();

            if (validate.UpdateQuantity > 0)
            {
                validate.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = validate.UpdateQuantity == 1 ? $"Será atualizado 1 cliente" : $"Serão atualizados {validate.UpdateQuantity} clientes"
                });
            }

            // Rows marked Delete are counted and reported the same way as the other operations.
            validate.DeleteQuantity = validate.Clients.Where(a => string.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.Delete).Count();

            if (validate.DeleteQuantity > 0)
            {
                validate.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = validate.DeleteQuantity == 1 ? $"Será excluído 1 cliente" : $"Serão excluídos {validate.DeleteQuantity} clientes"
                });
            }

            validate.NoChangesQuantity = validate.Clients.Where(a => string.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.None).Count();

            if (validate.NoChangesQuantity > 0)
            {
                validate.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = validate.NoChangesQuantity == 1 ? $"Não será alterado 1 cliente" : $"Não serão alterados {validate.NoChangesQuantity} clientes"
                });
            }

            if (validate.InsertClientTypeQuantity > 0)
            {
                // Joins the new type names with commas and no spaces; for example, Atacado and
                // Varejo give Atacado,Varejo.
                string clientTypes = "";

                for (int i = 0; i < validate.ClientTypes.Count; i++)
                {
                    clientTypes += validate.ClientTypes[i].Name + (i == validate.ClientTypes.Count - 1 ? "" : ",");
                }

                validate.ValidationMessages.Add(new ImportValidationMessage()
                {
                    Messages = validate.InsertClientTypeQuantity == 1 ? $"Será incluido 1 tipo de cliente: {clientTypes}" : $"Serão incluidos {validate.InsertClientTypeQuantity} tipos de clientes: {clientTypes}"
                });
            }

            return validate;
        }

        /// <summary>
        /// Importa os clientes validados
        /// </summary>
        /// <param name="importValidate">Validação para ser importada</param>
        /// <returns>String vazia caso tudo certo</returns>
        public string ImportXls(ImportTableValidate importValidate)
        {
            //Coloca o conteudo do validate no redis com um tempo de vida para ele
            string cacheKey = string.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, importValidate.ProcessId);
            // For callers that already hold the validation result: it is written to Redis under
            // its ProcessId, replacing any cached copy, and then imported through
            // ImportXlsUsingUrl. ProcessId must already be set, because it forms the key that the
            // import reads back.
            RedisHelper.SetCache(logger, cacheKey, importValidate, TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));

            //Executa a importação

            ImportXlsUsingUrl(importValidate.ProcessId);

            // Always returns an empty string; every failure surfaces as an exception from
            // ImportXlsUsingUrl.
            return string.Empty;
        }

        /// <summary>
        /// Second step of the import. It loads the cached validation for processId, creates the
        /// queued client types, then inserts or updates the planned rows one at a time. When
        /// validation ran with checkInDatabase, rows that failed have RecordOperation None and are
        /// skipped here.
        /// </summary>
        public void ImportXlsUsingUrl(string processId)
        {
            //Tentar localizar o validate no redis
            string cacheKey = string.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, processId);

            ImportTableValidate importValidate;

            Stopwatch stopWatch = Stopwatch.StartNew();

            try
            {
                stopWatch = Stopwatch.StartNew();
                // A Redis failure and a missing entry are logged and reported separately, but both
                // ask the user to restart, since the entry lives only 60 minutes.
                importValidate = RedisHelper.GetCache<ImportTableValidate>(logger, cacheKey);
                stopWatch.Stop();
            }
            catch (Exception ex)
            {
                logger.WriteMessage("Importar clientes -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo", $"ProccessID={processId}, CacheKey={cacheKey}, MaxCache={EXPIRATION_MINUTES_CACHE_VALIDATION} minutes", MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                throw new InvalidOperationException("Erro ao recuperar a chave do processo de importação, tente reiniciar o processo", ex);
            }

            if (importValidate == null)
            {
                logger.WriteMessage("Importar clientes -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo", $"ProccessID={processId}, CacheKey={cacheKey}, MaxCache={EXPIRATION_MINUTES_CACHE_VALIDATION} minutes", MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Chave do processo de importação não encontrada tente reiniciar o processo");
            }

            // An empty row list aborts before any client type is created.
            if (importValidate.Clients == null || importValidate.Clients.Count == 0)
            {
                throw new InvalidOperationException("Não há registros para importar");
            }

            //Incluir os novos tipos de cliente
            if (importValidate.ClientTypes != null && importValidate.ClientTypes.Count > 0)
            {
                // New types are saved before any client, so the list reloaded below can resolve
                // their IDs by name.
                foreach (var item in importValidate.ClientTypes)
                {
                    new ClientTypeBusiness(installAttributes, logger).Save(item);
                }
            }

            //Recarrega os tipos de cliente para pegar os ids novos
            var clientTypes = new ClientTypeDataAccess(installAttributes, logger).List();

            //Percorrer a lista de clientes para fazer este real import
            ClientDataAccess clientDataAccess = new ClientDataAccess(installAttributes, logger);

            // Rows are written in list order. A failure throws and stops the loop, and rows
            // already written are not undone by this method.
            foreach (var clientXls in importValidate.Clients)
            {
                // Rows marked None or Delete are skipped; only Insert and Update write anything.
                if (clientXls.RecordOperation != RecordOperations.None && clientXls.RecordOperation != RecordOperations.Delete)
                {
                    //Passar o ID que encontrou para adicionar ou editar este cliente
                    var clientType = clientTypes.Find(a => a.Name.Equals(clientXls.ClientType.Name, StringComparison.CurrentCultureIgnoreCase));
                    // The type is resolved again by name, case-insensitively, against the reloaded
                    // list. A name still unknown falls back to type ID 1.
                    if (clientType != null)
                        clientXls.ClientType = clientType;
                    else
                        clientXls.ClientType.ClientTypeID = 1;

                    //Adiciona um novo
                    if (clientXls.RecordOperation == RecordOperations.Insert)
                    {
                        try
                        {
                            stopWatch = Stopwatch.StartNew();
                            // Each insert and update is logged with the serialized row and its
                            // duration; updates also list the changed field names found during
                            // validation.
                            clientDataAccess.InsertForImport(clientXls);
                            stopWatch.Stop();

                            logger.WriteMessage("Importar clientes -- cliente incluido", $"Client={JsonHelper.Serialize(clientXls)}", MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                        }
                        catch (Exception ex)
                        {
                            logger.WriteError(ex, $"Importar clientes -- Erro ao inserir cliente -- {ex.Message}", $"Client={JsonHelper.Serialize(clientXls)}", MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                            throw new InvalidOperationException($"Erro ao inserir cliente -- {ex.Message}", ex);
                        }
                    }

                    //Atualiza registro
                    if (clientXls.RecordOperation == RecordOperations.Update)
                    {
                        try
                        {
                            stopWatch = Stopwatch.StartNew();
                            clientDataAccess.UpdateForImport(clientXls);
                            stopWatch.Stop();

                            logger.WriteMessage("Importar clientes -- cliente atualizado", $"Campos alterados={string.Join(", ", clientXls.RecordDifferentFields)}, Client={JsonHelper.Serialize(clientXls)}", MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                        }
                        catch (Exception ex)
                        {
                            logger.WriteError(ex, $"Importar clientes -- Erro ao atualizar cliente -- {ex.Message}", $"Client={JsonHelper.Serialize(clientXls)}", MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                            throw new InvalidOperationException($"Erro ao atualizar cliente ({clientXls.ClientID}) -- {ex.Message}", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills [PropertyName] placeholders in ClientTemplate.html with the properties of
        /// ClientPrintable. Each value is cast to string, so a placeholder whose property is null
        /// is removed from the template, while a non-string property would make the cast throw.
        /// </summary>
        public string GetPrintableClient(int clientID)
        {
            var objInfo = GetClientPrintable(clientID);

            string template = Application.GetHtmlTemplate("ClientTemplate.html", installAttributes.SourceId);

            // White-label installs hide the by and by-free elements by adding display:none at the
            // start of their inline style. Only markup written exactly as class="by" style=" (or
            // by-free) is affected.
            if (installAttributes.IsWhiteLabel)
            {
                template = template.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display:none;");
                template = template.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display:none;");                
            }

            // Placeholder names must equal the property names exactly, for example [OfficialName];
            // a misspelled placeholder stays in the output untouched.
            foreach (PropertyInfo item in objInfo.GetType().GetProperties())
                template = template.Replace("[" + item.Name + "]", (string)item.GetValue(objInfo, null));

            return template;
        }

        private ClientPrintable GetClientPrintable(int clientID)
        {
            // 0 is rejected up front; any other ID that finds no client throws after the lookup.
            if (clientID == 0)
            {
                throw new Exception("ItemID não pode ser 0.");
            }

            var objInfo = Get(clientID);

            //Verifica se a objeto existe.
            if (objInfo == null)
            {
                throw new Exception("Erro ao obter o cliente");
            }
            // Loads up to 1000 history entries in one page, replacing whatever Get put in
            // ClientHistoryList.
            objInfo.ClientHistoryList = new ClientDataAccess(installAttributes, logger).GetClientHistoryPagedList(clientID, 1, 1000).Items;

            // ClientPrintable holds display strings only. Free-text fields are HTML-encoded before
            // they reach the template or the blocks built here.
            var client = new ClientPrintable();

            if (objInfo.OfficialName != null)
                client.OfficialName = HtmlEncode(objInfo.OfficialName);

            if (objInfo.Name != null)
                client.Name = HtmlEncode(objInfo.Name);

            if (objInfo.Cnpj != null)
                client.Cnpj = HtmlEncode(objInfo.Cnpj);

            // Maps the numeric ICMS type to the same three labels used by import and export; any
            // other value leaves the field null.
            if (objInfo.IcmsContributorTypeID >= 0)
            {
                if (objInfo.IcmsContributorTypeID == 1)
                {
                    client.IcmsContributorTypeID = "Contribuinte do ICMS";
                }
                else if (objInfo.IcmsContributorTypeID == 2)
                {
                    client.IcmsContributorTypeID = "Contribuinte Isento de Inscrição";
                }
                else if (objInfo.IcmsContributorTypeID == 3)
                {
                    client.IcmsContributorTypeID = "Não Contribuinte";
                }
            }

            if (objInfo.Ie != null)
                client.Ie = HtmlEncode(objInfo.Ie);

            if (objInfo.Im != null)
                client.Im = HtmlEncode(objInfo.Im);

            if (objInfo.Cpf != null)
                client.Cpf = HtmlEncode(objInfo.Cpf);

            if (objInfo.DocumentNumber != null)
                client.DocumentNumber = HtmlEncode(objInfo.DocumentNumber);

            if (objInfo.DocumentIssuer != null)
                client.DocumentIssuer = HtmlEncode(objInfo.DocumentIssuer);

            if (objInfo.DocumentState != null)
                client.DocumentState = HtmlEncode(objInfo.DocumentState);

            // Any other gender value leaves the field null, so its placeholder is removed.
            if (objInfo.PersonGender == PersonGendersEnum.Female)
            {
                client.PersonGender = "Feminino";
            }
            else if (objInfo.PersonGender == PersonGendersEnum.Male)
            {
                client.PersonGender = "Masculino";
            }

            // Formats the birthday as dd/MM/yyyy; a null birthday leaves the field null.
            if (objInfo.Birthday != null && objInfo.Birthday.HasValue)
                client.Birthday = string.Format("{0:dd/MM/yyyy}", objInfo.Birthday);

            var personEntityInformation = "";

            //Define os campos quando o cliente é pessoa física ou jurídica
            if (objInfo.PersonEntityType.ToString().Equals("Individual"))
            {
                // Individual clients get a block with nickname (Name), CPF, RG, gender and
                // birthday. The values are fields of client that were already encoded above, so
                // they are not encoded a second time.
                client.PersonEntityType = "Física";

                #region Pessoa Física
                personEntityInformation = "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">Apelido:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{0}</span>" +
                                                        "</p>" +
                                                    "</div>" +

                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">CPF:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{1}</span>" +
                                                        "</p>" +
                                                    "</div>" +

                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">RG:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{2}</span>" +
                                                        "</p>" +
                                                    "</div>" +

                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">Sexo:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{3}</span>" +
                                                        "</p>" +
                                                    "</div>" +

                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">Aniversário:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{4}</span>" +
                                                        "</p>" +
                                                    "</div>";

                // The argument order must match placeholders {0} to {4} in the block above.
                client.PersonEntityInformation = string.Format(personEntityInformation, client.Name, client.Cpf, client.DocumentNumber, client.PersonGender, client.Birthday);
                #endregion

            }
            else if (objInfo.PersonEntityType.ToString().Equals("Legal"))
            {
                // Legal clients get a block with trade name, CNPJ, ICMS label, IE and IM. Any
                // other PersonEntityType leaves PersonEntityInformation unset.
                client.PersonEntityType = "Jurídica";

                #region Pessoa Jurídica
                personEntityInformation = "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">Nome Fantasia:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{0}</span>" +
                                                        "</p>" +
                                                    "</div>" +

                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">CNPJ:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{1}</span>" +
                                                        "</p>" +
                                                    "</div>" +

                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">IE do Destinatário:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{2}</span>" +
                                                        "</p>" +
                                                    "</div>" +
                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">Inscrição Estadual:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{3}</span>" +
                                                        "</p>" +
                                                    "</div>" +

                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                        "<span class=\"sub-title\">Inscrição Municipal:&nbsp;</span>" +
                                                        "<span class=\"text-description\">{4}</span>" +
                                                        "</p>" +
                                                    "</div>";

                client.PersonEntityInformation = string.Format(personEntityInformation, client.Name, client.Cnpj, client.IcmsContributorTypeID, client.Ie, client.Im);

                #endregion
            }


            // ClientType must be non-null here, since its Name is read directly.
            if (objInfo.ClientType.Name != null)
                client.ClientType = HtmlEncode(objInfo.ClientType.Name);

            if (objInfo.Observation != null)
                client.Observation = HtmlEncode(objInfo.Observation);

            if (objInfo.Blocked == true)
            {
                client.Blocked = "Sim";
            }
            else if (objInfo.Blocked == false)
            {
                client.Blocked = "Não";
            }

            // A zero or negative credit limit leaves the field empty. The #,##0.00 pattern uses
            // the current culture's separators.
            if (objInfo.CreditLimit > 0)
                client.CreditLimit = objInfo.CreditLimit.ToString("#,##0.00");

            if (objInfo.Site != null)
                client.Site = HtmlEncode(objInfo.Site);

            if (objInfo.Email != null)
                client.Email = HtmlEncode(objInfo.Email);

            if (objInfo.Phone != null)
                client.Phone = HtmlEncode(objInfo.Phone);

            if (objInfo.Mobile != null)
                client.Mobile = HtmlEncode(objInfo.Mobile);

            if (objInfo.EmailNfe != null)
                client.EmailNfe = HtmlEncode(objInfo.EmailNfe);

            if (objInfo.IsIssRetained == true)
            {
                client.IsIssRetained = "Sim";
            }
            else if (objInfo.IsIssRetained == false)
            {
                client.IsIssRetained = "Não";
            }

            if (objInfo.FinalConsumer == true)
            {
                client.FinalConsumer = "Sim";
            }
            else if (objInfo.FinalConsumer == false)
            {
                client.FinalConsumer = "Não";
            }

            if (objInfo.RuralProducer == true)
            {
                client.RuralProducer = "Sim";
            }
            else if (objInfo.RuralProducer == false)
            {
                client.RuralProducer = "Não";
            }

            //Endereços do Cliente
            if (objInfo.ClientAddressList.Count > 0)
            {
                // Each section (addresses, contacts, bank details, documents, credit, history) is
                // built only when its list has entries. Each is an outer frame whose {0} is filled
                // with the joined row fragments.
                string address = "<div class=\"content address-content\">" +
                                        "<p class=\"content-title\"><span class=\"content-title-text\">endereço</span></p>" +
                                        "<div class=\"group-content\">" +
                                            "<div class=\"character-table address-context\">" +
                                                "<div class=\"char-head\">" +
                                                    "<p class=\"col-title\">CEP</p>" +
                                                    "<p class=\"col-title\">Endereço</p>" +
                                                    "<p class=\"col-title\">Nº</p>" +
                                                    "<p class=\"col-title\">Complemento</p>" +
                                                    "<p class=\"col-title\">Bairro</p>" +
                                                    "<p class=\"col-title\">Ativo</p>" +
                                                    "<p class=\"col-title\">Padrão</p>" +
                                                "</div>" +
                                                "<div class=\"char-body\">" +
                                                    "{0}" +
                                                "</div>" +
                                            "</div>" +
                                        "</div>" +
                                     "</div>";

                var sb = new StringBuilder();

                string itensAddress = "<div class=\"col-line\" ng-repeat=\"item in addressItemList track by $index\">" +
                                         "<p class=\"col-text\">{0}</p>" +
                                         "<p class=\"col-text\">{1}</p>" +
                                         "<p class=\"col-text\">{2}</p>" +
                                         "<p class=\"col-text\">{3}</p>" +
                                         "<p class=\"col-text\">{4}</p>" +
                                         "<p class=\"col-text\">{5}</p>" +
                                         "<p class=\"col-text\">{6}</p>" +
                                      "</div>";

                foreach (var addresses in objInfo.ClientAddressList)
                {
                    string isActive = "";
                    string isDefault = "";

                    // A null IsActive or IsDefault shows as an empty cell.
                    if (addresses.IsActive == true)
                    {
                        isActive = "Sim";
                    }
                    else if (addresses.IsActive == false)
                    {
                        isActive = "Não";
                    }

                    if (addresses.IsDefault == true)
                    {
                        isDefault = "Sim";
                    }
                    else if (addresses.IsDefault == false)
                    {
                        isDefault = "Não";
                    }

                    sb.AppendFormat(itensAddress, HtmlEncode(addresses.Zipcode), HtmlEncode(addresses.Address), HtmlEncode(addresses.Number), HtmlEncode(addresses.Complement), HtmlEncode(addresses.District), isActive, isDefault);
                }

                client.Address = string.Format(address, sb.ToString());
            }


            //Contatos do Cliente
            if (objInfo.ClientContactList.Count > 0)
            {
                string contact = "<div class=\"content contact-content\">" +
                                        "<p class=\"content-title\"><span class=\"content-title-text\">Contato</span></p>" +
                                        "<div class=\"group-content\">" +
                                            "<div class=\"character-table contact-context\">" +
                                                "<div class=\"char-head\">" +
                                                    "<p class=\"col-title\">Nome</p>" +
                                                    "<p class=\"col-title\">Cargo</p>" +
                                                    "<p class=\"col-title\">Telefone</p>" +
                                                    "<p class=\"col-title\">E-mail</p>" +
                                                "</div>" +
                                                "<div class=\"char-body\">" +
                                                    "{0}" +
                                                "</div>" +
                                            "</div>" +
                                        "</div>" +
                                     "</div>";

                var sb = new StringBuilder();

                string itensContact = "<div class=\"col-line\" ng-repeat=\"item in contactItemList track by $index\">" +
                                         "<p class=\"col-text\">{0}</p>" +
                                         "<p class=\"col-text\">{1}</p>" +
                                         "<p class=\"col-text\">{2}</p>" +
                                         "<p class=\"col-text\">{3}</p>" +
                                      "</div>";

                foreach (var contacts in objInfo.ClientContactList)
                {
                    sb.AppendFormat(itensContact, HtmlEncode(contacts.Name), HtmlEncode(contacts.Role), HtmlEncode(contacts.Phone), HtmlEncode(contacts.Email));
                }

                client.Contact = string.Format(contact, sb.ToString());
            }


            //Dados bancários do Cliente
            if (objInfo.ClientBankDetailsList.Count > 0)
            {
                string bankDetail = "<div class=\"content bank-content\">" +
                                        "<p class=\"content-title\"><span class=\"content-title-text\">Dados bancários</span></p>" +
                                        "<div class=\"group-content\">" +
                                            "<div class=\"character-table bank-context\">" +
                                                "<div class=\"char-head\">" +
                                                    "<p class=\"col-title\">Banco</p>" +
                                                    "<p class=\"col-title\">Agência</p>" +
                                                    "<p class=\"col-title\">Conta</p>" +
                                                "</div>" +
                                                "<div class=\"char-body\">" +
                                                    "{0}" +
                                                "</div>" +
                                            "</div>" +
                                        "</div>" +
                                     "</div>";

                var sb = new StringBuilder();

                string itensBankDetail = "<div class=\"col-line\" ng-repeat=\"item in bankDetailItemList track by $index\">" +
                                             "<p class=\"col-text\">{0}</p>" +
                                             "<p class=\"col-text\">{1}</p>" +
                                             "<p class=\"col-text\">{2}</p>" +
                                          "</div>";

                foreach (var bankDetails in objInfo.ClientBankDetailsList)
                {
                    string agency = "";
                    string account = "";

                    // Agency shows as number - digit when both exist, as the number alone when the
                    // digit is null, and empty when only the digit exists. For example, agency
                    // 1234 with digit 5 shows 1234 - 5. Account shows only when both number and
                    // digit exist, otherwise it is empty.
                    if (bankDetails.AgencyNumber != null && bankDetails.AgencyDigit != null)
                    {
                        agency = bankDetails.AgencyNumber + " - " + bankDetails.AgencyDigit;
                    }
                    else if (bankDetails.AgencyDigit == null)
                    {
                        agency = bankDetails.AgencyNumber;
                    }

                    if (bankDetails.AccountNumber != null && bankDetails.AccountDigit != null)
                    {
                        account = bankDetails.AccountNumber + " - " + bankDetails.AccountDigit;
                    }

                    sb.AppendFormat(itensBankDetail, HtmlEncode(bankDetails.Bank.Name), HtmlEncode(agency), HtmlEncode(account));
                }

                client.BankDetail = string.Format(bankDetail, sb.ToString());
            }


            //Documentos do Cliente
            if (objInfo.ClientDocumentList.Count > 0)
            {
                string document = "<div class=\"content bank-content\">" +
                                        "<p class=\"content-title\"><span class=\"content-title-text\">Documentos</span></p>" +
                                        "<div class=\"group-content\">" +
                                            "<div class=\"character-table bank-context\">" +
                                                "<div class=\"char-head\">" +
                                                    "<p class=\"col-title\">Tipo</p>" +
                                                    "<p class=\"col-title\">Documento</p>" +
                                                "</div>" +
                                                "<div class=\"char-body\">" +
                                                    "{0}" +
                                                "</div>" +
                                            "</div>" +
                                        "</div>" +
                                     "</div>";

                var sb = new StringBuilder();

                string itensDocument = "<div class=\"col-line\">" +
                                         "<p class=\"col-text\">{0}</p>" +
                                         "<p class=\"col-text\">{1}</p>" +
                                       "</div>";

                foreach (var documents in objInfo.ClientDocumentList)
                {
                    sb.AppendFormat(itensDocument, HtmlEncode(documents.DocumentType.Name), HtmlEncode(documents.Document));
                }

                client.Document = string.Format(document, sb.ToString());
            }


            //Crédito do Cliente
            if (objInfo.ClientFinancialEventList.Count > 0)
            {
                // Splits financial events by balance: above 0.009 counts as open, at or below
                // counts as paid, so fractions of a cent are treated as settled. Open events with
                // DaysLeft above 0 go to Total Vencidas and the rest to Total a Vencer; paid
                // events sum their Value, not their Balance.
                double totalExpiredEvents = 0;
                double totalUpcomingEvents = 0;
                double totalUsedLimit = 0;
                double totalPaidEvents = 0;
                double freeLimit = 0;


                //Total Vencidas
                var expiredItens = objInfo.ClientFinancialEventList.Where(x => x.DaysLeft > 0 && x.Balance > 0.009).ToList();
                totalExpiredEvents = expiredItens.Sum(x => x.Balance);


                //Total a vencer
                var upcomingItens = objInfo.ClientFinancialEventList.Where(x => x.DaysLeft <= 0 && x.Balance > 0.009).ToList();
                totalUpcomingEvents = upcomingItens.Sum(x => x.Balance);



                //Total paga
                var paidItens = objInfo.ClientFinancialEventList.Where(x => x.Balance <= 0.009).ToList();
                totalPaidEvents = paidItens.Sum(x => x.Value);



                //Total utilizado - total vencido + total a vencer
                totalUsedLimit = totalExpiredEvents + totalUpcomingEvents;


                //Total disponível - limite de credito - total utilizado
                freeLimit = (double)objInfo.CreditLimit - totalUsedLimit;



                // Worked example: limit 1000.00, expired balances 200.00 and upcoming balances
                // 300.00 give a used limit of 500.00 and 500.00 available. The available amount
                // goes negative when open balances exceed the limit.
                string credit = "<div class=\"content credit-content\">" +
                                        "<p class=\"content-title\"><span class=\"content-title-text\">Crédito</span></p>" +
                                        "<div class=\"group-content\">" +
                                            "<div class=\"character-table credit-context\">" +
                                                "<div class=\"resume-context\">" +
                                                    "<div class=\"column\">" +
                                                        "<div class=\"col-line\">" +
                                                            "<p>" +
                                                            "<span class=\"sub-title\">Total Vencidas:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + totalExpiredEvents.ToString("#,##0.00") + "</span>" +
                                                            "</p>" +
                                                        "</div>" +

                                                        "<div class=\"col-line\">" +
                                                            "<p>" +
                                                            "<span class=\"sub-title\">Limite de Crédito:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + objInfo.CreditLimit.ToString("#,##0.00") + "</span>" +
                                                            "</p>" +
                                                        "</div>" +
                                                    "</div>" +

                                                    "<div class=\"column\">" +
                                                        "<div class=\"col-line\">" +
                                                            "<p>" +
                                                            "<span class=\"sub-title\">Total a Vencer:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + totalUpcomingEvents.ToString("#,##0.00") + "</span>" +
                                                            "</p>" +
                                                        "</div>" +

                                                        "<div class=\"col-line\">" +
                                                            "<p>" +
                                                            "<span class=\"sub-title\">Limite Utilizado:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + totalUsedLimit.ToString("#,##0.00") + "</span>" +
                                                            "</p>" +
                                                        "</div>" +
                                                    "</div>" +

                                                    "<div class=\"column\">" +
                                                        "<div class=\"col-line\">" +
                                                            "<p>" +
                                                            "<span class=\"sub-title\">Total Pagas:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + totalPaidEvents.ToString("#,##0.00") + "</span>" +
                                                            "</p>" +
                                                        "</div>" +

                                                        "<div class=\"col-line\">" +
                                                            "<p>" +
                                                            "<span class=\"sub-title\">Limite Disponível:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + freeLimit.ToString("#,##0.00") + "</span>" +
                                                            "</p>" +
                                                        "</div>" +
                                                    "</div>" +
                                                "</div>" +

                                                "<div class=\"credit-info credit-expired\">" +
                                                "<p class=\"credit-title\">Parcelas Vencidas</p>" +
                                                    "<div class=\"char-head\">" +
                                                        "<p class=\"col-title\">Vencimento</p>" +
                                                        "<p class=\"col-title\">Conta</p>" +
                                                        "<p class=\"col-title\">Valor</p>" +
                                                        "<p class=\"col-title\">Saldo</p>" +
                                                    "</div>" +
                                                    "<div class=\"char-body\">" +
                                                        "{0}" +             //Vencidas
                                                    "</div>" +
                                                "</div>" +

                                                "<div class=\"credit-info credit-deu-to\">" +
                                                "<p class=\"credit-title\">Parcelas a Vencer</p>" +
                                                    "<div class=\"char-head\">" +
                                                        "<p class=\"col-title\">Vencimento</p>" +
                                                        "<p class=\"col-title\">Conta</p>" +
                                                        "<p class=\"col-title\">Valor</p>" +
                                                        "<p class=\"col-title\">Saldo</p>" +
                                                    "</div>" +
                                                    "<div class=\"char-body\">" +
                                                        "{1}" +             //A Vencer
                                                    "</div>" +
                                                "</div>" +

                                                "<div class=\"credit-info credit-payed\">" +
                                                "<p class=\"credit-title\">Parcelas Pagas</p>" +
                                                    "<div class=\"char-head\">" +
                                                        "<p class=\"col-title\">Vencimento</p>" +
                                                        "<p class=\"col-title\">Conta</p>" +
                                                        "<p class=\"col-title\">Valor</p>" +
                                                        "<p class=\"col-title\">Saldo</p>" +
                                                    "</div>" +
                                                    "<div class=\"char-body\">" +
                                                        "{2}" +             //Pagas
                                                    "</div>" +
                                                "</div>" +


                                            "</div>" +
                                        "</div>" +
                                     "</div>";

                // The three row lists reuse the same split as the totals, so the balances listed
                // in each table add up to its total.
                var sbExpired = new StringBuilder();

                string itensExpired = "<div class=\"col-line\">" +
                                         "<p class=\"col-text\">{0}</p>" +
                                         "<p class=\"col-text\">{1}</p>" +
                                         "<p class=\"col-text\">R$ {2}</p>" +
                                         "<p class=\"col-text\">R$ {3}</p>" +
                                      "</div>";

                foreach (var expiredsEvents in expiredItens)
                {
                    sbExpired.AppendFormat(itensExpired, string.Format("{0:dd/MM/yyyy}", expiredsEvents.Date), HtmlEncode(expiredsEvents.Description), expiredsEvents.Value.ToString("#,##0.00"), expiredsEvents.Balance.ToString("#,##0.00"));
                }



                var sbUpComing = new StringBuilder();

                string itensUpComing = "<div class=\"col-line\">" +
                                         "<p class=\"col-text\">{0}</p>" +
                                         "<p class=\"col-text\">{1}</p>" +
                                         "<p class=\"col-text\">R$ {2}</p>" +
                                         "<p class=\"col-text\">R$ {3}</p>" +
                                      "</div>";

                foreach (var upComingsEvents in upcomingItens)
                {
                    sbUpComing.AppendFormat(itensUpComing, string.Format("{0:dd/MM/yyyy}", upComingsEvents.Date), HtmlEncode(upComingsEvents.Description), upComingsEvents.Value.ToString("#,##0.00"), upComingsEvents.Balance.ToString("#,##0.00"));
                }



                var sbPaid = new StringBuilder();

                string itensPaid = "<div class=\"col-line\">" +
                                         "<p class=\"col-text\">{0}</p>" +
                                         "<p class=\"col-text\">{1}</p>" +
                                         "<p class=\"col-text\">R$ {2}</p>" +
                                         "<p class=\"col-text\">R$ {3}</p>" +
                                      "</div>";

                foreach (var paidEvents in paidItens)
                {
                    sbPaid.AppendFormat(itensPaid, string.Format("{0:dd/MM/yyyy}", paidEvents.Date), HtmlEncode(paidEvents.Description), paidEvents.Value.ToString("#,##0.00"), paidEvents.Balance.ToString("#,##0.00"));
                }



                // Placeholders {0}, {1} and {2} receive the expired, upcoming and paid rows in
                // that order. The totals were joined into the frame earlier, so only these three
                // braces remain for Format.
                client.Credit = string.Format(credit, sbExpired.ToString(), sbUpComing.ToString(), sbPaid.ToString());
            }

            //Histórico do Cliente
            if (objInfo.ClientHistoryList.Count > 0)
            {
                string history = "<div class=\"content history-content\">" +
                                        "<p class=\"content-title\"><span class=\"content-title-text\">Histórico</span></p>" +
                                        "<div class=\"group-content\">" +
                                            "<div class=\"character-table history-context\">" +
                                                "<div class=\"char-head\">" +
                                                    "<p class=\"col-title\">Data</p>" +
                                                    "<p class=\"col-title\">Descrição</p>" +
                                                    "<p class=\"col-title\">Status</p>" +
                                                "</div>" +
                                                "<div class=\"char-body\">" +
                                                    "{0}" +
                                                "</div>" +
                                            "</div>" +
                                        "</div>" +
                                     "</div>";

                var sb = new StringBuilder();

                string itensHistory = "<div class=\"col-line\">" +
                                            "<p class=\"col-text\">{0}</p>" +
                                            "<p class=\"col-text\">{1}</p>" +
                                            "<p class=\"col-text\">{2}</p>" +
                                      "</div>";

                foreach (var histories in objInfo.ClientHistoryList)
                {
                    // History rows show the date as dd/MM/yyyy, with observation and status
                    // encoded.
                    sb.AppendFormat(itensHistory, string.Format("{0:dd/MM/yyyy}", histories.Date), HtmlEncode(histories.Observation), HtmlEncode(histories.Status));
                }

                client.History = string.Format(history, sb.ToString());
            }

            // Render timestamp as dd/MM/yyyy HH:mm:ss in server local time.
            client.CurrentDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            return client;
        }

        // Converte um valor em texto HTML
        private static string HtmlEncode(object value)
        {
            // Accepts any object and encodes its ToString; a null value is passed to the encoder
            // as null.
            return WebUtility.HtmlEncode(value?.ToString());
        }

        /// <summary>
        /// Autocomplete
        /// </summary>
        /// <returns></returns>
        public List<Client> Autocomplete(String searchTerm)
        {
            // The search term is passed straight through to the data access.
            return new ClientDataAccess(installAttributes, logger).Autocomplete(searchTerm);
        }

        public ClientDocument GetDocumentByTypeID(int clientID, int documentType)
        {
            return new ClientDataAccess(installAttributes, logger).GetDocumentByTypeID(clientID, documentType);
        }

        /// <summary>
        /// Insere e atualiza o endereço de um cliente
        /// </summary>
        /// <param name="clientAddress"></param>
        /// <returns></returns>
        public ClientAddress SaveAddress(ClientAddress clientAddress)
        {
            var dataAccess = new ClientDataAccess(installAttributes, logger);
            // Saves, then reloads by the returned ID, so the caller receives the stored address
            // rather than its input.
            int clientAddressID = dataAccess.SaveAddress(clientAddress);
            return dataAccess.GetAddressByClientAddressID(clientAddressID);
        }

        public ClientAddress SaveAddressFromSale(ClientAddress clientAddress, int saleOrderID)
        {
            var dataAccess = new ClientDataAccess(installAttributes, logger);
            // Same save-then-reload as SaveAddress, with the sale order ID passed along to the
            // data access.
            int clientAddressID = dataAccess.SaveAddressFromSale(clientAddress, saleOrderID);
            return dataAccess.GetAddressByClientAddressID(clientAddressID);
        }

        public ClientAddress SaveAddressFromSync(ClientAddress clientAddress)
        {
            var dataAccess = new ClientDataAccess(installAttributes, logger);
            // Same save-then-reload as SaveAddress, through the sync-specific save.
            int clientAddressID = dataAccess.SaveAddressFromSync(clientAddress);
            return dataAccess.GetAddressByClientAddressID(clientAddressID);
        }

        /// <summary>
        /// Retorna as informações do endereço de um cliente
        /// </summary>
        /// <param name="addressID"></param>
        /// <returns></returns>
        public ClientAddress GetAddress(int addressID, int? clientID = null)
        {
            // clientID is optional and passed through as given.
            return new ClientDataAccess(installAttributes, logger).GetAddress(addressID, clientID);
        }

        /// <summary>
        /// Retorna o endereço de um cliente pelo ID offline
        /// </summary>
        /// <param name="offlineID">ID offline do endereço</param>
        /// <returns>ClientAddress</returns>
        public ClientAddress GetAddressByOfflineID(string offlineID)
        {
            return new ClientDataAccess(installAttributes, logger).GetAddressByOfflineID(offlineID);
        }

        /// <summary>
        /// Retorna o endereço de um cliente pelo ID do endereço do cliente
        /// </summary>
        /// <param name="clientAddressID">ID do endereço do cliente</param>
        /// <returns>ClientAddress</returns>
        public ClientAddress GetAddressByClientAddressID(int clientAddressID)
        {
            return new ClientDataAccess(installAttributes, logger).GetAddressByClientAddressID(clientAddressID);
        }

        /// <summary>
        /// Atualiza as informações fiscais de um cliente
        /// </summary>
        /// <param name="clientID"></param>
        /// <param name="personEntityType"></param>
        /// <param name="cpf"></param>
        /// <param name="cnpj"></param>
        /// <param name="ie"></param>
        /// <param name="suframa"></param>
        public void UpdateFiscalInfo(int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
        {
            // Writes only the listed fiscal fields for the client.
            new ClientDataAccess(installAttributes, logger).UpdateFiscalInfo(clientID, officialName, personEntityType, cpf, documentNumber, cnpj, ie, suframa);
        }

        /// <summary>
        /// Verificar se um cliente ja existe, a primeira verificacao é por id caso nao ache procura por cpf ou cnpj
        /// </summary>
        /// <param name="clientID"></param>
        public Client CheckExists(int clientID, int personEntityType, string cpf, string cnpj)
        {
            return new ClientDataAccess(installAttributes, logger).CheckExists(clientID, personEntityType, cpf, cnpj);
        }

        /// <summary>
        /// Verificar se um cliente ja existe, a verificacao é feita pelo cpf ou cnpj
        /// </summary>
        public Client CheckExistsByDocument(int personEntityType, string cpf, string cnpj)
        {
            return new ClientDataAccess(installAttributes, logger).CheckExistsByDocument(personEntityType, cpf, cnpj);
        }

        /// <summary>
        /// Get ClientForSale
        /// </summary>
        /// <param name="clientID"></param>
        public Client GetForSale(int clientID)
        {
            return new ClientDataAccess(installAttributes, logger).GetForSale(clientID);
        }

        /// <summary>
        /// Insere e altera registros na tabela cliente a partir da venda
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public Client SaveForSale(Client client, bool? checkDocumentDuplicity = true)
        {

            //Verifica cityibgecode ok
            if (client.ClientAddressList != null)
                client.ClientAddressList = VerifyCityIbgeCodeExistsAndApply(client.ClientAddressList);


            // Same flow as Save, but through the sale-specific methods: IBGE codes are filled,
            // then insert or update runs with the duplicity flag, then the client is reloaded
            // through GetForSale. Attached documents are not uploaded here.
            if (client.ClientID == null || client.ClientID == 0)
                new ClientDataAccess(installAttributes, logger).InsertForSale(client, checkDocumentDuplicity);
            else
                new ClientDataAccess(installAttributes, logger).UpdateForSale(client, checkDocumentDuplicity);

            return GetForSale(client.ClientID.Value);
        }

        /// <summary>
        /// The single definition of sheet titles, used to map imported headers and to write the XLS
        /// and CSV headers. Only Código Sistema and Erros are read-only, so only they may be
        /// missing from an uploaded sheet. Renaming a title changes what every uploaded sheet must
        /// contain.
        /// </summary>
        public List<FileCollumn> ListFileColumns()
        {
            List<FileCollumn> fileColumns = new List<FileCollumn>();

            fileColumns.Add(new FileCollumn(FileCollumnTypes.ClientID, "Código Sistema", true));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.OfficialName, "Nome/Razão Social"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AlternativeName, "Apelido/Nome fantasia"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.ClientType, "Tipo (Lista de Preços)"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.PersonGender, "Sexo (M ou F)"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Cpf, "CPF"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.DocumentNumber, "RG"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.DocumentIssuer, "Expedição RG"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.DocumentState, "UF do RG"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.IcmsContributorType, "Indicador IE Destinatário"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Cnpj, "CNPJ"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Ie, "IE"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Phone, "Telefone"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Mobile, "Celular"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Fax, "Fax"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Email, "Email"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Site, "Site"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AddressStreet, "Endereço"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AddressNumber, "Número"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AddressComplement, "Complemento"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AddressDistrict, "Bairro"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AddressCity, "Cidade"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AddressState, "Estado"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.AddressZipcode, "CEP"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Birthdate, "Data de nascimento"));
            fileColumns.Add(new FileCollumn(FileCollumnTypes.Errors, "Erros", true));

            return fileColumns;
        }

        public byte[] ExportCSV(DownloadFileInfo downloadFileType, List<ClientXls> list)
        {
            // Fields are separated by the current culture's list separator, so the same data comes
            // out comma- or semicolon-separated depending on the server culture.
            string delimiter = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            var clientTypes = new ClientTypeBusiness(installAttributes, logger).List();

            List<FileCollumn> fileColumnsList = ListFileColumns();

            StringBuilder sbCsv = new StringBuilder();
            // The CSV header has no ID or Erros column, and every title, the last one included, is
            // followed by the delimiter.
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.OfficialName, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AlternativeName, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.ClientType, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.PersonGender, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Cpf, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.DocumentNumber, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.DocumentIssuer, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.DocumentState, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.IcmsContributorType, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Cnpj, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Ie, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Phone, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Mobile, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Fax, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Email, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Site, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AddressStreet, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AddressNumber, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AddressComplement, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AddressDistrict, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AddressCity, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AddressState, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.AddressZipcode, fileColumnsList).Name, delimiter);
            sbCsv.AppendFormat("{0}{1}", FindFileColumn(FileCollumnTypes.Birthdate, fileColumnsList).Name, delimiter);

            sbCsv.Append("\r\n");

            foreach (ClientXls client in list)
            {
                // Same ICMS labels and Padrão fallback as ExportSheet, so CSV and XLS exports show
                // identical text.
                string icmsIndText = client.IcmsContributorTypeID == 1 ? "Contribuinte do ICMS" : client.IcmsContributorTypeID == 2 ? "Contribuinte Isento de Inscrição" : "Não Contribuinte";

                var clientType = clientTypes.Where(a => a.ClientTypeID == client.ClientTypeID).FirstOrDefault();
                if (clientType == null)
                {
                    clientType = new ClientType();
                    clientType.Name = "Padrão";
                }

                // Every value is wrapped in double quotes as it stands and followed by the
                // delimiter; a null value gives an empty pair of quotes.
                sbCsv.AppendFormat("\"{0}\"{1}", client.OfficialName, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Name, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", clientType.Name, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.PersonGender, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Cpf, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.DocumentNumber, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.DocumentIssuer, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.DocumentState, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", icmsIndText, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Cnpj, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Ie, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Phone, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Mobile, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Fax, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Email, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Site, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Address, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Number, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Complement, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.District, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.City, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.State, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Zipcode, delimiter);
                sbCsv.AppendFormat("\"{0}\"{1}", client.Birthday, delimiter);
                // Each row ends with CRLF, like the header.
                sbCsv.Append("\r\n");
            }

            var fileContent = Encoding.UTF8.GetBytes(sbCsv.ToString());
            // Prepends the UTF-8 byte order mark, so readers that check for one decode the
            // accented titles as UTF-8.
            return Encoding.UTF8.GetPreamble().Concat(fileContent).ToArray();
        }

        // Encontra uma coluna na lista de colunas do arquivo
        private FileCollumn FindFileColumn(FileCollumnTypes columnType, List<FileCollumn> list, bool required = true)
        {
            // When required (the default), a missing type throws; when required is false, the
            // method returns null instead.
            var column = list.FirstOrDefault(a => a.ColumnType == columnType);

            if (column == null && required)
                throw new InvalidOperationException($"Collumn {columnType} not configured in list");

            return column;
        }

        // Lê o valor da linha de acordo com o índice da coluna na planilha
        private void GetRowValue(FileCollumnTypes fileCollumnType, List<FileCollumn> fileColumnsList, DataRow row, out FileCollumn fileCollumn, out string rowValue)
        {
            fileCollumn = FindFileColumn(fileCollumnType, fileColumnsList, false);
            // Reads the cell at the index found by the header mapping and trims its ToString; a
            // DBNull cell gives an empty string. The mapping loop must already have run and found
            // the column, otherwise the index is -1.
            rowValue = row[fileCollumn.ColumnIndex].ToString().Trim();
        }

        /// <summary>
        /// One sheet column: its type, its title, whether it may be missing from an upload, and the
        /// index found in the current sheet (-1 until mapped).
        /// </summary>
        public class FileCollumn
        {
            public FileCollumnTypes ColumnType { get; set; }
            public string Name { get; set; }
            public bool IsReadonly { get; set; }
            public int ColumnIndex { get; set; }

            public FileCollumn(FileCollumnTypes columnType, string name, bool isReadonly = false)
            {
                this.ColumnType = columnType;
                this.Name = name;
                this.IsReadonly = isReadonly;
                this.ColumnIndex = -1;
            }
        }

        public enum FileCollumnTypes
        {
            ClientID,
            OfficialName,
            AlternativeName,
            ClientType,
            PersonGender,
            Cpf,
            DocumentNumber,
            DocumentIssuer,
            DocumentState,
            IcmsContributorType,
            Cnpj,
            Ie,
            Phone,
            Mobile,
            Fax,
            Email,
            Site,
            AddressStreet,
            AddressNumber,
            AddressComplement,
            AddressDistrict,
            AddressCity,
            AddressState,
            AddressZipcode,
            Birthdate,
            Errors
        }

        /// <summary>
        /// Delete Address
        /// </summary>
        /// <returns></returns>
        public int DeleteAddress(int clientID, int clientAddressID)
        {
            // Returns the data access result unchanged.
            return new ClientDataAccess(this.installAttributes, this.logger).DeleteAddress(clientID, clientAddressID);
        }

        /// <summary>
        /// ListClientAddressesListByPersonID
        /// </summary>
        /// <returns></returns>
        public List<ClientAddress> ClientAddressesListByPersonID(int personID)
        {
            // Addresses looked up by person ID and returned as the data access yields them.
            return new ClientDataAccess(this.installAttributes, this.logger).ClientAddressListByPersonID(personID);
        }
    }
}
