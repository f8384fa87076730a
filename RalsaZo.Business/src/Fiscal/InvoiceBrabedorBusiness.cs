/*
 * Runs one queued import. It downloads a zip from S3 named by the queue request and sorts its
 * entries by folder and by file kind. Each entry goes to an importer chosen by a regular
 * expression on its file name, and its Result<string> is stored under a unique name. The outcomes
 * are then uploaded as a JSON summary, whose URL is written onto the queue item. An entry whose
 * Document is nonzero and matches neither the company CPF nor CNPJ is recorded as Ok with a
 * message and is not imported.
 */
using RalsaZo.Business;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.General;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using Microsoft.AspNetCore.Http;
using RalsaZo.Business.Tax;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Person;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.IO.Compression;
using System.Threading;
using RalsaZo.Models.Queue;
using System.Reflection;
using FluentResults;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Configuration;
using System.Diagnostics;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Fiscal
{
    /// <summary>
    /// Builds every collaborator once, in the constructor, from the same install attributes and
    /// logger. The three IValidateImportFile fields are the spreadsheet importers that GetMethod
    /// hands to ImportXlsFunc.
    /// </summary>
    public class InvoiceBrabedorBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly DebugLog debugLog;
        private readonly InvoiceBusiness invoiceBusiness;
        private readonly CompanyConfigurationBusiness companyConfig;
        private readonly CompanyBusiness company;
        private readonly PersonInvoiceBusiness personBusiness;
        /// <summary>
        /// Typed as IValidateImportFile so that one lambda in ImportXlsFunc can validate and import
        /// client, item and supplier sheets alike.
        /// </summary>
        private readonly IValidateImportFile clientBusiness;
        private readonly IValidateImportFile itemBusiness;
        private readonly IValidateImportFile supplierBusiness;

        public InvoiceBrabedorBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            debugLog = new DebugLog(installAttributes, logger);

            //business
            invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            clientBusiness = new ClientBusiness(installAttributes, logger);
            itemBusiness = new ItemBusiness(installAttributes, logger);
            supplierBusiness = new SupplierBusiness(installAttributes, logger);
            companyConfig = new CompanyConfigurationBusiness(installAttributes, logger);
            company = new CompanyBusiness(installAttributes, logger);
            personBusiness = new PersonInvoiceBusiness(installAttributes, logger);
        }

        /// <summary>
        /// An exception from DownloadZip is raised before the try block and reaches the caller.
        /// Inside the try, any exception outside ExecuteEntry ends the whole item with a failure
        /// response and no result file. Cancellation is checked once, before the entries are read.
        /// </summary>
        public QueueProcessResponse ProcessQueueEmissor(UserQueue userQueue, CancellationToken cancellationToken)
        {
            // Each key is an entry name made unique by UniqueKey. The values are merged for the
            // overall status and serialized into the result file.
            Dictionary<string, Result<string>> resultadoPorArquivo = new Dictionary<string, Result<string>>();

            logger.WriteEvent("Download zip file", null, MethodBase.GetCurrentMethod());
            Stopwatch stopwatch = Stopwatch.StartNew();
            using (var streamZip = DownloadZip(userQueue))
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Loads configuration record 1, whose Cpf and Cnpj are compared with each
                    // entry's Document. This local hides the companyConfig field for the rest of
                    // the try block.
                    var companyConfig = this.companyConfig.Get(1);

                    logger.WriteEvent("Get entries from zip", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                    foreach (var entry in GetEntriesFromZip(streamZip))
                    {
                        // A Document of 0 skips the company check, so the entry is always
                        // imported.
                        if (entry.Document != 0 && !IsDocumentFromCompany(entry.Document, companyConfig))
                        {
                            var resultMessage = "Nº do Documento diferente";
                            // An entry name already present gets a numbered suffix. For example,
                            // the same file name in two folders keeps both results.
                            resultadoPorArquivo.Add(UniqueKey(resultadoPorArquivo, entry.Name), Result.Ok(resultMessage));
                            logger.WriteEvent(resultMessage, $"entryDocumento={entry.Document};companyDocument={companyConfig.Cnpj};filename={entry.Name}", MethodBase.GetCurrentMethod());
                        }
                        else
                        {
                            var executeEntry = ExecuteEntry(entry);
                            resultadoPorArquivo.Add(UniqueKey(resultadoPorArquivo, entry.Name), executeEntry);
                            // The entry is disposed only after ExecuteEntry has finished reading
                            // it and its result is stored.
                            entry.Dispose();
                            logger.WriteEvent
                            (
                                "entry " + entry.Name + (executeEntry.IsSuccess ? "OK" : "FAIL"),
                                "name=" + entry.Name + ";result=" + executeEntry.ValueOrDefault + ";Reason=" + string.Join("|", executeEntry.Reasons),
                                MethodBase.GetCurrentMethod(),
                                stopwatch.ElapsedMilliseconds
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The per-entry results gathered so far are dropped, because the method
                    // returns before the summary is built.
                    logger.WriteError(ex, "Exception no zip", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                    return new QueueProcessResponse { IsSuccess = false, ResponseMessage = "Erro ao Processar -- " + RalsaZo.Library.Configuration.GetString("Error_BrabedorImport") };
                }
            }

            // The merged result succeeds only if every entry succeeded. Entries skipped for a
            // different document count as successes. An empty zip merges to success with zero
            // files.
            var result = Result.Merge(resultadoPorArquivo.Values.ToArray());
            logger.WriteEvent("Write result file on S3", $"queueID={userQueue.UserQueueID}", MethodBase.GetCurrentMethod());
            // Mensagem joins only the error messages. Ok outcomes such as an invoice ID or an
            // informational text appear in RetornoOk, which is null for failed entries.
            var resultJson = JsonConvert.SerializeObject
            (
                resultadoPorArquivo.Select(r => new
                {
                    Nome = r.Key,
                    Sucesso = r.Value.IsSuccess,
                    RetornoOk = r.Value.ValueOrDefault,
                    Mensagem = string.Join(";", r.Value.Errors.Select(e => e.Message))
                })
            );
            // The file is named with the local time down to the minute, in the backup S3 place of
            // this client.
            var responseUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.Backup, installAttributes.ClientId, $"ResultImportEmissor{DateTime.Now:yyyyMMddhhmm}.json", resultJson, logger);

            userQueue.ResponseUrl = responseUrl;
            userQueue.ResponseDate = DateTime.Now;
            stopwatch.Stop();
            logger.WriteEvent("Queue item OK", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

            // The error figure is the count of merged errors, not of files. A spreadsheet whose
            // invoices fail one by one adds one error per failed invoice.
            return new QueueProcessResponse { IsSuccess = result.IsSuccess, ResponseUrl = responseUrl, ResponseMessage = $"Processado {resultadoPorArquivo.Count} arquivos, sendo {result.Errors.Count} com erro." };
        }

        /// <summary>
        /// Reads the request JSON at RequestJsonUrl, takes the filename field of its nested
        /// BackgroundProcessRequestJson, and looks for that file in the same S3 folder. For
        /// example, ".../q/req.json" with filename "notas.zip" resolves to ".../q/notas.zip".
        /// </summary>
        private Stream DownloadZip(UserQueue userQueue)
        {
            var s3Place = AmazonHelper.S3Places.Backup;
            var queueBackgroundProcessRequest = JsonHelper.Deserialize<QueueBackgroundProcessRequest>(AmazonHelper.DownloadTextUsingS3ItemFullUrl(s3Place, installAttributes.ClientId, userQueue.RequestJsonUrl, logger));
            var path = userQueue.RequestJsonUrl.Substring(0, userQueue.RequestJsonUrl.LastIndexOf("/")) + "/" + JsonHelper.DeserializeSync<dynamic>(queueBackgroundProcessRequest.BackgroundProcessRequestJson).filename.ToString();

            return AmazonHelper.DownloadStreamUsingS3ItemFullUrl(s3Place, installAttributes.ClientId, path, logger);
        }

        /// <summary>
        /// Both company numbers go through FixCnpjCpf and are parsed to long before comparison. An
        /// empty Cpf or Cnpj is skipped, and a match on either one is enough.
        /// </summary>
        private bool IsDocumentFromCompany(long entryDoc, CompanyConfiguration company)
        {
            return (!string.IsNullOrEmpty(company.Cpf) && Convert.ToInt64(invoiceBusiness.FixCnpjCpf(company.Cpf)) == entryDoc)
                    || (!string.IsNullOrEmpty(company.Cnpj) && Convert.ToInt64(invoiceBusiness.FixCnpjCpf(company.Cnpj)) == entryDoc);
        }

        private static string UniqueKey(Dictionary<string, Result<string>> results, string name)
        {
            var key = name;
            // With "a.xml" and "a.xml (2)" already stored, the loop tries "a.xml", then "a.xml
            // (2)", and returns "a.xml (3)".
            for (int i = 2; results.ContainsKey(key); i++)
            {
                key = $"{name} ({i})";
            }
            return key;
        }

        /// <summary>
        /// Opens the archive with leaveOpen true, so the caller's using block still owns the
        /// stream. Because this is an iterator, the archive is opened and sorted only when the
        /// caller starts enumerating.
        /// </summary>
        private static IEnumerable<ZipEntryInfo> GetEntriesFromZip(Stream stream)
        {
            // Within one folder, carrier sheets come first, then product sheets, then client
            // sheets, then everything else. Ties are broken by the number of '-' characters in the
            // name, so "a.xml" sorts before "a-1.xml".
            var entries = new ZipArchive(stream, ZipArchiveMode.Read, true).Entries
                            .OrderBy(e => Path.GetDirectoryName(e.FullName))
                            .ThenBy(e => OrderByPriority(e))
                            .ThenBy(e => e.Name.Sum(x => x == '-' ? 1 : 0))
                            .AsEnumerable();

            foreach (var e in entries)
            {
                yield return new ZipEntryInfo(e, true);
            }
        }

        /// <summary>
        /// A name with no matching pattern, or an importer that returns null, yields Ok with a
        /// message, so unrecognised files count as successes. Any exception becomes a failure. Its
        /// message is the outer and inner exception messages joined with no separator.
        /// </summary>
        private Result<string> ExecuteEntry(ZipEntryInfo entry)
        {
            try
            {
                var metodoImport = GetMethod(entry.Name);
                var result = metodoImport?.Invoke(entry);

                if (result == null)
                {
                    return Result.Ok("Sem método para processar");
                }

                return result;
            }
            catch (Exception e)
            {
                var message = e.Message;
                if (e.InnerException != null)
                {
                    message += e.InnerException.Message;
                }
                return Result.Fail(message);
            }
        }

        /// <summary>
        /// FirstOrDefault on no match returns a default pair whose Key is 0. That is why 0 is
        /// mapped to int.MaxValue, which puts unmatched names last. The name is lowercased, so
        /// "Produtos.xls" gets 2.
        /// </summary>
        private static int OrderByPriority(ZipArchiveEntry entry)
        {
            int ordem = new Dictionary<int, string>
            {
                { 1, "transportadora" },
                { 2, "produto" },
                { 3, "cliente" },
            }.FirstOrDefault(o => entry.Name.ToLower().Contains(o.Value)).Key;

            if (ordem != 0)
            {
                return ordem;
            }
            return int.MaxValue;
        }

        /// <summary>
        /// The patterns are unanchored and case-sensitive, and the first matching pair in the
        /// dictionary's enumeration is used. ".?" allows one extra character, so "clientes.xls"
        /// matches the client pattern. "\.xls" also matches ".xlsx". Unlike OrderByPriority, no
        /// lowercasing is done here.
        /// </summary>
        private Func<ZipEntryInfo, Result<string>> GetMethod(string filename)
        {
            return new Dictionary<string, Func<ZipEntryInfo, Result<string>>>
            {
                {"cliente.?\\.xls",  ImportXlsFunc(clientBusiness)},
                {"produto.?\\.xls" , ImportXlsFunc(itemBusiness)},
                {"transportadora.?\\.xls" , ImportXlsFunc(supplierBusiness)},
                { "\\.xml"  , ImportXmlFunc()},
				{"emitidas.*\\.xls"  , ImportNaoEmitidasFunc()},
				{"notafiscal.?\\.xls" , ImportNaoEmitidasFunc()},
				{"cte.*\\.xls" , ImportXlsCTeFunc()},
            }.FirstOrDefault(p => Regex.IsMatch(filename, p.Key)).Value;
        }

        /// <summary>
        /// Validation runs outside Result.Try, so a validation exception reaches ExecuteEntry's
        /// catch, while an ImportXls exception is caught by Result.Try. Both end up as failed
        /// results.
        /// </summary>
        private static Func<ZipEntryInfo, Result<string>> ImportXlsFunc(IValidateImportFile classe)
        {
            return (entry) =>
            {
                var validated = classe.ValidateImportFile(entry.StreamContent, checkInDatabase: true, isStreamFromS3: true, ignoreForBrabedor: true);
                return Result.Try(
                    () => classe.ImportXls(validated));
            };
        }

        /// <summary>
        /// Names containing "inut" return Ok "0" without reading the entry. The "cte" test comes
        /// before the "procevento" test, so "proceventocte.xml" takes the CTe event path.
        /// Exceptions on the CTe path are not caught here and become failures in ExecuteEntry.
        /// </summary>
        private Func<ZipEntryInfo, Result<string>> ImportXmlFunc()
        {
            return (entry) =>
            {
                if (entry.Name.Contains("inut"))
                {
                    return Result.Try(() => 0.ToString());
                }

                if (entry.Name.Contains("cte"))
                {
                    if (entry.Name.Contains("proceventocte.xml"))
                    {
                        Invoice invoice = invoiceBusiness.ImportInvoiceEventByXml(entry.Content);
                        return Result.Try(() => invoice.InvoiceID.ToString());
                    }
                    else
                    {
                        var xDocument = XDocument.Parse(entry.Content);
                        // Takes the two characters at offset 20 of the invoice key. "65" maps to
                        // NFCe, "57" maps to CTe, and any other value maps to NFe. A key shorter
                        // than 22 characters makes Substring throw.
                        var modelo = invoiceBusiness.getInvoiceKey(xDocument).Substring(20, 2);

                        var invoiceModel =
                            modelo == "65" ? InvoiceModelEnum.NFCe
                            : modelo == "57" ? InvoiceModelEnum.CTe
                            : InvoiceModelEnum.NFe;

                        Invoice invoice = invoiceBusiness.ImportInvoiceByXml(entry.Content, invoiceModel, true);
                        return Result.Try(() => invoice.InvoiceID.ToString());
                    }
                }

                Result<string> result;
                try
                {
                    // Event files update an existing document through UpdateEventoNfe, which
                    // returns its own Result.
                    if (entry.Name.Contains("procevento"))
                    {
                        result = invoiceBusiness.UpdateEventoNfe(entry.Content);
                    }
                    else
                    {
                        var xDocument = XDocument.Parse(entry.Content);
                        var modelo = invoiceBusiness.getInvoiceKey(xDocument).Substring(20, 2);

                        var invoiceModel =
                            modelo == "65" ? InvoiceModelEnum.NFCe
                            : modelo == "57" ? InvoiceModelEnum.CTe
                            : InvoiceModelEnum.NFe;

                        result = Result.Ok($"{invoiceBusiness.ImportInvoiceByXml(entry.Content, invoiceModel, true).InvoiceID}");
                    }
                }
                catch (InvalidOperationException ioex)
                {
                    // The four listed messages are turned into Ok results that carry the message,
                    // so these cases do not count as errors. Any other InvalidOperationException
                    // is rethrown. The catch below does not see it, and ExecuteEntry turns it into
                    // a failure.
                    if (ioex.Message == "O XML já foi importado.")
                    {
                        result = Result.Ok("O XML já foi importado.");
                    }
                    else if (ioex.Message == "Empresa difere do emitente do XML.")
                    {
                        result = Result.Ok("Empresa difere do emitente do XML.");
                    }
                    else if (ioex.Message == "Nota não encontrada.")
                    {
                        result = Result.Ok("Nota não encontrada.");
                    }
                    else if (ioex.Message == "Já existe um cliente cadastrado com o mesmo CPF ou CNPJ")
                    {
                        result = Result.Ok("Já existe um cliente cadastrado com o mesmo CPF ou CNPJ");
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Failures from here carry only the exception message, without the inner one.
                    result = Result.Fail(ex.Message);
                }

                return result;
            };
        }

        /// <summary>
        /// Saves each invoice grouped by ReadNfeExcel, with one result per invoice. The merge fails
        /// the entry if any save failed and keeps each failure's message, prefixed with the entry
        /// name. A sheet with no invoices merges to success. Exceptions raised while reading the
        /// sheet reach ExecuteEntry.
        /// </summary>
        private Func<ZipEntryInfo, Result<string>> ImportNaoEmitidasFunc()
        {
            return (entry) =>
            {
                var listInvoice = ReadNfeExcel(entry.StreamContent, company.Get());
                var results = new Result<string>[listInvoice.Count];

                for (int i = 0; i < listInvoice.Count; i++)
                {
                    try
                    {
                        invoiceBusiness.SaveInvoice(listInvoice[i], true);
                        results[i] = Result.Ok(entry.Name);
                    }
                    catch (Exception ex)
                    {
                        results[i] = Result.Fail(entry.Name + " " + ex.Message);
                    }
                }
                return Result.Merge(results).ToResult();
            };
        }

        /// <summary>
        /// Converts each row of the first sheet, passing the whole data set along, and saves it.
        /// The first exception stops the loop, and rows saved before it are not revisited here. On
        /// success the result carries no value.
        /// </summary>
        private Func<ZipEntryInfo, Result<string>> ImportXlsCTeFunc()
        {
            return (entry) =>
            {
                var ds = ExcelReader.ReadAllSheets(entry.StreamContent);

                foreach (DataRow item in ds.Tables[0].Rows)
                {
                    var invoice = invoiceBusiness.DatarowToCTe(item, ds, company.Get());
                    invoiceBusiness.SaveInvoice(invoice, false);
                }

                return Result.Ok();
            };
        }

        /// <summary>
        /// Turns rows into invoices and merges rows that share number, series and model. For
        /// example, rows (10,1,A), (10,1,B) and (11,1,C) give invoice 10 with items A and B
        /// numbered 1 and 2 and total A+B, and invoice 11 with item C numbered 1.
        /// </summary>
        private List<Invoice> ReadNfeExcel(Stream zipExcel, ICompanyInvoice company)
        {
            var dataTable = ExcelReader.Read2(zipExcel);
            var invoices = new List<Invoice>(dataTable.Rows.Count);
            int? personInvoiceID = null;

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                Invoice currentInvoice = new Invoice();
                try
                {
                    currentInvoice = invoiceBusiness.DataRowToInvoice(dataTable.Rows[i], company, personInvoiceID);
                }
                catch (Exception ex)
                {

                    // Only this exact message skips the row. Any other conversion error aborts the
                    // whole sheet.
                    if (ex.Message == "O XML já foi importado.")
                    {
                        continue;
                    }

                    throw ex;
                }

                var invoice = invoices.Where(x => x.InvoiceNumber == currentInvoice.InvoiceNumber & x.InvoiceSerie == currentInvoice.InvoiceSerie & x.InvoiceModel == currentInvoice.InvoiceModel).ToList();

                if (invoice.Count == 0)
                {
                    // Carries the PersonInvoiceID of the most recent new invoice into the
                    // conversion of the next rows. It changes only when a new invoice starts.
                    personInvoiceID = currentInvoice.PersonInvoiceID;
                    invoices.Add(currentInvoice);
                }
                else
                {
                    invoices.ForEach(x =>
                    {
                        if (x.InvoiceNumber == currentInvoice.InvoiceNumber & x.InvoiceSerie == currentInvoice.InvoiceSerie & x.InvoiceModel == currentInvoice.InvoiceModel)
                        {
                            x.Items.AddRange(currentInvoice.Items);
                            // Total is recomputed only when a row is merged, so a single-row
                            // invoice keeps the total set by DataRowToInvoice.
                            x.Total = x.Items.Sum(item => item.Total);
                        }
                    });
                }
            }

            invoices.ForEach(x =>
            {
                // ProductTotal copies Total, and items are renumbered from 1 within each invoice
                // in list order.
                x.ProductTotal = x.Total;
                int count = 1;
                x.Items.ForEach(y =>
                {
                    y.InvoiceItemSequencial = count;
                    count++;
                });
            });

            return invoices;
        }

        /// <summary>
        /// An empty code gets code "5353" and ID 343. Otherwise the code is looked up, and an
        /// unknown code keeps its text but falls back to ID 343.
        /// </summary>
        private void GetDefaultCfop(Invoice invoice)
        {
            if (string.IsNullOrEmpty(invoice.DefaultCfopCode))
            {
                invoice.DefaultCfopCode = "5353";
                invoice.DefaultCfopID = 343;
            }
            else
            {
                var cfopBusiness = new Business.Tax.TaxCfopBusiness(installAttributes, logger);
                var taxCfop = cfopBusiness.GetByCode(invoice.DefaultCfopCode);

                invoice.DefaultCfopID = taxCfop?.TaxCfopID ?? 343;
            }
        }

        /// <summary>
        /// Matches the transaction nature by name, ignoring case under the current culture, across
        /// the full list. With no match, the ID is set to 0.
        /// </summary>
        private void GetTransactionNature(Invoice invoice)
        {
            var transactionNatureBusiness = new TransactionNatureBusiness(installAttributes, logger);

            var cfopsTransactionNature = transactionNatureBusiness.List().FirstOrDefault(x => x.Name.Equals(invoice.TransactionNature.Name, StringComparison.CurrentCultureIgnoreCase));

            invoice.TransactionNatureID = cfopsTransactionNature?.TransactionNatureID ?? 0;
        }
    }
}
