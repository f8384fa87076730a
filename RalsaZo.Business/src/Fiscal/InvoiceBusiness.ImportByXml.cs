/*
 * Imports Brazilian fiscal documents (NF-e, NFC-e, CT-e) from uploaded XML, either directly or by
 * storing a zip upload in S3 and queueing a background job for it. An upload enters through
 * PrepareAndEnqueueFilesToImport, which either sends a single XML through ImportInvoiceByXml or
 * hands the stream to PrepareAndEnqueueFilesToImportBrabedor for the queue. The model is read from
 * the 44-digit access key in the infNFe or infCte Id attribute, and ImportInvoiceByXml dispatches
 * on it, deleting any stored invoice for the key when the import fails for an unlisted reason.
 * ParseFilesToInvoice wraps that import for batches by collecting errors, and
 * ImportInvoiceEventByXml records a CT-e correction event against an invoice already stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Xml.Linq;
using RalsaZo.Business.Queue;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Queue;
using RalsaZo.Utils;
using Newtonsoft.Json;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region Methods

        public Models.Fiscal.ResponseImportInvoiceXML PrepareAndEnqueueFilesToImport(System.IO.Stream stream, bool trySingleImport = false)
        {
            var arrayConsolidateMessages = new List<string>();

            // Takes the Id attribute of the first infNFe or infCte element anywhere in the
            // document and strips the NFe and CTe prefixes, leaving the 44-digit access key; with
            // neither element present the key is an empty string.
            Func<XDocument, string> getInvoiceKey = (doc) =>
            {
                XElement inf = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe" || x.Name.LocalName == "infCte");

                return (inf == null ? "" : inf.Attribute("Id").Value).Replace("NFe", "").Replace("CTe", "");
            };

            // Unless a single import is requested, the upload always goes straight to the queue
            // path below.
            if (trySingleImport)
            {
                bool isZip = false;
                try
                {
                    // The unzip attempt only serves as a probe, run on a copy because the unzip
                    // reads its stream to the end and closes it. If the copy opens as a zip of up
                    // to 50 entries, processing falls through to the queue path with the stream
                    // itself. Any failure is taken to mean the upload is a single XML document.
                    var probe = new MemoryStream();
                    stream.CopyTo(probe);
                    // The original stream is rewound too, so the queue path or the XML checks in
                    // the catch block read it from the start.
                    probe.Position = stream.Position = 0;
                    CompressionHelper.UnZipFile(probe, maxCountFiles: 50);
                    //Aqui ele pode continuar o processamento pela fila (Arquivo é um Zip válido)
                    isZip = true;
                }
                catch
                {
                    // The catch block is the single-XML path; NFS-e is rejected before the general
                    // XML format check.
                    bool isNFSe = stream != null && XmlHelper.IsNFSe(stream);
                    if (isNFSe)
                        throw new InvalidOperationException("Não é possível importar NFS-e (Notas de Serviço) para o sistema.");

                    bool isXml = stream != null && XmlHelper.IsXML(stream);
                    if (stream != null && !isXml)
                        throw new System.IO.FileFormatException("Formato do arquivo inválido.");

                    // The checks above may have moved the stream, so it is rewound before the full
                    // read.
                    stream.Position = 0;
                    StreamReader reader = new StreamReader(stream);

                    string xml = reader.ReadToEnd().Trim();

                    var doc = XDocument.Parse(xml);

                    var invoiceKey = getInvoiceKey(doc);

                    // Offset 20 of the access key holds the two-digit model: 65 selects NFC-e, 57
                    // selects CT-e and any other value NF-e. For example, a key whose characters
                    // 20 and 21 are 57 imports as a CT-e.
                    string model = invoiceKey.Substring(20, 2);
                    InvoiceModelEnum invoiceModel = model == "65" ? InvoiceModelEnum.NFCe : (model == "57" ? InvoiceModelEnum.CTe : InvoiceModelEnum.NFe);

                    // Failures from the import propagate to the caller; the finally block still
                    // disposes the stream first.
                    var importedInvoice = ImportInvoiceByXml(xml, invoiceModel, false);

                    return new Models.Fiscal.ResponseImportInvoiceXML
                    {
                        Item = importedInvoice,
                        Message = string.Format($"XML Importado com sucesso!"),
                        ErrorMessage = "",
                        IsImportByQueue = false
                    };
                }
                finally
                {
                    // The single import disposes the stream whether it succeeds or throws, so the
                    // caller must not reuse it after this call; a zip keeps it for the queue.
                    if (!isZip)
                        stream?.Dispose();
                }
            }

            // The ticket stays empty when enqueueing throws, so the caller then gets
            // IsImportByQueue true with an empty ticket and an error line in the message.
            string queueOperationTicket = string.Empty;
            try
            {
                queueOperationTicket = PrepareAndEnqueueFilesToImportBrabedor(stream: stream, userId: 1);
            }
            catch (Exception)
            {
                // The exception itself is discarded; only this fixed text reaches the response.
                arrayConsolidateMessages.Add($"</br>Erro ao incluir o arquivo .zip na fila de processamento, Verifique a estrutura do zip.");
            }

            var responseMessage = $"Importação incluída na fila de processamento! Verifique o status na página de importação.";

            // Each collected message is appended after another break, so one enqueue failure
            // yields the base text, a break, then the message, which begins with its own break.
            if (arrayConsolidateMessages.Count() > 0)
            {
                foreach (var messageImport in arrayConsolidateMessages)
                {
                    responseMessage = responseMessage + $"</br>{messageImport}";
                }
            }

            return new ResponseImportInvoiceXML()
            {
                Message = responseMessage,
                ErrorMessage = "",
                IsImportByQueue = true,
                QueueOperationTicket = queueOperationTicket
            };
        }

        /// <summary>
        /// Dispatches on the model to its recovery method and returns the invoice it builds; a
        /// model matching none of the three checks returns the empty Invoice created here.
        /// </summary>
        public Invoice ImportInvoiceByXml(string xml, InvoiceModelEnum invoiceModel, bool ignoreForBrabedor = false)
        {
            Invoice invoice = new Invoice();

            try
            {
                if (invoiceModel == InvoiceModelEnum.NFe)
                {
                    invoice = RecoveryBrabedorInvoiceNFe(xml, InvoiceOriginEnum.Autenticacao, @ignoreForBrabedor: ignoreForBrabedor);
                }

                if (invoiceModel == InvoiceModelEnum.CTe)
                {
                    invoice = RecoveryBrabedorInvoiceCTe(xml);
                }

                if (invoiceModel == InvoiceModelEnum.NFCe)
                {
                    invoice = RecoveryBrabedorInvoiceNFCe(xml, ignoreForBrabedor);
                }
            }
            catch (Exception ex)
            {
                // Errors whose message contains one of the three known texts are rethrown as
                // InvalidOperationException with the same text, skipping the lookup and delete
                // below.
                if (ex.Message.Contains(_MSG_already_imported) ||
                    ex.Message.Contains(_MSG_diff_company) ||
                    ex.Message.Contains(_MSG_invalid_xml))
                {
                    throw new InvalidOperationException($"{ex.Message}");
                }

                // For any other failure the key is read from the document again to fill the lookup
                // fields passed to CheckExists; series and number come from offsets 22 (three
                // digits) and 25 (nine digits), so series 001 and number 000001234 become "1" and
                // 1234.
                var doc = XDocument.Parse(xml);
                var invoiceKey = getInvoiceKey(doc);
                invoice.Danfe = invoiceKey;
                invoice.InvoiceSerie = int.Parse(invoice.Danfe.Substring(22, 3)).ToString();
                invoice.InvoiceNumber = long.Parse(invoice.Danfe.Substring(25, 9));
                invoice.InvoiceModel = (int)invoiceModel;
                invoice.OriginID = (int)InvoiceOriginEnum.Autenticacao;

                int already;

                already = CheckExists(invoice, false);

                // A positive result is used as the id of a stored invoice; it is deleted only if
                // it can still be loaded, and the original message is then rethrown as
                // InvalidOperationException.
                if (already > 0)
                {
                    Invoice inv = new InvoiceDataAccess(installAttributes, logger).Get(already);
                    if (inv != null)
                    {
                        new InvoiceDataAccess(installAttributes, logger).Delete(already);
                    }
                }
                throw new InvalidOperationException($"{ex.Message}");
            }

            return invoice;
        }

        /// <summary>
        /// Records a CT-e correction event from a procEventoCTe document against the stored invoice
        /// its key names. The invoice is looked up first; when none is found it returns with
        /// InvoiceID 0 and nothing is saved.
        /// </summary>
        public Invoice ImportInvoiceEventByXml(string xml)
        {
            var doc = XDocument.Parse(xml);

            // Projects the correction value from
            // eventoCTe/infEvento/detEvento/evCCeCTe/infCorrecao, and cStat and nProt from
            // procEventoCTe/retEventoCTe/infEvento, taking the first match at each level; a
            // missing level yields null.
            var procEventoCTe = new
            {
                InvoiceKey = getEventInvoiceKey(doc),
                infEvento = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "eventoCTe" && x.Name.LocalName == "infEvento").Select((inf) => new
                {
                    detEvento = inf.Descendants().Where(x => x.Name.LocalName == "detEvento").Select((det) => new
                    {
                        evCCeCTe = det.Descendants().Where(x => x.Name.LocalName == "evCCeCTe").Select((ev) => new
                        {
                            infCorrecao = ev.Descendants().Where(x => x.Name.LocalName == "infCorrecao").Select(infC => new
                            {
                                valorAlterado = getString(infC.Elements(), "valorAlterado"),
                            }).FirstOrDefault()
                        }).FirstOrDefault()
                    }).FirstOrDefault()
                }).FirstOrDefault(),
                retEventoCTe = doc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "procEventoCTe" && x.Name.LocalName == "retEventoCTe").Select((ret) => new
                {
                    infEvento = ret.Descendants().Where(x => x.Name.LocalName == "infEvento").Select((inf) => new
                    {
                        cStat = getString(inf.Elements(), "cStat"),
                        nProt = getString(inf.Elements(), "nProt")
                    }).FirstOrDefault()
                }).FirstOrDefault()
            };

            var invoice = new Invoice();
            invoice.Danfe = procEventoCTe.InvoiceKey;
            invoice.InvoiceSerie = int.Parse(invoice.Danfe.Substring(22, 3)).ToString();
            invoice.InvoiceNumber = long.Parse(invoice.Danfe.Substring(25, 9));
            invoice.OriginID = (int)InvoiceOriginEnum.Autenticacao;

            string model = invoice.Danfe.Substring(20, 2);
            InvoiceModelEnum invoiceModel = model == "65" ? InvoiceModelEnum.NFCe : (model == "57" ? InvoiceModelEnum.CTe : InvoiceModelEnum.NFe);
            invoice.InvoiceModel = (int)invoiceModel;
            // CheckExists returns 0 when no matching invoice is stored, which ends the method
            // below.
            invoice.InvoiceID = CheckExists(invoice, false);

            if (invoice.InvoiceID == 0)
            {
                return invoice;
            }

            // Unlike the projection above, which matches local names in any namespace, these
            // lookups need eventoCTe and retEventoCTe as direct children of the root in the CT-e
            // namespace.
            XNamespace nf = "http://www.portalfiscal.inf.br/cte";

            XElement epCTe = doc.Root.Element(nf + "eventoCTe");
            XElement erCTe = doc.Root.Element(nf + "retEventoCTe");

            string epCTeStr = epCTe.ToString();
            string erCTeStr = erCTe.ToString();

            // The event and its return are stored as the request and response XML, with nProt as
            // the protocol and cStat as the code.
            var responseInvoiceIssuer = new Models.ResponseInvoiceIssuer()
            {
                file = new Models.ResponseInvoiceIssuer.File()
                {
                    request = new Models.ResponseInvoiceIssuer.File.Type()
                    {
                        xml = epCTeStr
                    },
                    response = new Models.ResponseInvoiceIssuer.File.Type()
                    {
                        xml = erCTeStr
                    }
                },
                protocol = procEventoCTe.retEventoCTe.infEvento.nProt,
                description = procEventoCTe.infEvento.detEvento.evCCeCTe.infCorrecao.valorAlterado,
                code = procEventoCTe.retEventoCTe.infEvento.cStat
            };

            var description = procEventoCTe.infEvento.detEvento.evCCeCTe.infCorrecao.valorAlterado;

            InvoiceIssuerBusiness invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);
            invoiceIssuerBusiness.SaveCorrectionStatus(invoice.InvoiceID, responseInvoiceIssuer, description);

            return invoice;
        }

        #endregion Methods

        #region Parse CTe

        /// <summary>
        /// Imports one XML as part of a batch: errors is owned by the caller and grows across
        /// calls, and errorMessage summarises every error in it so far, not only this document's.
        /// </summary>
        public void ParseFilesToInvoice(List<string> errors, string xml, out Invoice importedInvoice, out string errorMessage)
        {
            Func<XDocument, string> getInvoiceKey = (xmlDoc) =>
            {
                XElement inf = xmlDoc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe" || x.Name.LocalName == "infCte");

                return (inf == null ? "" : inf.Attribute("Id").Value).Replace("NFe", "").Replace("CTe", "");
            };

            importedInvoice = new Invoice();

            // Parsing and key extraction run outside the try, so a malformed document or a short
            // key throws to the caller instead of being added to errors.
            var doc = XDocument.Parse(xml);
        
            var invoiceKey = getInvoiceKey(doc);

            string serie = invoiceKey.Substring(22, 3);
            string number = invoiceKey.Substring(25, 9);
            string model = invoiceKey.Substring(20, 2);

            try
            {
                InvoiceModelEnum invoiceModel = model == "65" ? InvoiceModelEnum.NFCe : (model == "57" ? InvoiceModelEnum.CTe : InvoiceModelEnum.NFe);
                importedInvoice = ImportInvoiceByXml(xml, invoiceModel, false);
            }
            catch (Exception e)
            {
                // int.Parse drops the number's leading zeros while the series stays as written, so
                // number 000001234 in series 001 reads as Nota 1234/001; importedInvoice stays the
                // empty Invoice.
                errors.Add($"Nota {int.Parse(number)}/{serie}: {e.Message}");
            }

            errorMessage = "";
            if (errors.Count > 0)
            {
                errorMessage = $"Durante o processo de importação ocorreram {errors.Count()} erro: ";
                foreach (string error in errors)
                {
                    errorMessage += $"\n -- {error}";
                }
            }
        }

        #endregion Parse CTe

        /// <summary>
        /// The object name is the client id and a new Guid on each read, so each upload keeps its
        /// own archive until its queued job reads it.
        /// </summary>
        private string S3Filename => $"EmissorBrabedor_{installAttributes.ClientId}_{Guid.NewGuid():N}.zip";

        /// <summary>
        /// Copies the upload into memory from its current position, stores it in S3 under a fresh
        /// name and enqueues a BrabedorInvoice job whose payload carries that name.
        /// </summary>
        public string PrepareAndEnqueueFilesToImportBrabedor(System.IO.Stream stream, int userId = 1)
        {
            // Read once, because each read of S3Filename yields a new Guid and the uploaded object
            // and the queued payload must share the same name.
            string s3Filename = S3Filename;
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);

                AmazonHelper.UploadStream(AmazonHelper.S3Places.InvoiceBrabedor,
                    installAttributes.ClientId, s3Filename, ms, logger);
            }

            // The file name is serialised into BackgroundProcessRequestJson and the whole request
            // is serialised again for the queue, so the name sits inside a nested JSON string.
            var requestParameters = new QueueBackgroundProcessRequest()
            {
                BackgroundProcessType = QueueBackgroundProcessTypeEnum.BrabedorInvoice,
                BackgroundProcessRequestJson = JsonConvert.SerializeObject(new
                {
                    FileName = s3Filename
                })
            };

            // The ticket returned by Enqueue is handed back so the caller can track the job.
            var queueOperationTicket = new QueueBusiness(installAttributes, logger).Enqueue(QueueOperationTypes.BrabedorInvoice,
                installAttributes.ClientId, JsonHelper.Serialize(requestParameters), userId);

            return queueOperationTicket;
        }
    }
}
