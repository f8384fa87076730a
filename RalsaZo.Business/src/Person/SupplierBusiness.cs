/*
 * Business layer for suppliers: most methods open a new SupplierDataAccess per call and pass
 * straight through, while this class adds spreadsheet export, import validation, import execution
 * and HTML printing. Import runs in two steps tied together by Redis. ValidateImportFileUsingUrl
 * downloads the S3 file, reads it into a DataTable, checks headers and rows, marks each error-free
 * row Insert, Update or None against the stored suppliers, and caches the result under a new
 * process ID. ImportXlsUsingUrl later reads that entry by the same ID and writes the Insert and
 * Update rows. Header texts come from ListFileColumns, which both the importer and the second
 * ExportSheet overload use.
 */
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using RalsaZo.Models.Person;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Business.Financial;
using RalsaZo.Extensions;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using RalsaZo.DataAccess.Person;
using static RalsaZo.Utils.AmazonHelper;
using RalsaZo.Models.Financial;
using RalsaZo.Library;
using RalsaZo.Models.Location;
using RalsaZo.Business.Location;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// Implements IValidateImportFile. ValidateImportFileUsingUrl and the stream overload of
    /// ValidateImportFile both end in the DataTable overload, so every file-based validation
    /// applies the same column and row rules.
    /// </summary>
    public class SupplierBusiness : IValidateImportFile
    {
        /// <summary>
        /// Per-install settings. ClientId scopes the S3 paths and the Redis keys, SourceId picks
        /// the print template, and IsWhiteLabel hides the branding blocks in it. The same instance
        /// is passed unchanged to every data-access and business object built in this class.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Shared with every helper created here. The import methods also log elapsed milliseconds
        /// and serialized suppliers through it.
        /// </summary>
        private readonly Erp.Interfaces.Logging.ILogger logger;
        /// <summary>
        /// Built once in the constructor and used only by SaveDocuments, to upload document files.
        /// </summary>
        private readonly DocumentFileBusiness documentFileBusiness;

        /// <summary>
        /// Redis key format: {0} is the ClientId and {1} the process ID, so client 42 and process
        /// "abc123" give "SupplierImport_42_abc123". Validation writes and import reads with this
        /// same format, so both sides must run with the same ClientId to find the entry.
        /// </summary>
        const string CACHE_KEY_VALIDATION = "SupplierImport_{0}_{1}";
        /// <summary>
        /// Cache duration in minutes, passed to RedisHelper.SetCache by both
        /// ValidateImportFileUsingUrl and ImportXls, and reported as MaxCache in the import's
        /// missing-key log line.
        /// </summary>
        const int EXPIRATION_MINUTES_CACHE_VALIDATION = 60;

        /// <summary>
        /// Keeps the install settings and logger, and builds the DocumentFileBusiness from the same
        /// pair so that uploads run under this install's settings.
        /// </summary>
        public SupplierBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.documentFileBusiness = new DocumentFileBusiness(installAttributes, logger);
        }

        /// <summary>
        /// Reads one supplier through a fresh SupplierDataAccess. Save and GetSupplierPrintable go
        /// through this method to return or print the stored state.
        /// </summary>
        public Supplier Get(int supplierID)
        {
            SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);

            return supplierDA.Get(supplierID);
        }

        /// <summary>
        /// Returns every supplier the data layer lists. No paging or filtering is applied here.
        /// </summary>
        public List<Supplier> List()
        {
            SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);

            return supplierDA.List();
        }

        /// <summary>
        /// All filters pass straight to the data layer, and null filters are sent as null. page and
        /// pageSize default to the first page of 20 rows. Unlike Export, this query also takes
        /// isCarrier.
        /// </summary>
        public PagedList<Supplier> GetPagedList(int page = 1,
                                                int pageSize = 20,
                                                string searchTerm = null,
                                                string cpf = null,
                                                string cnpj = null,
                                                string phone = null,
                                                string email = null,
                                                int? supplierTypeID = null,
                                                int? isBlocked = null,
                                                bool? isCarrier = null)
        {
            SupplierDataAccess supplierDataAccess = new SupplierDataAccess(installAttributes, logger);
            return supplierDataAccess.GetPagedList(page, pageSize, searchTerm, cpf, cnpj, phone, email, supplierTypeID, isBlocked, isCarrier);
        }

        /// <summary>
        /// Inserts when SupplierID is 0 and updates otherwise. It then uploads any attached files,
        /// calls FranchisingBusiness.RequestSupplierFill and returns a fresh read through Get.
        /// SaveDocuments builds file paths from SupplierID, so the document step relies on the ID
        /// the supplier carries after Insert. The returned object is a new read, not the instance
        /// passed in.
        /// </summary>
        public Supplier Save(Supplier supplier)
        {
            //INSERT OR UPDATE
            if (supplier.SupplierID == 0)
            {
                SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
                supplierDA.Insert(supplier);
            }
            else
            {
                SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
                supplierDA.Update(supplier);
            }

            //PROCESS IMAGE INCLUDED/UPDATED
            if (supplier?.SupplierDocumentList != null && supplier.SupplierDocumentList.Any())
            {
                // Runs only when the document list has at least one entry. Entries without a
                // DocumentFile are skipped inside SaveDocuments.
                SaveDocuments(supplier);
            }

            // Called on both the insert and the update path, after the documents have been
            // handled.
            new FranchisingBusiness(installAttributes, logger).RequestSupplierFill();

            // Reading back by ID returns what the data layer now holds, including the DocumentUrl
            // values written by SaveDocuments.
            return Get(supplier.SupplierID);
        }

        /// <summary>
        /// Uploads each attached file, then updates the whole supplier a second time so the
        /// returned URLs are persisted. The caller's document objects are changed in place:
        /// FileName gains the folder prefix and DocumentUrl gets the upload result.
        /// </summary>
        private void SaveDocuments(Supplier supplier)
        {
            //PROCESS IMAGE INCLUDED/UPDATED
            foreach (var document in supplier.SupplierDocumentList)
            {
                if (document.DocumentFile != null)
                {
                    // Groups uploads under the supplier's ID. Example: supplier 15 with file
                    // "contrato.pdf" gives "suppliers/15/contrato.pdf".
                    document.DocumentFile.FileName = $"suppliers/{supplier.SupplierID}/{document.DocumentFile.FileName}";
                    // The URL returned by the upload replaces DocumentUrl. Entries whose
                    // DocumentFile is null keep their current URL.
                    document.DocumentUrl = documentFileBusiness.UploadDocument(document.DocumentFile);
                }
            }

            // Runs once after the loop, even when no entry had a file to upload.
            SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
            supplierDA.Update(supplier);
        }

        /// <summary>
        /// Deletes by ID through the data layer. GetRecordDependency can be called first to see
        /// which records still refer to the supplier.
        /// </summary>
        public void Delete(int supplierID)
        {
            SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
            supplierDA.Delete(supplierID);
        }

        /// <summary>
        /// Builds the dependency report. ListDependencies is always set to the returned list, while
        /// HasDependencies and Message are set only when the list has entries. An empty list
        /// therefore leaves both at whatever defaults RecordDependency gives them.
        /// </summary>
        public RecordDependency GetRecordDependency(int supplierID)
        {
            var recordDependency = new RecordDependency();

            var listRecordDependency = new SupplierDataAccess(installAttributes, logger).ListDependencies(supplierID);

            recordDependency.ListDependencies = listRecordDependency;

            if (listRecordDependency.Count > 0)
            {
                recordDependency.HasDependencies = true;
                // Database.GetRecordDependencyMessage turns the dependency list into the text
                // shown to the user.
                recordDependency.Message = Database.GetRecordDependencyMessage(listRecordDependency);
            }

            return recordDependency;
        }

        /// <summary>
        /// Exports the stored suppliers that match the filters as spreadsheet bytes. The format,
        /// .xls or .xlsx, comes from downloadFileInfo.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo,
                             string searchTerm = null,
                             string cpf = null,
                             string cnpj = null,
                             string phone = null,
                             string email = null,
                             int? supplierTypeID = null,
                             int? isBlocked = null)
        {


            // The data layer returns SupplierXls rows, the same shape that ExportSheet writes.
            List<SupplierXls> list = new SupplierDataAccess(installAttributes, logger).Export(searchTerm,
                                                                                              cpf,
                                                                                              cnpj,
                                                                                              phone,
                                                                                              email,
                                                                                              supplierTypeID,
                                                                                              isBlocked);

            // Three arguments bind to the first ExportSheet overload, because the second would
            // need its includeID default filled in. The result has the fixed headers, including
            // carrier and rural producer, and no errors column.
            return ExportSheet(downloadFileInfo, list, false);
        }

        /// <summary>
        /// First ExportSheet overload. It writes a header row and then one row per supplier, with
        /// fixed cell positions 0 to 23, plus the errors text at 24 when showErrorsColumn is true.
        /// The header list and the cell positions in the loop must stay in the same order, or
        /// values land under the wrong titles.
        /// </summary>
        public byte[] ExportSheet(DownloadFileInfo downloadFileInfo, List<SupplierXls> list, bool showErrorsColumn = false)
        {
            // HSSFWorkbook produces the older .xls format. It is replaced by XSSFWorkbook only
            // when the requested type is Xlsx.
            IWorkbook wb = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            // Single sheet. rowIndex 0 is the header row, and data starts at 1.
            ISheet sheet1 = wb.CreateSheet("Plan 1");
            var rowIndex = 0;
            var row = sheet1.CreateRow(rowIndex);

            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            // Header style: grey 25% solid fill, centered, using the bold 12pt Arial font set up
            // above. It is applied only to header cells.
            var cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(font);

            // 24 titles, matching positions 0 to 23 of the data cells written in the loop below.
            List<ExportColumnInfo> columnsTitle = new List<ExportColumnInfo>();
            columnsTitle.Add(new ExportColumnInfo() { Name = "Nome/Razão Social" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Apelido/Nome fantasia" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Sexo (M ou F)" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "CPF" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "RG" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Expedição RG" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "UF do RG" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Indicador IE Destinatário" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "CNPJ" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "IE" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Telefone" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Celular" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Fax" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Email" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Site" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Endereço" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Número" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Complemento" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Bairro" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Cidade" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Estado" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "CEP" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Transportadora" });
            columnsTitle.Add(new ExportColumnInfo() { Name = "Produtor Rural" });

            // The errors title lands at index 24 only when requested, matching cell 24 in the
            // loop.
            if (showErrorsColumn)
            {
                columnsTitle.Add(new ExportColumnInfo() { Name = "Erros" });
            }

            // Header cells are created from columnsTitle, so the header has 24 or 25 cells
            // depending on the errors flag.
            for (var i = 0; i < columnsTitle.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(columnsTitle[i].Name);
                cell.CellStyle = cellStyle;
            }

            // Each supplier takes the next row. Every property is written as a text cell,
            // including numbers such as CPF and ZIP code.
            foreach (SupplierXls supplier in list)
            {
                rowIndex += 1;
                row = sheet1.CreateRow(rowIndex);

                row.CreateCell(0).SetCellValue(supplier.OfficialName);
                row.CreateCell(1).SetCellValue(supplier.Name);
                row.CreateCell(2).SetCellValue(supplier.PersonGender);
                row.CreateCell(3).SetCellValue(supplier.Cpf);
                row.CreateCell(4).SetCellValue(supplier.DocumentNumber);
                row.CreateCell(5).SetCellValue(supplier.DocumentIssuer);
                row.CreateCell(6).SetCellValue(supplier.DocumentState);
                row.CreateCell(7).SetCellValue(supplier.IcmsContributorType);
                row.CreateCell(8).SetCellValue(supplier.Cnpj);
                row.CreateCell(9).SetCellValue(supplier.Ie);
                row.CreateCell(10).SetCellValue(supplier.Phone);
                row.CreateCell(11).SetCellValue(supplier.Mobile);
                row.CreateCell(12).SetCellValue(supplier.Fax);
                row.CreateCell(13).SetCellValue(supplier.Email);
                row.CreateCell(14).SetCellValue(supplier.Site);
                row.CreateCell(15).SetCellValue(supplier.Address);
                row.CreateCell(16).SetCellValue(supplier.Number);
                row.CreateCell(17).SetCellValue(supplier.Complement);
                row.CreateCell(18).SetCellValue(supplier.District);
                row.CreateCell(19).SetCellValue(supplier.City);
                row.CreateCell(20).SetCellValue(supplier.State);
                row.CreateCell(21).SetCellValue(supplier.Zipcode);

                // The cell is written as "Não" first and then written again as "Sim" when
                // IsCarrier is true, so the boolean shows as one of those two words. The next line
                // does the same for RuralProducer.
                row.CreateCell(22).SetCellValue("Não"); if (supplier.IsCarrier) { row.CreateCell(22).SetCellValue("Sim"); }
                row.CreateCell(23).SetCellValue("Não"); if (supplier.RuralProducer) { row.CreateCell(23).SetCellValue("Sim"); }

                if (showErrorsColumn)
                {
                    row.CreateCell(24).SetCellValue(supplier.Erros);
                }
            }

            //placeholder
            while (rowIndex < 20)
            {
                // Pads the sheet with blank rows until rowIndex reaches 20. Example: 3 suppliers
                // fill rows 1 to 3, and rows 4 to 20 get a single space in their first two cells.
                // With 25 suppliers the loop does not run.
                rowIndex += 1;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Auto-sizing runs after all rows exist, so each width fits the longest value in its
            // column, header included.
            for (var i = 0; i < columnsTitle.Count; i++)
            {
                sheet1.AutoSizeColumn(i);
            }

            byte[] xlsFile;

            // Writes the whole workbook into memory and copies out its bytes. The stream is
            // disposed once ToArray has taken them.
            using (System.IO.MemoryStream exportData = new System.IO.MemoryStream())
            {
                wb.Write(exportData);
                xlsFile = exportData.ToArray();
            }

            return xlsFile;
        }

        /// <summary>
        /// Validates an uploaded stream through the data layer, logs the elapsed time, and returns
        /// the rows the data layer reports with an errors sheet attached as a data URI.
        /// </summary>
        public ImportTableValidate ValidateXls(System.IO.Stream stream)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();

            ImportTableValidate importTableValidate = new SupplierDataAccess(installAttributes, logger).ValidateXls(stream);

            logger.WriteEvent($"Validação: arquivo XLS fornecedores", null, System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            DownloadFileInfo downloadFileInfo = new DownloadFileInfo("xls");
            // No sheet is built when the data layer returns no rows. Otherwise every returned row
            // is exported with the errors column, through the first ExportSheet overload again.
            Byte[] fileBytes = importTableValidate.Supliers.Count > 0 ? ExportSheet(downloadFileInfo, importTableValidate.Supliers, true) : null;

            // Base64 data URI with the Excel MIME type, so the caller can offer it directly as a
            // download. It is null when no sheet was built.
            importTableValidate.ErrorsFile = fileBytes == null ? null : $"data:application/vnd.ms-excel;base64,{Convert.ToBase64String(fileBytes)}";
            // ErrorsQuantity counts every returned row, not only rows whose Erros text is set.
            importTableValidate.ErrorsQuantity = importTableValidate.Supliers.Count;

            return importTableValidate;
        }

        /// <summary>
        /// Hands the table name to the data layer's import. This is separate from the Redis-based
        /// ImportXls overload further down.
        /// </summary>
        public void ImportXls(string tableName)
        {
            new SupplierDataAccess(installAttributes, logger).ImportXls(tableName);
        }

        /// <summary>
        /// Removes the temporary table tied to processID through the data layer.
        /// </summary>
        public void RemoveTempTable(string processID)
        {
            new SupplierDataAccess(installAttributes, logger).RemoveTempTable(processID);
        }

        /// <summary>
        /// isTransporter passes through as given, and null is sent unchanged.
        /// </summary>
        public List<Supplier> Autocomplete(string searchTerm, bool? isTransporter)
        {
            return new SupplierDataAccess(installAttributes, logger).Autocomplete(searchTerm, isTransporter);
        }

        /// <summary>
        /// Passes the ID, entity type, CPF and CNPJ to the data layer unchanged and returns
        /// whatever supplier it finds.
        /// </summary>
        public Supplier CheckExists(int supplierID, int personEntityType, string cpf, string cnpj)
        {
            SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
            return supplierDA.CheckExists(supplierID, personEntityType, cpf, cnpj);
        }

        /// <summary>
        /// Reads the supplier through the purchase-specific data-access query. SaveForPurchase
        /// returns its result through this method.
        /// </summary>
        public Supplier GetForPurchase(int supplierID)
        {
            SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
            return supplierDA.GetForPurchase(supplierID);
        }

        /// <summary>
        /// Same insert-or-update split as Save, keyed on SupplierID 0, but it uses the
        /// purchase-specific data-access calls and uploads no documents. It also calls
        /// RequestSupplierFill and returns a fresh read through GetForPurchase.
        /// </summary>
        public Supplier SaveForPurchase(Supplier supplier)
        {
            //INSERT OR UPDATE
            if (supplier.SupplierID == 0)
            {
                SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
                supplierDA.InsertForPurchase(supplier);
            }
            else
            {
                SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
                supplierDA.UpdateForPurchase(supplier);
            }

            new FranchisingBusiness(installAttributes, logger).RequestSupplierFill();

            return GetForPurchase(supplier.SupplierID);
        }

        /// <summary>
        /// Reads the supplier through the data-access query for invoice transporters.
        /// </summary>
        public Supplier GetForInvoiceTransporter(int supplierID)
        {
            SupplierDataAccess supplierDA = new SupplierDataAccess(installAttributes, logger);
            return supplierDA.GetForInvoiceTransporter(supplierID);
        }

        /// <summary>
        /// Validates a file already uploaded to S3 and prepares it for import. It resolves the item
        /// from the URL and requires ".xls" in its name. It then downloads and validates the file,
        /// uploads a sheet of the failing rows when there are errors, and caches the result in
        /// Redis under a new ProcessId for ImportXlsUsingUrl. Each failing step is logged and
        /// surfaced as an InvalidOperationException with a user-facing message.
        /// </summary>
        public ImportTableValidate ValidateImportFileUsingUrl(string s3ItemFullUrl, bool checkInDatabase)
        {
            //DOWNLOAD THE FILE FROM AWS
            S3Places s3Place = S3Places.GeneralLocation;

            // Parses the URL within the GeneralLocation place of this ClientId. ItemFilename is
            // used below for both the extension check and the errors file name.
            var itemInfo = AmazonHelper.GetS3ItemInfoFromS3Url(s3Place, installAttributes.ClientId, s3ItemFullUrl);

            // Culture-sensitive, case-sensitive substring test. "lista.xlsx" and "lista.xls" both
            // pass because each contains ".xls", while "LISTA.XLS" is rejected.
            if (itemInfo.ItemFilename.IndexOf(".xls") == -1)
            {
                throw new InvalidOperationException("Extensão do arquivo realizado upload deve ser .xls");
            }

            // Both extensions end as .xls with a time suffix. Example at 09:05:07.123:
            // "lista.xlsx" first becomes "lista.xls", then "lista_Errors_09-05-07_123.xls".
            // Without the first Replace, the name would end in "_123.xlsx". Every occurrence of
            // ".xls" in the name is replaced, not only the extension.
            var errorsFilename = itemInfo.ItemFilename.Replace(".xlsx", ".xls").Replace(".xls", $"_Errors_{DateTime.Now.ToString("HH-mm-ss_fff")}.xls");

            // Stopped right after validation, so the logged time covers the download and
            // validation but not the S3 upload or the Redis write.
            var watch = System.Diagnostics.Stopwatch.StartNew();

            //VALIDATE THE FILE
            ImportTableValidate importResult;

            // Validation errors (InvalidOperationException, e.g. missing columns or a bad row)
            // pass through with their own message. Any other exception reaches the user as the
            // generic "could not access the file" message, with the original kept as inner.
            try
            {
                // The download stream is disposed when validation returns or throws.
                // checkInDatabase is passed through, and isStreamFromS3 is true, so the content is
                // copied into memory before it is read.
                using (Stream stream = AmazonHelper.DownloadStreamUsingS3ItemFullUrl(s3Place, installAttributes.ClientId, s3ItemFullUrl))
                {
                    importResult = ValidateImportFile(stream, checkInDatabase, true);
                    watch.Stop();
                }
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Validação Importação Fornecedores -- Não foi possível baixar do S3 o arquivo enviado para importação de fornecedores", $"S3Url={s3ItemFullUrl}", System.Reflection.MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Não foi possível acessar o arquivo enviado, tente novamente", ex);
            }

            // A result that already carries ErrorsFile is logged and returned at once. It gets no
            // errors link, no ProcessId and no Redis entry, so it cannot be imported by process
            // ID.
            if (!String.IsNullOrEmpty(importResult.ErrorsFile))
            {
                logger.WriteMessage("Validação Importação Fornecedores -- Arquivo com erro", $"S3Url={s3ItemFullUrl}, Erro={importResult.ErrorsFile}", System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                return importResult;
            }

            // Only rows whose Erros text is set go into the errors sheet. Rows without errors stay
            // out of that sheet but remain in the cached result.
            if (importResult.ErrorsQuantity > 0)
            {
                try
                {
                    var lines = importResult.Supliers.Where(a => !String.IsNullOrEmpty(a.Erros)).ToList();

                    // Three arguments select the first ExportSheet overload, so the sheet has the
                    // fixed headers plus the errors column.
                    var errorsFile = ExportSheet(new DownloadFileInfo("xls"), lines, true);

                    // Stored under the file name built before validation. The returned link is
                    // what the caller receives in ErrorsLinkFile.
                    importResult.ErrorsLinkFile = AmazonHelper.UploadByteArray(S3Places.GeneralLocation, installAttributes.ClientId, errorsFilename, errorsFile);

                    // Clearing ValidationMessages drops the insert and update summary, leaving the
                    // errors link as the result to show.
                    importResult.ValidationMessages = null;
                }
                catch (Exception ex)
                {
                    logger.WriteError(ex, $"Validação Importação Fornecedores -- Não foi possível escrever no S3 o arquivo com os erros", $"S3Url={s3ItemFullUrl}", System.Reflection.MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException("Não foi possível registrar o arquivo com os erros do arquivo enviado, tente novamente", ex);
                }
            }

            //STORE RESULT IN REDIS

            try
            {
                // 32 lowercase hex characters, the GUID with its dashes removed. This ID is the
                // only handle ImportXlsUsingUrl gets to the cached result.
                importResult.ProcessId = Guid.NewGuid().ToString().Replace("-", "").ToLower();

                var cacheKey = String.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, importResult.ProcessId);

                // The full result is cached, including rows with errors and each row's
                // RecordOperation. The import later acts only on those operations.
                RedisHelper.SetCache(logger, cacheKey, importResult, TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Validação Importação Fornecedores -- Não foi possível escrever no Redis o resultado da validação", $"S3Url={s3ItemFullUrl}", System.Reflection.MethodBase.GetCurrentMethod());
                throw new InvalidOperationException("Não foi possível registrar no servidor o resultado da validação, tente novamente", ex);
            }

            // Summary log line. "Linhas OK" reports Supliers.Count, which includes the rows that
            // have errors.
            logger.WriteMessage("Validação Importação Fornecedores", $"S3Url={s3ItemFullUrl}, Linhas OK={importResult.Supliers.Count}, Linhas Erro={importResult.ErrorsQuantity}, Arquivo Erros={importResult.ErrorsLinkFile}, ProccessID={importResult.ProcessId}", System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            return importResult;
        }

        /// <summary>
        /// Reads the spreadsheet into a DataTable and hands it to the DataTable overload with
        /// checkInDatabase and ignoreForBrabedor. S3 streams are first copied whole into a
        /// MemoryStream, and Read2 gets true as its second argument. Other streams are read as
        /// given.
        /// </summary>
        public ImportTableValidate ValidateImportFile(Stream stream, bool checkInDatabase, bool isStreamFromS3, bool validadDate = true, bool ignoreForBrabedor = false)
        {
            DataTable dt;

            if (!isStreamFromS3)
            {
                dt = ExcelReader.Read2(stream);
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    // The memory copy lives only for the read. The DataTable it produces outlives
                    // it.
                    dt = ExcelReader.Read2(ms, true);
                }
            }

            return ValidateImportFile(dt, checkInDatabase, ignoreForBrabedor);
        }

        /// <summary>
        /// Core validation, in four steps. First every expected header is located by name. Next
        /// each non-blank row is parsed into a SupplierXls with trimmed, normalized values. Then
        /// the rule checks write an Erros text on offending rows. Finally, when checkInDatabase is
        /// true, each error-free row is matched against the stored suppliers to decide Insert,
        /// Update or None. Counts and summary messages are filled in at the end.
        /// </summary>
        public ImportTableValidate ValidateImportFile(DataTable dataTable, bool checkInDatabase, bool ignoreForBrabedor = false)
        {
            ImportTableValidate importValidate = new ImportTableValidate();
            var watch = System.Diagnostics.Stopwatch.StartNew();

            // A fresh list on each call, so the ColumnIndex values set below belong to this
            // validation only. ignoreForBrabedor makes the carrier and rural producer columns
            // optional.
            List<FileCollumn> fileColumns = ListFileColumns(ignoreForBrabedor);

            List<string> columnsNotFound = new List<string>();
            List<SupplierXls> validImportLines = new List<SupplierXls>();

            foreach (var fileColumn in fileColumns)
            {
                // -1 means not found. It stays -1 for an optional column that is absent from the
                // file.
                fileColumn.ColumnIndex = -1;

                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    // Case-insensitive match on the header text in the current culture. When a
                    // header repeats, the first one wins. Example: a file header "cpf" matches
                    // "CPF".
                    if (dataTable.Columns[i].ColumnName.Equals(fileColumn.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileColumn.ColumnIndex = i;
                        break;
                    }
                }

                // Only required columns are reported. All missing names are collected so one
                // exception lists them together; a file without "CEP" and "Bairro" gets both names
                // in a single message.
                if (fileColumn.ColumnIndex == -1 && !fileColumn.IsReadonly)
                {
                    columnsNotFound.Add($"Coluna \"{fileColumn.Name}\" não encontrada");
                }
            }

            if (columnsNotFound.Count > 0)
            {
                throw new InvalidOperationException($"O arquivo enviado não possui as mesmas colunas do arquivo modelo.\r\n {String.Join(", ", columnsNotFound)}");
            }

            // Rows are processed in DataTable order. The first exception in any row stops the
            // whole validation.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // RowNumber is the 1-based position in the DataTable, the same number used in the
                // row error message below.
                SupplierXls availableServiceXls = new SupplierXls();
                availableServiceXls.RowNumber = i + 1;

                try
                {
                    DataRow dr = dataTable.Rows[i];

                    //LINHA VAZIA
                    // Blank rows are skipped and not added to the result, so the count check
                    // further down fails when every row is blank.
                    if (Database.IsDataRowEmpty(dr, dataTable.Columns.Count))
                    {
                        continue;
                    }

                    // Added before its values are read. A failure later in the row still ends the
                    // whole validation, so a half-filled row is never returned.
                    validImportLines.Add(availableServiceXls);

                    // Every value arrives trimmed from GetRowValue, and an empty cell gives an
                    // empty string.
                    GetRowValue(FileCollumnTypes.OfficialName, fileColumns, dr, out var fileColumnName, out var valueName);
                    availableServiceXls.OfficialName = valueName;

                    GetRowValue(FileCollumnTypes.AlternativeName, fileColumns, dr, out var fileColumnAlternativeName, out var valueAlternativeName);
                    availableServiceXls.Name = valueAlternativeName;

                    GetRowValue(FileCollumnTypes.PersonGender, fileColumns, dr, out var fileColumnPersonGender, out var valuePersonGender);
                    // Only the first letter is kept, upper-cased. "masculino" becomes "M" and "f"
                    // becomes "F"; "Outro" becomes "O" and is then rejected by the gender check
                    // further down.
                    availableServiceXls.PersonGender = !String.IsNullOrEmpty(valuePersonGender) ? valuePersonGender.ToUpper().Substring(0, 1) : valuePersonGender;

                    GetRowValue(FileCollumnTypes.Cpf, fileColumns, dr, out var fileColumnCpf, out var valueCpf);
                    // A valid CPF is reformatted. An invalid one is kept as typed so the CPF check
                    // below can flag it.
                    availableServiceXls.Cpf = !String.IsNullOrEmpty(valueCpf) && Validation.IsCpf(valueCpf) ? Validation.FormatCpf(valueCpf) : valueCpf;

                    GetRowValue(FileCollumnTypes.DocumentNumber, fileColumns, dr, out var fileColumnDocumentNumber, out var valueDocumentNumber);
                    availableServiceXls.DocumentNumber = valueDocumentNumber;

                    GetRowValue(FileCollumnTypes.DocumentIssuer, fileColumns, dr, out var fileColumnDocumentIssuer, out var valueDocumentIssuer);
                    availableServiceXls.DocumentIssuer = valueDocumentIssuer;

                    GetRowValue(FileCollumnTypes.DocumentState, fileColumns, dr, out var fileColumnDocumentState, out var valueDocumentState);
                    availableServiceXls.DocumentState = valueDocumentState;

                    GetRowValue(FileCollumnTypes.IcmsContributorType, fileColumns, dr, out var fileColumnIcmsContributorType, out var valueIcmsContributorType);
                    // Maps the indicator text to an ID. "Contribuinte do ICMS" gives 1,
                    // "Contribuinte Isento de Inscrição" gives 2, and empty or any other text
                    // gives 3. The match is exact and case-sensitive. The second ExportSheet
                    // overload maps 1 and 2 back to these texts and writes every other value as
                    // "Não Contribuinte", which imports again as 3.
                    availableServiceXls.IcmsContributorTypeID = String.IsNullOrEmpty(valueIcmsContributorType) ? 3 : valueIcmsContributorType.Equals("Contribuinte do ICMS") ? 1 : valueIcmsContributorType.Equals("Contribuinte Isento de Inscrição") ? 2 : 3;

                    GetRowValue(FileCollumnTypes.Cnpj, fileColumns, dr, out var fileColumnCnpj, out var valueCnpj);
                    // A valid CNPJ is reformatted. An invalid one is kept as typed for the CNPJ
                    // check below.
                    availableServiceXls.Cnpj = !String.IsNullOrEmpty(valueCnpj) && Validation.IsCnpj(valueCnpj) ? Validation.FormatCnpj(valueCnpj) : valueCnpj;

                    GetRowValue(FileCollumnTypes.Ie, fileColumns, dr, out var fileColumnIe, out var valueIe);
                    availableServiceXls.Ie = valueIe;

                    GetRowValue(FileCollumnTypes.Phone, fileColumns, dr, out var fileColumnPhone, out var valuePhone);
                    // A non-empty phone is reformatted with FormatPhone; mobile and fax below
                    // follow the same rule. Empty values stay empty.
                    availableServiceXls.Phone = !String.IsNullOrEmpty(valuePhone) ? Validation.FormatPhone(valuePhone) : valuePhone;

                    GetRowValue(FileCollumnTypes.Mobile, fileColumns, dr, out var fileColumnMobile, out var valueMobile);
                    availableServiceXls.Mobile = !String.IsNullOrEmpty(valueMobile) ? Validation.FormatPhone(valueMobile) : valueMobile;

                    GetRowValue(FileCollumnTypes.Fax, fileColumns, dr, out var fileColumnFax, out var valueFax);
                    availableServiceXls.Fax = !String.IsNullOrEmpty(valueFax) ? Validation.FormatPhone(valueFax) : valueFax;

                    GetRowValue(FileCollumnTypes.Email, fileColumns, dr, out var fileColumnEmail, out var valueEmail);
                    availableServiceXls.Email = valueEmail;

                    GetRowValue(FileCollumnTypes.Site, fileColumns, dr, out var fileColumnSite, out var valueSite);
                    // Site is lower-cased, while email is kept as typed.
                    availableServiceXls.Site = !String.IsNullOrEmpty(valueSite) ? valueSite.ToLower() : valueSite;

                    // In this mode the carrier and rural producer columns may be missing. A
                    // missing column keeps ColumnIndex at -1, and indexing the row with -1 throws,
                    // so the catch blocks turn that case into defaults instead of ending the
                    // validation.
                    if (ignoreForBrabedor)
                    {
                        try
                        {
                            GetRowValue(FileCollumnTypes.IsCarrier, fileColumns, dr, out var fileColumnIsCarrier, out var valueIsCarrier);
                            availableServiceXls.IsCarrierImp = !String.IsNullOrEmpty(valueIsCarrier) ? valueIsCarrier.ToLower() : valueIsCarrier;

                            if (ignoreForBrabedor && String.IsNullOrEmpty(availableServiceXls.IsCarrierImp))
                            {
                                // An empty carrier cell is also treated as "sim" in this mode.
                                availableServiceXls.IsCarrierImp = "sim";
                            }
                        }
                        catch
                        {
                            // A missing carrier column gives "sim".
                            availableServiceXls.IsCarrierImp = "sim";
                        }


                        try
                        {
                            // A missing rural producer column leaves RuralProducerImp unset.
                            GetRowValue(FileCollumnTypes.RuralProducer, fileColumns, dr, out var fileColumnRuralProducer, out var valueRuralProducer);
                            availableServiceXls.RuralProducerImp = !String.IsNullOrEmpty(valueRuralProducer) ? valueRuralProducer.ToLower() : valueRuralProducer;
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        // Outside this mode both columns are required by the header check, so
                        // their indexes are known here. Values are lower-cased, so "Sim" is stored
                        // as "sim".
                        GetRowValue(FileCollumnTypes.IsCarrier, fileColumns, dr, out var fileColumnIsCarrier, out var valueIsCarrier);
                        availableServiceXls.IsCarrierImp = !String.IsNullOrEmpty(valueIsCarrier) ? valueIsCarrier.ToLower() : valueIsCarrier;

                        GetRowValue(FileCollumnTypes.RuralProducer, fileColumns, dr, out var fileColumnRuralProducer, out var valueRuralProducer);
                        availableServiceXls.RuralProducerImp = !String.IsNullOrEmpty(valueRuralProducer) ? valueRuralProducer.ToLower() : valueRuralProducer;
                    }

                    GetRowValue(FileCollumnTypes.AddressStreet, fileColumns, dr, out var fileColumnAddressStreet, out var valueAddressStreet);
                    availableServiceXls.Address = valueAddressStreet;

                    GetRowValue(FileCollumnTypes.AddressNumber, fileColumns, dr, out var fileColumnAddressNumber, out var valueAddressNumber);
                    availableServiceXls.Number = valueAddressNumber;

                    // An empty address number becomes "0" in this mode.
                    if (ignoreForBrabedor)
                    {
                        if (String.IsNullOrEmpty(availableServiceXls.Number))
                        {
                            availableServiceXls.Number = "0";
                        }
                    }

                    GetRowValue(FileCollumnTypes.AddressComplement, fileColumns, dr, out var fileColumnAddressComplement, out var valueAddressComplement);
                    availableServiceXls.Complement = valueAddressComplement;

                    GetRowValue(FileCollumnTypes.AddressDistrict, fileColumns, dr, out var fileColumnAddressDistrict, out var valueAddressDistrict);
                    availableServiceXls.District = valueAddressDistrict;

                    GetRowValue(FileCollumnTypes.AddressCity, fileColumns, dr, out var fileColumnAddressCity, out var valueAddressCity);
                    availableServiceXls.City = valueAddressCity;

                    GetRowValue(FileCollumnTypes.AddressState, fileColumns, dr, out var fileColumnAddressState, out var valueAddressState);
                    availableServiceXls.State = valueAddressState;

                    GetRowValue(FileCollumnTypes.AddressZipcode, fileColumns, dr, out var fileColumnAddressZipcode, out var valueAddressZipcode);
                    availableServiceXls.Zipcode = !String.IsNullOrEmpty(valueAddressZipcode) && Validation.IsCpf(valueAddressZipcode) ? Validation.FormatZipcode(valueAddressZipcode) : valueAddressZipcode;
                }
                catch (Exception ex)
                {
                    // Any failure in a row is rethrown with the 1-based row number and the
                    // original message, which ends the validation.
                    throw new InvalidOperationException($"Erro ao processar a linha {i + 1} do arquivo -- {ex.Message}");
                }
            }

            if (validImportLines.Count == 0)
            {
                // Also raised when the table has no rows at all.
                throw new InvalidOperationException($"Arquivo inválido, nenhuma linha preenchida");
            }

            // Rule checks start here. Each one sets Erros by plain assignment, so when a row
            // breaks several rules, the message of the last matching check is kept. Example: a row
            // with an invalid CPF that also has a CNPJ ends with the CPF-and-CNPJ message, because
            // that check runs later. Rows sharing a SupplierID are all flagged.
            var duplicateSupplierIDs = validImportLines.Where(a => a.SupplierID.HasValue).GroupBy(a => a.SupplierID).Where(g => g.Count() > 1).Select(g => g.Key.Value).ToList();
            validImportLines.Where(a => a.SupplierID.HasValue && duplicateSupplierIDs.Contains(a.SupplierID.Value)).ToList().ForEach(a => a.Erros = "Código Sistema está duplicado. Se você está incluindo um novo registro, deixe esse registro em branco.");
            // The name is the only field every row must have.
            validImportLines.Where(a => String.IsNullOrEmpty(a.OfficialName)).ToList().ForEach(a => a.Erros = "Preenchimento do Nome/Razão social é obrigatório");
            validImportLines.Where(a => !String.IsNullOrEmpty(a.Cpf) && !Validation.IsCpf(a.Cpf)).ToList().ForEach(a => a.Erros = "CPF inválido");
            // CPFs are grouped by their digits only, so "111.222.333-44" and "11122233344" count
            // as the same value. Every row in a repeated group is flagged, the first one included.
            var duplicateCpfs = validImportLines.Where(a => !String.IsNullOrEmpty(a.Cpf)).GroupBy(a => Library.Text.GetNumericCharacters(a.Cpf)).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            validImportLines.Where(a => duplicateCpfs.Contains(Library.Text.GetNumericCharacters(a.Cpf))).ToList().ForEach(a => a.Erros = "CPF está duplicado em mais de um fornecedor");
            validImportLines.Where(a => !String.IsNullOrEmpty(a.Cnpj) && !Validation.IsCnpj(a.Cnpj)).ToList().ForEach(a => a.Erros = "CNPJ inválido");
            // CNPJs use the same digits-only grouping, and every row in a repeated group is
            // flagged.
            var duplicateCnpjs = validImportLines.Where(a => !String.IsNullOrEmpty(a.Cnpj)).GroupBy(a => Text.GetNumericCharacters(a.Cnpj)).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            validImportLines.Where(a => duplicateCnpjs.Contains(Library.Text.GetNumericCharacters(a.Cnpj))).ToList().ForEach(a => a.Erros = "CNPJ está duplicado em mais de um fornecedor");

            if (!ignoreForBrabedor)
            {
                // State and ZIP format checks run only outside ignoreForBrabedor. The ZIP check is
                // triggered by a non-empty State, not by a non-empty ZIP.
                validImportLines.Where(a => !String.IsNullOrEmpty(a.State) && !Validation.IsValidAddressUf(a.State)).ToList().ForEach(a => a.Erros = "Estado do endereço é inválido, use a sigla, ex: SP, RJ...");
                validImportLines.Where(a => !String.IsNullOrEmpty(a.State) && !Validation.IsValidZipcode(a.Zipcode)).ToList().ForEach(a => a.Erros = "CEP do endereço é inválido");
            }

            // A row may carry a CPF or a CNPJ, not both.
            validImportLines.Where(a => !String.IsNullOrEmpty(a.Cpf) && !String.IsNullOrEmpty(a.Cnpj)).ToList().ForEach(a => a.Erros = "Fornecedor com CPF e CNPJ preenchidos. Os fornecedores pessoa física devem ter somente o CPF e os fornecedores pessoa jurídica somente o CNPJ");
            // Rows that already have an error, or that carry a CPF or CNPJ, are left out of the
            // grouping, whose key is the exact, case-sensitive name. The next line then flags
            // every row whose name falls in a repeated group.
            var duplicateOfficialNames = validImportLines.Where(a => a.Erros == null && String.IsNullOrEmpty(a.Cpf) && String.IsNullOrEmpty(a.Cnpj)).GroupBy(a => a.OfficialName).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            validImportLines.Where(a => duplicateOfficialNames.Contains(a.OfficialName)).ToList().ForEach(a => a.Erros = "Nome duplicado, mais de um fornecedor com o mesmo Nome/Razão Social. Altere o nome ou inclua CPF ou CNPJ para os fornecedores");
            string[] genders = new string[] { "M", "F" };
            // Accepts "M", "F" or empty, after the first-letter reduction applied during parsing.
            validImportLines.Where(a => !String.IsNullOrEmpty(a.PersonGender) && !genders.Contains(a.PersonGender)).ToList().ForEach(a => a.Erros = "Gênero do fornecedor inválido. São aceitos: M, F e vazio");

            if (!ignoreForBrabedor)
            {
                // Filling in the street requires City, State, Zipcode and Number. Rows without a
                // street are not checked.
                validImportLines.Where(a => !String.IsNullOrEmpty(a.Address) && (String.IsNullOrEmpty(a.City) || String.IsNullOrEmpty(a.State) || String.IsNullOrEmpty(a.Zipcode) || String.IsNullOrEmpty(a.Number))).ToList().ForEach(a => a.Erros = "Os campos Cidade, Estado, CEP e Número são obrigatórios quando o endereço é preenchido");
            }

            // Counts taken before the database step. Both are set again further down, because
            // matching can flag more rows.
            importValidate.ItemQuantity = validImportLines.Count;
            importValidate.ErrorsQuantity = validImportLines.Where(a => !String.IsNullOrEmpty(a.Erros)).Count();

            // Database step. Only error-free rows are matched, against the full supplier list
            // loaded once.
            if (checkInDatabase)
            {
                //GET SUPPLIER LIST FROM DATABASE
                List<SupplierXls> supplierDatabase;

                try
                {
                    var databaseWatch = System.Diagnostics.Stopwatch.StartNew();

                    // With all filters null, every stored supplier is loaded, and the matching
                    // below runs in memory on this list.
                    supplierDatabase = new SupplierDataAccess(installAttributes, logger).Export(
                                                                                                searchTerm: null,
                                                                                                cpf: null,
                                                                                                cnpj: null,
                                                                                                phone: null,
                                                                                                email: null,
                                                                                                supplierTypeID: null,
                                                                                                isBlocked: null
                                                                                               );

                    databaseWatch.Stop();
                }
                catch (Exception ex)
                {
                    // The original exception is kept as the inner exception, and its message is
                    // appended for the user.
                    throw new InvalidOperationException($"Erro ao obter a lista de fornecedores, tente novamente mais tarde -- {ex.Message}", ex);
                }

                // Declared outside the loop. supplierDb is reset for each row, and
                // supplierWithSameDocument is assigned before each use.
                SupplierXls supplierDb = null;
                SupplierXls supplierWithSameDocument = null;

                // Used for ZIP lookups when the stored address cannot be reused.
                LocationBusiness locationBusiness = new LocationBusiness(installAttributes, logger);

                foreach (SupplierXls supplierImport in validImportLines)
                {
                    // Every row starts as None. Rows with errors, including those flagged inside
                    // this loop, keep None and are therefore skipped by ImportXlsUsingUrl.
                    supplierImport.RecordOperation = RecordOperations.None;

                    if (String.IsNullOrEmpty(supplierImport.Erros))
                    {
                        //SEARCH THE SUPPLIER IN THE LIST
                        supplierDb = null;
                        // Filled by AreEqual with the names of the fields that differ, and kept on
                        // the row for the import log.
                        List<string> differentFields = new List<string>();

                        // Match order: SupplierID first, then CPF, else CNPJ, then name.
                        if (supplierImport.SupplierID != null)
                        {
                            supplierDb = supplierDatabase.Where(a => a.SupplierID == supplierImport.SupplierID).FirstOrDefault();
                        }

                        if (supplierDb == null)
                        {
                            //SEARCH BY CPF
                            if (!String.IsNullOrEmpty(supplierImport.Cpf))
                            {
                                // Compares digits only, the same normalization used by the
                                // duplicate check above.
                                supplierDb = supplierDatabase.Where(a => !String.IsNullOrEmpty(a.Cpf) && Library.Text.GetNumericCharacters(a.Cpf).Equals(Library.Text.GetNumericCharacters(supplierImport.Cpf))).FirstOrDefault();
                            }
                            //SEARCH BY CNPJ
                            else if (!String.IsNullOrEmpty(supplierImport.Cnpj))
                            {
                                supplierDb = supplierDatabase.Where(a => !String.IsNullOrEmpty(a.Cnpj) && Library.Text.GetNumericCharacters(a.Cnpj).Equals(Library.Text.GetNumericCharacters(supplierImport.Cnpj))).FirstOrDefault();
                            }

                            //SEARCH BY FULL NAME
                            if (supplierDb == null)
                            {
                                // Name matching considers only stored suppliers with neither CPF
                                // nor CNPJ, comparing the trimmed stored name case-insensitively.
                                // It also runs when a CPF or CNPJ row found no document match, so
                                // such a row can match a stored supplier that has no documents.
                                supplierDb = supplierDatabase.Where(a => String.IsNullOrEmpty(a.Cpf) && String.IsNullOrEmpty(a.Cnpj) && a.OfficialName.Trim().Equals(supplierImport.OfficialName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                            }
                        }

                        // A matched record must not share the row's CPF, CNPJ or, for rows without
                        // documents, its name with a different stored supplier. Example: if
                        // suppliers 10 and 12 both hold the row's CPF, the CPF search picks one
                        // and this check finds the other, so the row is flagged with that
                        // supplier's code and skipped.
                        if (supplierDb != null)
                        {
                            //CHECK IF THERE IS A SUPPLIER WITH THE SAME DOCUMENT NUMBER
                            if (!String.IsNullOrEmpty(supplierImport.Cpf))
                            {
                                supplierWithSameDocument = supplierDatabase.Where(a => a.SupplierID != supplierDb.SupplierID && !String.IsNullOrEmpty(a.Cpf) && Library.Text.GetNumericCharacters(a.Cpf).Equals(Library.Text.GetNumericCharacters(supplierImport.Cpf))).FirstOrDefault();

                                if (supplierWithSameDocument != null)
                                {
                                    supplierImport.Erros = $"CPF duplicado. Existe um outro fornecedor (código: {supplierWithSameDocument.SupplierID}) cadastrado com esse CPF";
                                    // continue leaves the row with its error and RecordOperation
                                    // None.
                                    continue;
                                }
                            }

                            if (!String.IsNullOrEmpty(supplierImport.Cnpj))
                            {
                                supplierWithSameDocument = supplierDatabase.Where(a => a.SupplierID != supplierDb.SupplierID && !String.IsNullOrEmpty(a.Cnpj) && Library.Text.GetNumericCharacters(a.Cnpj).Equals(Library.Text.GetNumericCharacters(supplierImport.Cnpj))).FirstOrDefault();

                                if (supplierWithSameDocument != null)
                                {
                                    supplierImport.Erros = $"CNPJ duplicado. Existe um outro fornecedor (código: {supplierWithSameDocument.SupplierID}) cadastrado com esse CNPJ";
                                    continue;
                                }
                            }

                            if (!String.IsNullOrEmpty(supplierImport.OfficialName) && String.IsNullOrEmpty(supplierImport.Cpf) && String.IsNullOrEmpty(supplierImport.Cnpj))
                            {
                                supplierWithSameDocument = supplierDatabase.Where(a => a.SupplierID != supplierDb.SupplierID && !String.IsNullOrEmpty(a.OfficialName)
                                           && String.IsNullOrEmpty(a.Cpf) && String.IsNullOrEmpty(a.Cnpj)
                                           && a.OfficialName.Trim().Equals(supplierImport.OfficialName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                                if (supplierWithSameDocument != null)
                                {
                                    supplierImport.Erros = $"Nome duplicado. Existe um outro fornecedor (código: {supplierWithSameDocument.SupplierID}) com esse nome e sem CPF ou CNPJ";
                                    continue;
                                }
                            }
                        }

                        //DEFINE IF THE SUPPLIER IS A INDIVIDUAL OR LEGAL PERSON
                        if (!String.IsNullOrEmpty(supplierImport.Cnpj))
                        {
                            // A CNPJ gives 0 and a CPF gives 1. With neither, the matched record's
                            // value is kept, and if there is none, 1 is used.
                            supplierImport.PersonEntityTypeID = 0;
                        }
                        else if (!String.IsNullOrEmpty(supplierImport.Cpf))
                        {
                            supplierImport.PersonEntityTypeID = 1;
                        }

                        if (!supplierImport.PersonEntityTypeID.HasValue && supplierDb != null)
                        {
                            supplierImport.PersonEntityTypeID = supplierDb.PersonEntityTypeID;
                        }

                        if (!supplierImport.PersonEntityTypeID.HasValue)
                        {
                            supplierImport.PersonEntityTypeID = 1;
                        }

                        //GET CITY, STATE AND ZIPCODE ID'S
                        if (!String.IsNullOrEmpty(supplierImport.Zipcode))
                        {
                            // When the row's ZIP digits equal the stored record's, its IBGE codes
                            // and address IDs are reused, so the existing address record is kept.
                            if (supplierDb != null && Library.Text.GetNumericCharacters(supplierImport.Zipcode).Equals(Library.Text.GetNumericCharacters(supplierDb.Zipcode)))
                            {
                                supplierImport.IbgeCityCode = supplierDb.IbgeCityCode;
                                supplierImport.IbgeStateCode = supplierDb.IbgeStateCode;
                                supplierImport.SupplierAddressID = supplierDb.SupplierAddressID;
                                supplierImport.AddressID = supplierDb.AddressID;
                            }

                            // Otherwise the ZIP is looked up by its digits. A hit sets the IBGE
                            // codes and clears both address IDs; a miss flags the row and skips
                            // it. A stored match without a city code also ends up here.
                            if (!supplierImport.IbgeCityCode.HasValue)
                            {
                                ZipcodeAddressInfo zipcodeAddressInfo = locationBusiness.GetZipcodeAddressInfo(Library.Text.GetNumericCharacters(supplierImport.Zipcode));

                                if (zipcodeAddressInfo != null)
                                {
                                    supplierImport.IbgeCityCode = zipcodeAddressInfo.Ibgecode;
                                    supplierImport.IbgeStateCode = zipcodeAddressInfo.StateIbgecode;
                                    supplierImport.SupplierAddressID = null;
                                    supplierImport.AddressID = null;
                                }
                                else
                                {
                                    supplierImport.Erros = "CEP não encontrado na base de endereços do RalsaZo";
                                    continue;
                                }
                            }
                        }

                        if (supplierDb == null)
                        {
                            // No match means a new record: SupplierID is cleared and the row is
                            // marked Insert.
                            supplierImport.SupplierID = null;
                            supplierImport.RecordOperation = RecordOperations.Insert;
                        }
                        else
                        {
                            // A matched row takes the stored ID. It becomes Update only when
                            // AreEqual reports a difference; otherwise it stays None.
                            supplierImport.SupplierID = supplierDb.SupplierID;

                            if (!supplierDb.AreEqual(supplierImport, out differentFields))
                            {
                                supplierImport.RecordOperation = RecordOperations.Update;
                                supplierImport.RecordDifferentFields = differentFields;
                            }
                        }
                    }
                }
            }

            // Counted again after matching, which may have flagged more rows. Supliers holds every
            // non-blank row, with or without errors.
            importValidate.ItemQuantity = validImportLines.Count;
            importValidate.ErrorsQuantity = validImportLines.Where(a => !String.IsNullOrEmpty(a.Erros)).Count();
            importValidate.Supliers = validImportLines;


            //MESSAGES 
            importValidate.ValidationMessages = new List<ImportValidationMessage>();

            // Only error-free rows are counted for each operation, and a message is added only for
            // a non-zero count, in singular or plural form. Example: 3 inserts give "Serão
            // incluidos 3 fornecedores", while 1 gives "Será incluido 1 fornecedor".
            importValidate.InsertQuantity = importValidate.Supliers.Count(a => String.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.Insert);

            if (importValidate.InsertQuantity > 0)
            {
                importValidate.ValidationMessages.Add(new ImportValidationMessage() { Messages = importValidate.InsertQuantity == 1 ? $"Será incluido 1 fornecedor" : $"Serão incluidos {importValidate.InsertQuantity} fornecedores" });
            }

            importValidate.UpdateQuantity = importValidate.Supliers.Count(a => String.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.Update);

            if (importValidate.UpdateQuantity > 0)
            {
                importValidate.ValidationMessages.Add(new ImportValidationMessage() { Messages = importValidate.UpdateQuantity == 1 ? $"Será atualizado 1 fornecedor" : $"Serão atualizados {importValidate.UpdateQuantity} fornecedores" });
            }

            importValidate.DeleteQuantity = importValidate.Supliers.Count(a => String.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.Delete);

            if (importValidate.DeleteQuantity > 0)
            {
                importValidate.ValidationMessages.Add(new ImportValidationMessage() { Messages = importValidate.DeleteQuantity == 1 ? $"Será excluído 1 fornecedor" : $"Serão excluídos {importValidate.DeleteQuantity} fornecedores" });
            }

            importValidate.NoChangesQuantity = importValidate.Supliers.Count(a => String.IsNullOrEmpty(a.Erros) && a.RecordOperation == RecordOperations.None);

            if (importValidate.NoChangesQuantity > 0)
            {
                importValidate.ValidationMessages.Add(new ImportValidationMessage() { Messages = importValidate.NoChangesQuantity == 1 ? $"Não será alterado 1 fornecedor" : $"Não serão alterados {importValidate.NoChangesQuantity} fornecedores" });
            }


            return importValidate;
        }

        /// <summary>
        /// Second ExportSheet overload. Its header texts come from ListFileColumns, so they match
        /// what the importer expects. Carrier and rural producer are not written. Cells are placed
        /// with a running colIndex, so includeID shifts every column right by one, and the errors
        /// column follows the last data column.
        /// </summary>
        public byte[] ExportSheet(DownloadFileInfo downloadFileInfo,
                                  List<SupplierXls> list,
                                  bool showColumnErrors = false,
                                  bool includeID = false)
        {
            IWorkbook wb = new HSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
            {
                wb = new XSSFWorkbook();
            }

            ISheet sheet1 = wb.CreateSheet("Plan 1");
            var rowIndex = 0;
            var row = sheet1.CreateRow(rowIndex);

            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            var cellStyle = wb.CreateCellStyle();
            cellStyle.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            cellStyle.FillPattern = FillPattern.SolidForeground;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.SetFont(font);

            // Grey fill without the bold font, used for the ID and errors cells.
            ICellStyle cellStyleServiceCode = wb.CreateCellStyle();
            cellStyleServiceCode.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index;
            cellStyleServiceCode.FillPattern = FillPattern.SolidForeground;
            cellStyleServiceCode.Alignment = HorizontalAlignment.Center;

            List<ExportColumnInfo> columnsTitle = new List<ExportColumnInfo>();
            // Readonly flags do not matter here, and ignoreForBrabedor keeps its default.
            var fileColumns = ListFileColumns();


            if (includeID)
            {
                columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.SupplierID, fileColumns).Name });
            }

            // FindFileColumn runs with required left true here, so a type missing from the list
            // throws instead of returning null.
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.OfficialName, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AlternativeName, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.PersonGender, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Cpf, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DocumentNumber, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DocumentIssuer, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.DocumentState, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.IcmsContributorType, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Cnpj, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Ie, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Phone, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Mobile, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Fax, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Email, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Site, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressStreet, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressNumber, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressComplement, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressDistrict, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressCity, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressState, fileColumns).Name });
            columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.AddressZipcode, fileColumns).Name });


            if (showColumnErrors)
            {
                columnsTitle.Add(new ExportColumnInfo() { Name = FindFileColumn(FileCollumnTypes.Errors, fileColumns).Name });
            }

            for (var i = 0; i < columnsTitle.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(columnsTitle[i].Name);
                cell.CellStyle = cellStyle;
            }

            foreach (SupplierXls supplier in list)
            {
                rowIndex += 1;
                row = sheet1.CreateRow(rowIndex);

                int colIndex = 0;

                if (includeID)
                {
                    var supplierId = row.CreateCell(colIndex++);
                    // A null SupplierID is written as an empty cell.
                    supplierId.SetCellValue(supplier.SupplierID == null ? String.Empty : supplier.SupplierID.ToString());
                    supplierId.CellStyle = cellStyleServiceCode;
                }

                // Reverses the import mapping: 1 and 2 get their names, and any other value is
                // written as "Não Contribuinte".
                var valueIcmsContributorType = supplier.IcmsContributorTypeID == 1 ? "Contribuinte do ICMS" : supplier.IcmsContributorTypeID == 2 ? "Contribuinte Isento de Inscrição" : "Não Contribuinte";


                // colIndex++ writes at the current index and then advances, so the cell order
                // below must follow the header order above.
                row.CreateCell(colIndex++).SetCellValue(supplier.OfficialName);
                row.CreateCell(colIndex++).SetCellValue(supplier.Name);
                row.CreateCell(colIndex++).SetCellValue(supplier.PersonGender);
                row.CreateCell(colIndex++).SetCellValue(supplier.Cpf);
                row.CreateCell(colIndex++).SetCellValue(supplier.DocumentNumber);
                row.CreateCell(colIndex++).SetCellValue(supplier.DocumentIssuer);
                row.CreateCell(colIndex++).SetCellValue(supplier.DocumentState);
                row.CreateCell(colIndex++).SetCellValue(valueIcmsContributorType);
                row.CreateCell(colIndex++).SetCellValue(supplier.Cnpj);
                row.CreateCell(colIndex++).SetCellValue(supplier.Ie);
                row.CreateCell(colIndex++).SetCellValue(supplier.Phone);
                row.CreateCell(colIndex++).SetCellValue(supplier.Mobile);
                row.CreateCell(colIndex++).SetCellValue(supplier.Fax);
                row.CreateCell(colIndex++).SetCellValue(supplier.Email);
                row.CreateCell(colIndex++).SetCellValue(supplier.Site);
                row.CreateCell(colIndex++).SetCellValue(supplier.Address);
                row.CreateCell(colIndex++).SetCellValue(supplier.Number);
                row.CreateCell(colIndex++).SetCellValue(supplier.Complement);
                row.CreateCell(colIndex++).SetCellValue(supplier.District);
                row.CreateCell(colIndex++).SetCellValue(supplier.City);
                row.CreateCell(colIndex++).SetCellValue(supplier.State);
                row.CreateCell(colIndex++).SetCellValue(supplier.Zipcode);

                if (showColumnErrors)
                {
                    var erros = row.CreateCell(colIndex++);
                    // A null error text is written as an empty string.
                    erros.SetCellValue(!String.IsNullOrEmpty(supplier.Erros) ? supplier.Erros : string.Empty);
                    erros.CellStyle = cellStyleServiceCode;
                }
            }

            //placeholder
            while (rowIndex < 20)
            {
                // Same padding up to row 20 as in the first overload.
                rowIndex += 1;
                row = sheet1.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            for (var i = 0; i < columnsTitle.Count; i++)
            {
                sheet1.AutoSizeColumn(i);
            }

            byte[] xlsFile;

            using (System.IO.MemoryStream exportData = new System.IO.MemoryStream())
            {
                wb.Write(exportData);
                xlsFile = exportData.ToArray();
            }

            return xlsFile;
        }

        /// <summary>
        /// Returns the supplier addresses linked to personID as the data layer reads them.
        /// </summary>
        public List<SupplierAddress> SupplierAddressListByPersonID(int personID)
        {
            SupplierDataAccess supplierDataAccess = new SupplierDataAccess(installAttributes, logger);

            return supplierDataAccess.SupplierAddressListByPersonID(personID);
        }

        /// <summary>
        /// Builds printable HTML. It loads the supplier template, hides the branding blocks for
        /// white-label installs, then replaces each [PropertyName] token with the matching
        /// SupplierPrintable property.
        /// </summary>
        public string GetPrintableSupplier(int supplierID)
        {
            SupplierPrintable supplierPrintable = GetSupplierPrintable(supplierID);

            // The template is chosen by file name together with this install's SourceId.
            string html = Utils.Application.GetHtmlTemplate("SupplierTemplate.html", installAttributes.SourceId);

            if (installAttributes.IsWhiteLabel)
            {
                // Inserts display:none at the start of the style attribute. Only markup written
                // exactly as class="by-free" style=" or class="by" style=" is matched.
                html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display:none;");
                html = html.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display:none;");
            }

            foreach (var prop in supplierPrintable.GetType().GetProperties())
            {
                // Each property value is cast to string, so every SupplierPrintable property must
                // be a string. A null value removes the token, because String.Replace treats a
                // null replacement as empty. Example: "[Cpf]" becomes the encoded CPF, or
                // disappears when no CPF was set.
                html = html.Replace($"[{prop.Name}]", (string)prop.GetValue(supplierPrintable, null));
            }

            return html;
        }

        /// <summary>
        /// Turns a stored supplier into display strings and HTML fragments. Plain fields are
        /// HTML-encoded, IDs, enums and booleans become Portuguese words, and each non-empty
        /// related list becomes a table fragment. Fields left null remove their token from the
        /// template.
        /// </summary>
        private SupplierPrintable GetSupplierPrintable(int supplierID)
        {
            // An ID of 0 and a missing supplier both throw a plain Exception with a message.
            if (supplierID == 0)
            {
                throw new Exception("ItemID não pode ser 0.");
            }

            Supplier supplier = Get(supplierID);

            if (supplier == null)
            {
                throw new Exception("Erro ao obter o cliente");
            }

            SupplierPrintable supplierPrintable = new SupplierPrintable();

            if (supplier.OfficialName != null) { supplierPrintable.OfficialName = HtmlText(supplier.OfficialName); }
            if (supplier.Name != null) { supplierPrintable.Name = HtmlText(supplier.Name); }
            if (supplier.Cnpj != null) { supplierPrintable.Cnpj = HtmlText(supplier.Cnpj); }
            // 1, 2 and 3 get their names, and any other value leaves the field null.
            if (supplier.IcmsContributorTypeID >= 0)
            {
                if (supplier.IcmsContributorTypeID == 1)
                {
                    supplierPrintable.IcmsContributorTypeID = "Contribuinte do ICMS";
                }
                else if (supplier.IcmsContributorTypeID == 2)
                {
                    supplierPrintable.IcmsContributorTypeID = "Contribuinte Isento de Inscrição";
                }
                else if (supplier.IcmsContributorTypeID == 3)
                {
                    supplierPrintable.IcmsContributorTypeID = "Não Contribuinte";
                }
            }
            if (supplier.Ie != null) { supplierPrintable.Ie = HtmlText(supplier.Ie); }
            if (supplier.Im != null) { supplierPrintable.Im = HtmlText(supplier.Im); }
            if (supplier.Cpf != null) { supplierPrintable.Cpf = HtmlText(supplier.Cpf); }
            if (supplier.DocumentNumber != null) { supplierPrintable.DocumentNumber = HtmlText(supplier.DocumentNumber); }
            if (supplier.DocumentIssuer != null) { supplierPrintable.DocumentIssuer = HtmlText(supplier.DocumentIssuer); }
            if (supplier.DocumentState != null) { supplierPrintable.DocumentState = HtmlText(supplier.DocumentState); }

            // Any other gender value leaves the field null.
            if (supplier.PersonGender == PersonGendersEnum.Female)
            {
                supplierPrintable.PersonGender = "Feminino";
            }
            else if (supplier.PersonGender == PersonGendersEnum.Male)
            {
                supplierPrintable.PersonGender = "Masculino";
            }

            if (supplier.Birthday != null) { supplierPrintable.Birthday = $"{supplier.Birthday:dd/MM/yyyy}"; }

            string personEntityInformation = "";

            // Chooses the block by the enum's name text. Individual gets nickname, CPF, RG, gender
            // and birthday; Legal gets trade name, CNPJ, ICMS indicator, IE and IM. Both blocks
            // take the already-encoded printable values, so each fragment goes into the template
            // as markup without being encoded again.
            if (supplier.PersonEntityType.ToString().Equals("Individual"))
            {
                supplierPrintable.PersonEntityType = "Física";

                personEntityInformation =

                "<div class=\"col-line\">" +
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

                // Placeholders {0} to {4} follow the argument order: Name, Cpf, DocumentNumber,
                // PersonGender, Birthday.
                supplierPrintable.PersonEntityInformation = string.Format(personEntityInformation,
                    supplierPrintable.Name,
                    supplierPrintable.Cpf,
                    supplierPrintable.DocumentNumber,
                    supplierPrintable.PersonGender,
                    supplierPrintable.Birthday);
            }
            else if (supplier.PersonEntityType.ToString().Equals("Legal"))
            {
                supplierPrintable.PersonEntityType = "Jurídica";

                personEntityInformation =

                 "<div class=\"col-line\">" +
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

                supplierPrintable.PersonEntityInformation = string.Format(personEntityInformation,
                    supplierPrintable.Name,
                    supplierPrintable.Cnpj,
                    supplierPrintable.IcmsContributorTypeID,
                    supplierPrintable.Ie,
                    supplierPrintable.Im);
            }

            // SupplierType.Name is read directly, so SupplierType must be loaded on the supplier.
            if (supplier.SupplierType.Name != null) { supplierPrintable.SupplierType = HtmlText(supplier.SupplierType.Name); }
            if (supplier.Observation != null) { supplierPrintable.Observation = HtmlText(supplier.Observation); }

            // Booleans become "Sim" or "Não"; RuralProducer and the address flags below follow the
            // same rule.
            if (supplier.Blocked)
            {
                supplierPrintable.Blocked = "Sim";
            }
            else if (!supplier.Blocked)
            {
                supplierPrintable.Blocked = "Não";
            }

            if (supplier.Site != null) { supplierPrintable.Site = HtmlText(supplier.Site); }
            if (supplier.Email != null) { supplierPrintable.Email = HtmlText(supplier.Email); }
            if (supplier.Phone != null) { supplierPrintable.Phone = HtmlText(supplier.Phone); }
            if (supplier.Mobile != null) { supplierPrintable.Mobile = HtmlText(supplier.Mobile); }

            if (supplier.RuralProducer)
            {
                supplierPrintable.RuralProducer = "Sim";
            }
            else if (!supplier.RuralProducer)
            {
                supplierPrintable.RuralProducer = "Não";
            }


            // Count is read directly, so SupplierAddressList must be loaded. The same holds for
            // the contact, bank, document and financial lists below.
            if (supplier.SupplierAddressList.Count > 0)
            {
                string content = "<div class=\"content address-content\">" +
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

                // Each address row is formatted into the item template with all text encoded. The
                // rows are then placed in the {0} slot of the section.
                StringBuilder bodyContentAddress = new StringBuilder();
                string itemContentAddress = "<div class=\"col-line\" ng-repeat=\"item in addressItemList track by $index\">" +
                                                "<p class=\"col-text\">{0}</p>" +
                                                "<p class=\"col-text\">{1}</p>" +
                                                "<p class=\"col-text\">{2}</p>" +
                                                "<p class=\"col-text\">{3}</p>" +
                                                "<p class=\"col-text\">{4}</p>" +
                                                "<p class=\"col-text\">{5}</p>" +
                                                "<p class=\"col-text\">{6}</p>" +
                                             "</div>";

                foreach (var supplierAddress in supplier.SupplierAddressList)
                {
                    var isActive = "";
                    var isDefault = "";

                    if (supplierAddress.IsActive)
                    {
                        isActive = "Sim";
                    }
                    else if (!supplierAddress.IsActive)
                    {
                        isActive = "Não";
                    }

                    if (supplierAddress.IsDefault)
                    {
                        isDefault = "Sim";
                    }
                    else if (!supplierAddress.IsDefault)
                    {
                        isDefault = "Não";
                    }

                    // Argument order matches the header: CEP, address, number, complement,
                    // district, active, default.
                    bodyContentAddress.AppendFormat(itemContentAddress, HtmlText(supplierAddress.Zipcode),
                                                                        HtmlText(supplierAddress.Address),
                                                                        HtmlText(supplierAddress.Number),
                                                                        HtmlText(supplierAddress.Complement),
                                                                        HtmlText(supplierAddress.District),
                                                                        isActive,
                                                                        isDefault);
                }

                supplierPrintable.Address = string.Format(content, bodyContentAddress.ToString());
            }

            if (supplier.SupplierContactList.Count > 0)
            {
                string content = "<div class=\"content contact-content\">" +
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

                StringBuilder bodyContentContact = new StringBuilder();

                string itemContentContact = "<div class=\"col-line\" ng-repeat=\"item in contactItemList track by $index\">" +
                                               "<p class=\"col-text\">{0}</p>" +
                                               "<p class=\"col-text\">{1}</p>" +
                                               "<p class=\"col-text\">{2}</p>" +
                                               "<p class=\"col-text\">{3}</p>" +
                                            "</div>";

                foreach (var supplierContact in supplier.SupplierContactList)
                {
                    // Contact rows follow the header order: name, role, phone, e-mail, each
                    // encoded.
                    bodyContentContact.AppendFormat(itemContentContact, HtmlText(supplierContact.Name),
                                                                        HtmlText(supplierContact.Role),
                                                                        HtmlText(supplierContact.Phone),
                                                                        HtmlText(supplierContact.Email));
                }

                supplierPrintable.Contact = string.Format(content, bodyContentContact.ToString());
            }

            if (supplier.SupplierBankDetailsList.Count > 0)
            {
                string content = "<div class=\"content bank-content\">" +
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

                StringBuilder bodyContentBank = new StringBuilder();

                string itemContentBank = "<div class=\"col-line\" ng-repeat=\"item in bankDetailItemList track by $index\">" +
                                            "<p class=\"col-text\">{0}</p>" +
                                            "<p class=\"col-text\">{1}</p>" +
                                            "<p class=\"col-text\">{2}</p>" +
                                         "</div>";

                foreach (var item in supplier.SupplierBankDetailsList)
                {
                    var agencyNumberAndDigit = "";
                    var accountNumberAndDigit = "";

                    // The agency shows "number - digit" when both are set and the number alone
                    // when the digit is null. A digit without a number gives an empty cell.
                    // Example: 1234 and 5 give "1234 - 5".
                    if (item.AgencyNumber != null && item.AgencyDigit != null)
                    {
                        agencyNumberAndDigit = item.AgencyNumber + " - " + item.AgencyDigit;
                    }
                    else if (item.AgencyDigit == null)
                    {
                        agencyNumberAndDigit = item.AgencyNumber;
                    }

                    // The account is shown only when both number and digit are set. Otherwise the
                    // cell is empty.
                    if (item.AccountNumber != null && item.AccountDigit != null)
                    {
                        accountNumberAndDigit = item.AccountNumber + " - " + item.AccountDigit;
                    }

                    // Bank.Name is read directly, so Bank must be loaded on each item.
                    bodyContentBank.AppendFormat(itemContentBank, HtmlText(item.Bank.Name),
                                                                  HtmlText(agencyNumberAndDigit),
                                                                  HtmlText(accountNumberAndDigit));
                }

                supplierPrintable.BankDetail = string.Format(content, bodyContentBank.ToString());
            }

            if (supplier.SupplierDocumentList.Count > 0)
            {
                string content = "<div class=\"content bank-content\">" +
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

                StringBuilder bodyContentBank = new StringBuilder();

                string itemContentBank = "<div class=\"col-line\">" +
                                            "<p class=\"col-text\">{0}</p>" +
                                            "<p class=\"col-text\">{1}</p>" +
                                         "</div>";

                foreach (var item in supplier.SupplierDocumentList)
                {
                    // Each document row shows its type name and document text, both encoded.
                    // DocumentType must be loaded on each item.
                    bodyContentBank.AppendFormat(itemContentBank, HtmlText(item.DocumentType.Name), HtmlText(item.Document));
                }

                supplierPrintable.Document = string.Format(content, bodyContentBank.ToString());
            }

            if (supplier.SupplierFinancialEventList.Count > 0)
            {
                // Splits the events into three groups with a 0.009 threshold, so any balance at or
                // below it counts as paid. Example: balance 50.00 with DaysLeft 3 is open, balance
                // 50.00 with DaysLeft 0 is overdue, and balance 0.005 is paid.
                double toOpenBalance = 0;
                double overDueBalance = 0;
                double totalPaidValue = 0;
                double totalBalance = 0;
                double limitUsed = 0;

                List<FinancialEvent> listToOpen = supplier.SupplierFinancialEventList.Where(x => x.DaysLeft > 0 && x.Balance > 0.009).ToList();
                toOpenBalance = listToOpen.Sum(x => x.Balance);

                List<FinancialEvent> listOverdue = supplier.SupplierFinancialEventList.Where(x => x.DaysLeft <= 0 && x.Balance > 0.009).ToList();
                overDueBalance = listOverdue.Sum(x => x.Balance);

                List<FinancialEvent> listPaid = supplier.SupplierFinancialEventList.Where(x => x.Balance <= 0.009).ToList();
                // The paid total sums Value, because the Balance of these events is near zero.
                totalPaidValue = listPaid.Sum(x => x.Value);

                // Sum of the open and overdue balances.
                totalBalance = overDueBalance + toOpenBalance;

                // Totals are formatted with "#,##0.00" under the current culture before this
                // string is used as a format. The three row groups then fill {0}, {1} and {2}.
                string content = "<div class=\"content credit-content\">" +
                                    "<p class=\"content-title\"><span class=\"content-title-text\">Crédito</span></p>" +
                                    "<div class=\"group-content\">" +
                                        "<div class=\"character-table credit-context\">" +
                                            "<div class=\"resume-context\">" +
                                                "<div class=\"column\">" +
                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                            "<span class=\"sub-title\">Total Vencidas:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + toOpenBalance.ToString("#,##0.00") + "</span>" +
                                                        "</p>" +
                                                    "</div>" +
                                                "</div>" +
                                                "<div class=\"column\">" +
                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                            "<span class=\"sub-title\">Total a Vencer:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + overDueBalance.ToString("#,##0.00") + "</span>" +
                                                        "</p>" +
                                                    "</div>" +
                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                            "<span class=\"sub-title\">Limite Utilizado:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + totalBalance.ToString("#,##0.00") + "</span>" +
                                                        "</p>" +
                                                    "</div>" +
                                                "</div>" +
                                                "<div class=\"column\">" +
                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                            "<span class=\"sub-title\">Total Pagas:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + totalPaidValue.ToString("#,##0.00") + "</span>" +
                                                        "</p>" +
                                                    "</div>" +
                                                    "<div class=\"col-line\">" +
                                                        "<p>" +
                                                            "<span class=\"sub-title\">Limite Disponível:&nbsp;</span>" +
                                                            "<span class=\"text-description\">R$ " + limitUsed.ToString("#,##0.00") + "</span>" +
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
                                                    "{0}" +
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
                                                    "{1}" +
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
                                                    "{2}" +
                                                "</div>" +
                                            "</div>" +
                                       "</div>" +
                                   "</div>" +
                               "</div>";

                StringBuilder bodyContentCreditOpen = new StringBuilder();

                string itemContentCreditOpen = "<div class=\"col-line\">" +
                                         "<p class=\"col-text\">{0}</p>" +
                                         "<p class=\"col-text\">{1}</p>" +
                                         "<p class=\"col-text\">R$ {2}</p>" +
                                         "<p class=\"col-text\">R$ {3}</p>" +
                                       "</div>";

                foreach (var item in listToOpen)
                {
                    // Dates as dd/MM/yyyy, descriptions encoded, value and balance with two
                    // decimals; the other two groups below use the same row layout.
                    bodyContentCreditOpen.AppendFormat(itemContentCreditOpen, string.Format("{0:dd/MM/yyyy}", item.Date),
                                                              HtmlText(item.Description),
                                                              item.Value.ToString("#,##0.00"),
                                                              item.Balance.ToString("#,##0.00"));
                }

                StringBuilder bodyContentCreditOverdue = new StringBuilder();

                string itemContentCreditOverdue = "<div class=\"col-line\">" +
                                            "<p class=\"col-text\">{0}</p>" +
                                            "<p class=\"col-text\">{1}</p>" +
                                            "<p class=\"col-text\">R$ {2}</p>" +
                                            "<p class=\"col-text\">R$ {3}</p>" +
                                        "</div>";

                foreach (var item in listOverdue)
                {
                    bodyContentCreditOverdue.AppendFormat(itemContentCreditOverdue, string.Format("{0:dd/MM/yyyy}", item.Date),
                                                              HtmlText(item.Description),
                                                              item.Value.ToString("#,##0.00"),
                                                              item.Balance.ToString("#,##0.00"));
                }

                StringBuilder bodyContentCreditPaid = new StringBuilder();

                string itemContentCreditPaid = "<div class=\"col-line\">" +
                                            "<p class=\"col-text\">{0}</p>" +
                                            "<p class=\"col-text\">{1}</p>" +
                                            "<p class=\"col-text\">R$ {2}</p>" +
                                            "<p class=\"col-text\">R$ {3}</p>" +
                                       "</div>";

                foreach (var item in listPaid)
                {
                    bodyContentCreditPaid.AppendFormat(itemContentCreditPaid, string.Format("{0:dd/MM/yyyy}", item.Date),
                                                              HtmlText(item.Description),
                                                              item.Value.ToString("#,##0.00"),
                                                              item.Balance.ToString("#,##0.00"));
                }

                // The arguments fill the slots in the order open, overdue, paid.
                supplierPrintable.Credit = string.Format(content, bodyContentCreditOpen.ToString(), bodyContentCreditOverdue.ToString(), bodyContentCreditPaid.ToString());
            }

            // Print time from the server clock, as dd/MM/yyyy HH:mm:ss.
            supplierPrintable.CurrentDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            return supplierPrintable;
        }

        /// <summary>
        /// Converts any value to text and HTML-encodes it, and null becomes an empty string.
        /// Example: "A&amp;B &lt;Ltda&gt;" becomes "A&amp;amp;B &amp;lt;Ltda&amp;gt;".
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        /// <summary>
        /// The order of this list is the order in which columns are looked up. The third argument
        /// marks a column that may be missing from an imported file. Errors is always optional, and
        /// carrier and rural producer are optional only when ignoreForBrabedor is true.
        /// </summary>
        public List<FileCollumn> ListFileColumns(bool ignoreForBrabedor = false)
        {
            // Builds new FileCollumn objects on each call, so the ColumnIndex set during one
            // validation never carries over to another. These header texts are both what the
            // importer matches and what the second ExportSheet overload writes.
            return new List<FileCollumn>()
            {
                new FileCollumn(FileCollumnTypes.OfficialName, "Nome/Razão Social"),
                new FileCollumn(FileCollumnTypes.AlternativeName, "Apelido/Nome fantasia"),
                new FileCollumn(FileCollumnTypes.PersonGender, "Sexo (M ou F)"),
                new FileCollumn(FileCollumnTypes.Cpf, "CPF"),
                new FileCollumn(FileCollumnTypes.DocumentNumber, "RG"),
                new FileCollumn(FileCollumnTypes.DocumentIssuer, "Expedição RG"),
                new FileCollumn(FileCollumnTypes.DocumentState, "UF do RG"),
                new FileCollumn(FileCollumnTypes.IcmsContributorType, "Indicador IE Destinatário"),
                new FileCollumn(FileCollumnTypes.Cnpj, "CNPJ"),
                new FileCollumn(FileCollumnTypes.Ie, "IE"),
                new FileCollumn(FileCollumnTypes.Phone, "Telefone"),
                new FileCollumn(FileCollumnTypes.Mobile, "Celular"),
                new FileCollumn(FileCollumnTypes.Fax, "Fax"),
                new FileCollumn(FileCollumnTypes.Email, "Email"),
                new FileCollumn(FileCollumnTypes.Site, "Site"),
                new FileCollumn(FileCollumnTypes.IsCarrier, "Transportadora", ignoreForBrabedor),
                new FileCollumn(FileCollumnTypes.RuralProducer, "Produtor Rural", ignoreForBrabedor),
                new FileCollumn(FileCollumnTypes.AddressStreet, "Endereço"),
                new FileCollumn(FileCollumnTypes.AddressNumber, "Número"),
                new FileCollumn(FileCollumnTypes.AddressComplement, "Complemento"),
                new FileCollumn(FileCollumnTypes.AddressDistrict, "Bairro"),
                new FileCollumn(FileCollumnTypes.AddressCity, "Cidade"),
                new FileCollumn(FileCollumnTypes.AddressState, "Estado"),
                new FileCollumn(FileCollumnTypes.AddressZipcode, "CEP"),
                new FileCollumn(FileCollumnTypes.Errors, "Erros", true)
            };
        }

        /// <summary>
        /// Keys that FindFileColumn uses to locate a column definition, so code refers to columns
        /// by type rather than by header text.
        /// </summary>
        public enum FileCollumnTypes
        {
            SupplierID,
            OfficialName,
            AlternativeName,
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
            IsCarrier,
            RuralProducer,
            AddressStreet,
            AddressNumber,
            AddressComplement,
            AddressDistrict,
            AddressCity,
            AddressState,
            AddressZipcode,
            Errors
        }

        /// <summary>
        /// One expected column. Name is the header text matched against the file, IsReadonly marks
        /// a column that may be missing, and ColumnIndex holds the matched DataTable position,
        /// which stays -1 until a match is found.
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

        /// <summary>
        /// Returns the first definition with the given type. When required is true, a missing type
        /// throws; when it is false, the result is null.
        /// </summary>
        private FileCollumn FindFileColumn(FileCollumnTypes columnType, List<FileCollumn> list, bool required = true)
        {
            var column = list.FirstOrDefault(a => a.ColumnType == columnType);

            if (column == null && required)
            {
                throw new InvalidOperationException($"Collumn {columnType} not configured in list");
            }

            return column;
        }

        /// <summary>
        /// Reads one cell by the column's matched index and returns it as trimmed text. An empty
        /// cell gives an empty string, since DBNull converts to one. A ColumnIndex of -1 makes the
        /// row indexer throw, which the ignoreForBrabedor branch catches. The column definition is
        /// returned alongside the value.
        /// </summary>
        private void GetRowValue(FileCollumnTypes fileCollumnType, List<FileCollumn> fileColumnsList, DataRow row, out FileCollumn fileCollumn, out string rowValue)
        {
            fileCollumn = FindFileColumn(fileCollumnType, fileColumnsList, false);
            rowValue = row[fileCollumn.ColumnIndex].ToString().Trim();
        }

        /// <summary>
        /// Caches the given result under its ProcessId, overwriting any earlier entry, then runs
        /// the import from the cache, so both entry points share ImportXlsUsingUrl. It always
        /// returns an empty string.
        /// </summary>
        public string ImportXls(ImportTableValidate importValidate)
        {
            //SAVE THE VALIDATED RESULT TO REDIS
            var cacheKey = String.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, importValidate.ProcessId);

            RedisHelper.SetCache(logger, cacheKey, importValidate, TimeSpan.FromMinutes(EXPIRATION_MINUTES_CACHE_VALIDATION));

            // Reads back what was just written, so the import works from the cached copy rather
            // than from the object passed in.
            ImportXlsUsingUrl(importValidate.ProcessId);

            return String.Empty;
        }

        /// <summary>
        /// Writes the validated rows cached under processId. Insert rows go to InsertForImport and
        /// Update rows to UpdateForImport, while None and Delete rows are skipped. Rows run in
        /// order, and the first failure is logged and thrown, ending the loop. This method does not
        /// undo rows written before the failure.
        /// </summary>
        public void ImportXlsUsingUrl(string processId)
        {
            var cacheKey = String.Format(CACHE_KEY_VALIDATION, installAttributes.ClientId, processId);

            ImportTableValidate importResult;
            var watch = Stopwatch.StartNew();

            // A cache read that throws and an entry that is missing are logged with the same
            // message, and both end in an InvalidOperationException asking the user to restart the
            // process.
            try
            {
                watch = System.Diagnostics.Stopwatch.StartNew();
                importResult = RedisHelper.GetCache<ImportTableValidate>(logger, cacheKey);
                watch.Stop();
            }
            catch (Exception ex)
            {
                logger.WriteMessage("Importar fornecedores -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo", $"ProccessID={processId}, CacheKey={cacheKey}, MaxCache={EXPIRATION_MINUTES_CACHE_VALIDATION} minutes", System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                throw new InvalidOperationException($"Erro ao recuperar a chave do processo de importação, tente reiniciar o processo", ex);
            }

            if (importResult == null)
            {
                logger.WriteMessage("Importar fornecedores -- O resultado da validação do arquivo não estava no Redis, o usuário pode ter demorado de mais para concluir o processo", $"ProccessID={processId}, CacheKey={cacheKey}, MaxCache={EXPIRATION_MINUTES_CACHE_VALIDATION} minutes", System.Reflection.MethodBase.GetCurrentMethod(), null);
                throw new InvalidOperationException("Chave do processo de importação não encontrada tente reiniciar o processo");
            }

            // An entry with no rows is refused before any write.
            if (importResult.Supliers == null || importResult.Supliers.Count == 0)
            {
                throw new InvalidOperationException($"Não há registros para importar");
            }

            // A single data-access object serves every row.
            var dataAccess = new SupplierDataAccess(this.installAttributes, this.logger);

            foreach (var supplier in importResult.Supliers)
            {
                if (supplier.RecordOperation == RecordOperations.None || supplier.RecordOperation == RecordOperations.Delete)
                {
                    //DO NOTHING
                }
                else if (supplier.RecordOperation == RecordOperations.Insert)
                {
                    try
                    {
                        watch = System.Diagnostics.Stopwatch.StartNew();
                        dataAccess.InsertForImport(supplier);
                        watch.Stop();

                        // Each write is logged with the serialized supplier and the time it took.
                        logger.WriteMessage("Importar fornecedores -- fornecedor incluido", $"Supplier={JsonHelper.Serialize(supplier, false, false, false)}", System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                    }
                    catch (Exception ex)
                    {
                        logger.WriteError(ex, $"Importar fornecedores -- Erro ao inserir fornecedor -- {ex.Message}", $"Supplier={JsonHelper.Serialize(supplier, false, false, false)}", System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                        throw new InvalidOperationException($"Erro ao inserir fornecedor -- {ex.Message}", ex);
                    }
                }
                else if (supplier.RecordOperation == RecordOperations.Update)
                {
                    try
                    {
                        watch = System.Diagnostics.Stopwatch.StartNew();
                        dataAccess.UpdateForImport(supplier);
                        watch.Stop();

                        // The log lists RecordDifferentFields, the field names AreEqual reported
                        // during validation.
                        logger.WriteMessage("Importar fornecedores -- fornecedor atualizado", $"Campos alterados={String.Join(", ", supplier.RecordDifferentFields)}, Supplier={JsonHelper.Serialize(supplier, false, false, false)}", System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                    }
                    catch (Exception ex)
                    {
                        logger.WriteError(ex, $"Importar fornecedores -- Erro ao atualizar fornecedor -- {ex.Message}", $"Supplier={JsonHelper.Serialize(supplier, false, false, false)}", System.Reflection.MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                        throw new InvalidOperationException($"Erro ao atualizar fornecedor ({supplier.SupplierID}) -- {ex.Message}", ex);
                    }
                }
            }
        }
    }
}
