/*
 * Runs recipient-manifest lookups, manifest events, XML generation and cancellation of fiscal
 * documents against the service wrapped by Utils.InvoiceIssuer. Each public method loads the
 * company, builds a request (a Consult, an Incident or the Invoice itself) from the company's
 * CNPJ, IBGE codes and certificate credentials, calls the service, and turns reported errors into
 * an InvalidOperationException. Returned XMLs are stored through InvoiceBusiness,
 * PurchaseOrderBusiness or the status helpers of this partial class. Failures are written to
 * debugLog and saved before being rethrown, except in CancelInvoiceIssuer, which returns them as a
 * failed response.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using RalsaZo.Common;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Library;
using RalsaZo.Models.Person;
using RalsaZo.Models.Purchase;
using RalsaZo.Utils;
using RalsaZo.Business.Purchase;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        /// <summary>
        /// Consulta uma nfe ou cte por danfe
        /// </summary>
        /// <param name="invoiceDanfe">Danfe da nota</param>
        public ResponseInvoiceIssuer InvoiceManifestConsultDanfe(string invoiceDanfe)
        {
            // Finds the first child whose local name matches, ignoring namespace; a missing
            // element or an empty value gives DateTime.Today instead of a conversion error.
            Func<IEnumerable<XElement>, string, DateTime> xeleDate = (elements, name) =>
               elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ?
                   DateTime.Today : Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);

            // Same local-name lookup, returning the element text, or an empty string when no
            // element matches.
            Func<IEnumerable<XElement>, string, string> xeleText = (elements, name) =>
               elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? ""
                   : elements.FirstOrDefault(x => x.Name.LocalName == name).Value;

            ResponseInvoiceIssuer responseSend = new ResponseInvoiceIssuer();
            try
            {
                // GetFull supplies the CNPJ, the billing-address IBGE codes and the NF-e
                // certificate used both in the request and to build the client.
                var company = new CompanyDataAccess(installAttributes, logger).GetFull();

                // Lookup by access key: NSU and fromNSU are left null. The CNPJ is stripped of
                // punctuation and passed through FormatMaxLength(14, true), and spaces are removed
                // from the key, so a key pasted with grouping spaces is still sent as one string.
                Consult consult = new Consult()
                {
                    InvoiceModel = InvoiceModelEnum.ManifestoDestinatario,
                    Cnpj = company.CNPJ.RemoveSpecialCharacters().FormatMaxLength(14, true),
                    CityCode = company.BillingAddress.CityIbgeCode,
                    StateCode = company.BillingAddress.StateIbgeCode,
                    Danfe = StringTools.RemoveSpaces(invoiceDanfe),
                    NSU = null,
                    fromNSU = null
                };

                // A new client is built for each call from the certificate name and password, the
                // install token and the user token chosen for the manifest model.
                responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                                   company.CertificateNfePassword,
                                                    installAttributes.Token,
                                                    GetUserToken(consult.InvoiceModel),
                                                    logger).Consult(consult, installAttributes);

                // Any message from GetInvoiceIssuerErrorMessage stops the method before anything
                // is saved; the catch below logs it and rethrows.
                string error = GetInvoiceIssuerErrorMessage(responseSend);
                if (!string.IsNullOrEmpty(error))
                {
                    throw new InvalidOperationException(error);
                }

                var listManifests = new List<InvoiceManifest>();

                // Only payloads that contain resNFe or nfeProc are kept, and other XMLs are
                // skipped. Each kept payload is stored by SaveConsultXML, and the manifest it
                // returns is added to the result.
                foreach (string consultXml in responseSend.InvoiceConsultXmls.Where(x => x.Contains("resNFe") || x.Contains("nfeProc")))
                {
                    var invoiceManifest = new InvoiceBusiness(installAttributes, logger).SaveConsultXML(consultXml);
                    listManifests.Add(invoiceManifest);
                }

                // Builds a new response. Line breaks are removed from the service description,
                // which then fills both description and the single error entry. Protocol and code
                // are copied from the service response, and both danfe fields are blank.
                return new ResponseInvoiceIssuer
                {
                    InvoiceManifestList = listManifests,
                    success = responseSend.success,
                    errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = responseSend.description.Replace("\n", "").Replace("\r", "") } },
                    protocol = responseSend.protocol,
                    code = responseSend.code,
                    danfe = string.Empty,
                    danfeUrl = string.Empty,
                    description = $"{responseSend.description.Replace("\n", "").Replace("\r", "")}"
                };

            }
            catch (Exception err)
            {
                // Logs the short and the full exception message and saves the log, then rethrows
                // with throw; so the original stack trace stays intact.
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {err.Message}", $"Exception: {err.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }

        /// <summary>
        /// Busca as NFe no serviço da nuvem fiscal, salva no banco e retorna os xmls de InvoiceManifest
        /// </summary>
        /// <param name="company">Objeto Company full</param>
        /// <param name="consult">Consulta para nuvem fiscal</param>
        /// <param name="fromNSU">É possível passar a partir de qual NSU buscar as NFes</param>
        private List<InvoiceManifest> consultInvoiceManifest(ref ResponseInvoiceIssuer responseSend, Company company, Consult consult, long? fromNSU = null)
        {
            // Collects manifests from every response returned by the loop below.
            var listManifests = new List<InvoiceManifest>();
            string nsu = "";
            string nsuMax = "";

            // Loop flag. It is cleared only when the NSU returned equals nsuMax as text.
            var attempts = true;

            while (attempts)
            {
                // With a starting NSU the query runs in fromNSU mode: Danfe and NSU are cleared on
                // every pass, and fromNSU is sent as 15 zero-padded digits, e.g. 1234 becomes
                // 000000000001234.
                if (fromNSU != null)
                {
                    consult.Danfe = null;
                    consult.NSU = null;
                    consult.fromNSU = fromNSU != null ? ((long)fromNSU).ToString("D15") : null;
                }

                // responseSend is a ref parameter, so each pass overwrites the caller's variable;
                // after return it holds the response from the last pass.
                responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                               company.CertificateNfePassword,
                                                installAttributes.Token,
                                                GetUserToken(consult.InvoiceModel),
                                                logger).Consult(consult, installAttributes);

                // An error on any pass throws at once. Manifests already saved by earlier passes
                // stay saved, and nsuMax is not persisted.
                string error = GetInvoiceIssuerErrorMessage(responseSend);
                if (!string.IsNullOrEmpty(error))
                {
                    throw new InvalidOperationException(error);
                }

                // The returned NSU is formatted to 15 digits so it can be compared with nsuMax as
                // text; e.g. 42 becomes 000000000000042, and the loop ends only if nsuMax is that
                // exact string.
                nsu = responseSend.nsu.ToString("D15");
                nsuMax = responseSend.nsuMax;
                // Without fromNSU the next request continues from the NSU just returned. With
                // fromNSU this value is cleared again at the top of the loop.
                consult.NSU = nsu;

                foreach (string consultXml in responseSend.InvoiceConsultXmls.Where(x => x.Contains("resNFe") || x.Contains("nfeProc")))
                {
                    var invoiceManifest = new InvoiceBusiness(installAttributes, logger).SaveConsultXML(consultXml);
                    listManifests.Add(invoiceManifest);
                }

                // Stops once the NSU read equals the maximum. Otherwise, in fromNSU mode, the
                // start moves up by one for the next request; without fromNSU it continues from
                // consult.NSU.
                if (nsu == nsuMax)
                {
                    attempts = false;
                }
                else if (fromNSU != null)
                {
                    fromNSU++;
                }
            }

            // Persists the last nsuMax through NsuMaxInsertUpdate. Nothing is written when it is
            // null or empty.
            if (!string.IsNullOrEmpty(nsuMax))
            {
                new PersonAttributeDataAccess(installAttributes, logger).NsuMaxInsertUpdate(nsuMax);
            }

            return listManifests;
        }

        /// <summary>
        /// Converte um xml de InvoiceManifest para PurchaseOrder
        /// </summary>
        public PurchaseOrder ImportInvoiceManifestToPurchaseOrder(InvoiceManifest invoiceManifest)
        {
            // Same local-name lookups as in InvoiceManifestConsultDanfe: the date one falls back
            // to DateTime.Today and the text one to an empty string.
            Func<IEnumerable<XElement>, string, DateTime> xeleDate = (elements, name) =>
                elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ?
                    DateTime.Today : Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);

            Func<IEnumerable<XElement>, string, string> xeleText = (elements, name) =>
                elements.FirstOrDefault(x => x.Name.LocalName == name) == null ? ""
                    : elements.FirstOrDefault(x => x.Name.LocalName == name).Value;




            ResponseInvoiceIssuer responseSend = new ResponseInvoiceIssuer();
            try
            {
                var company = new CompanyDataAccess(installAttributes, logger).GetFull();

                // Queries the service by the manifest's own access key. The NSU fields are not set
                // here.
                Consult consult = new Consult()
                {
                    InvoiceModel = InvoiceModelEnum.ManifestoDestinatario,
                    Cnpj = company.CNPJ.RemoveSpecialCharacters().FormatMaxLength(14, true),
                    CityCode = company.BillingAddress.CityIbgeCode,
                    StateCode = company.BillingAddress.StateIbgeCode,
                    Danfe = invoiceManifest.Danfe,
                };

                responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                               company.CertificateNfePassword,
                                                installAttributes.Token,
                                               GetUserToken(consult.InvoiceModel),
                                               logger).Consult(consult, installAttributes);

                string error = GetInvoiceIssuerErrorMessage(responseSend);
                if (!string.IsNullOrEmpty(error))
                {
                    throw new InvalidOperationException(error);
                }

                // Starts as an empty order, so the caller gets a PurchaseOrder with IsImported
                // unset when no nfeProc XML comes back.
                var po = new PurchaseOrder();
                // Only full nfeProc documents are imported. If several are returned, each one is
                // imported in turn and the last becomes the result.
                foreach (string consultXml in responseSend.InvoiceConsultXmls.Where(x => x.Contains("nfeProc")))
                {
                    try
                    {
                        // ImportPurchaseOrder builds the order from the XML; IsImported is then
                        // set on the order before it is returned.
                        po = new PurchaseOrderBusiness(installAttributes, logger).ImportPurchaseOrder(invoiceXML: consultXml);
                        po.IsImported = true;
                    }
                    catch (Exception err)
                    {
                        // This inner handler logs and rethrows, and the outer handler below logs
                        // the same exception again before rethrowing it.
                        debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {err.Message}", $"Exception: {err.GetFullExceptionMessage()}", 0);
                        debugLog.SaveLog("ZenvoVo");
                        throw;
                    }
                }

                return po;

            }
            catch (Exception err)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {err.Message}", $"Exception: {err.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }

        /// <summary>
        /// Envia manifestação do destinatário.
        /// </summary>
        /// <param name="invoiceManifest">Invoice manifest</param>
        public ResponseInvoiceIssuer SendInvoiceManifest(InvoiceManifest invoiceManifest)
        {

            try
            {
                debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoiceManifest.InvoiceModel} / justification={invoiceManifest.Justification}");
                // GetCompany supplies the certificate for the client. The CNPJ in the event comes
                // from the GetFull record loaded further down.
                var company = GetCompany();

                // Maps ManifestTypeID 1 to 4 to event type codes. Any other ID, including 0, keeps
                // the default 210210, the same code as ID 2.
                int type = 210210;
                switch (invoiceManifest.ManifestTypeID)
                {
                    case 1: type = 210200; break;
                    case 2: type = 210210; break;
                    case 3: type = 210220; break;
                    case 4: type = 210240; break;
                }

                // StateUf is derived from StateCode and written back onto the manifest before it
                // is saved: 12 gives AC; 11, 13, 14, 50 and 51 give AM; any other code gives SP.
                if (invoiceManifest.StateCode == 12)
                {
                    invoiceManifest.StateUf = "AC";
                }
                else if (invoiceManifest.StateCode == 11
                    || invoiceManifest.StateCode == 13
                    || invoiceManifest.StateCode == 14
                    || invoiceManifest.StateCode == 50
                    || invoiceManifest.StateCode == 51)
                {
                    invoiceManifest.StateUf = "AM";
                }
                else
                {
                    invoiceManifest.StateUf = "SP";
                }

                Company companyFull = new CompanyDataAccess(installAttributes, logger).GetFull();


                // One timestamp is taken so the event, LastManifestDate and the saved event status
                // all carry the same instant.
                DateTime eventDate = installAttributes.GetNow();

                // Sequence and Protocol come from the manifest, and Type is the mapped event code.
                // A justification, if present, is cut to 4900 characters, its line breaks become
                // spaces, special characters other than :.,;$/- are removed, and it is trimmed. A
                // fixed label is then put in front, so the final text can be longer than 4900
                // characters.
                var incident = new Incident()
                {
                    InstallID = installAttributes.ClientId,
                    StateCode = 91, //91 - Ambiente nacional
                    StateUf = invoiceManifest.StateUf,
                    InvoiceModel = invoiceManifest.InvoiceModel,
                    CityCode = invoiceManifest.CityCode,
                    Cnpj = companyFull.CNPJ.RemoveSpecialCharacters().FormatMaxLength(14, true),
                    Danfe = invoiceManifest.Danfe,
                    EventDate = eventDate,
                    Sequence = invoiceManifest.CurrentManifestSequence,
                    Protocol = invoiceManifest.Protocol,
                    Type = type,
                    Justification = string.IsNullOrEmpty(invoiceManifest.Justification) ? string.Empty : "Manifesto do Destinatário: " + invoiceManifest.Justification.FormatMaxLength(4900, true).RemovePageBreak(" ").RemoveSpecialCharacters(false, true, false, false, ":.,;$/-").Trim()
                };

                // The user token is chosen by casting the manifest's InvoiceModel to
                // InvoiceModelEnum.
                var responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                                     company.CertificateNfePassword,
                                                     installAttributes.Token,
                                                     GetUserToken((InvoiceModelEnum)invoiceManifest.InvoiceModel),
                                                     logger)
                                                     .EventManifest(incident);

                // Errors listed by the service are joined one per line and thrown before any save,
                // so the stored manifest keeps its earlier status and date.
                if (responseSend.errors != null && responseSend.errors.Count > 0)
                {
                    StringBuilder err = new StringBuilder();
                    responseSend.errors.ForEach(x => err.AppendLine(x.message));
                    throw new InvalidOperationException(err.ToString());
                }

                var invoiceDAO = new InvoiceDataAccess(installAttributes, logger);
                var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
                // Set before the success check, so both the error save and the success save record
                // the attempt date.
                invoiceManifest.LastManifestDate = incident.EventDate;

                // A response without errors can still report failure. The manifest is saved with
                // an error status and the event status is recorded before the throw, so the
                // failure is stored even though the caller gets an exception.
                if (!responseSend.success)
                {
                    invoiceManifest.Status = "Manifesto com Erro";
                    invoiceBusiness.SaveManifest(invoiceManifest);
                    SaveEventManifestStatus(invoiceManifest, responseSend, eventDate);
                    throw new InvalidOperationException(responseSend.description ?? "Erro durante a manifestação do destinatário!");
                }

                // On success the status is set and the manifest and event status are saved in the
                // same order as on the error path.
                invoiceManifest.Status = "Manifestada";
                invoiceBusiness.SaveManifest(invoiceManifest);
                SaveEventManifestStatus(invoiceManifest, responseSend, eventDate);

                debugLog.SaveLog("ZenvoVo");

                return responseSend;
            }
            catch (Exception err)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {err.Message}", $"Exception: {err.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }

        /// <summary>
        /// Gera XML de NFe (55) ou NFCe (65) na nuvem fiscal
        /// </summary>
        /// <param name="invoice">Invoice</param>
        /// <param name="application">Opcional caso necessario diferenciar a aplicação</param>
        public ResponseInvoiceIssuer GenerateXmlInvoiceIssuer(Invoice invoice, ApplicationEnum application = ApplicationEnum.RalsaZo)
        {
            debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

            try
            {
                var company = GetCompany();
                // Only the NFCe model gets the QR code CSC token and its ID from the company.
                if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
                {
                    invoice.QRCodeTokenCsc = company.QRCodeNfceTokenCsc;
                    invoice.QRCodeTokenID = company.QRCodeNfceTokenID;
                }

                // Loads the whole tax matrix with List(null). When IdTaxRegime is 4 it is narrowed
                // to rows of that regime; for any other regime every row is passed on.
                invoice.taxMatrix = new RalsaZo.DataAccess.Tax.TaxCalcDataAccess(installAttributes, logger).List(null);
                if (company.IdTaxRegime == 4)
                {
                    invoice.taxMatrix = invoice.taxMatrix.Where(x => x.TaxRegimeID == company.IdTaxRegime).ToList();
                }

                // Copies the install's configured time zone onto the invoice before the XML is
                // built.
                invoice.ConfiguredTimeZone = installAttributes.ConfiguredTimeZone;

                var responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                                     company.CertificateNfePassword,
                                                     installAttributes.Token,
                                                     GetUserToken((InvoiceModelEnum)invoice.InvoiceModel),
                                                     logger).GenerateXml(invoice, installAttributes, true);

                // On success, the request XML and SentXmlUrl replace the invoice fields only when
                // they are non-empty, and the invoice is then saved. On failure nothing is saved
                // and the service response is returned unchanged.
                if (responseSend.success)
                {
                    if (!string.IsNullOrEmpty(responseSend?.file?.request?.xml ?? string.Empty))
                    {
                        invoice.Xml = responseSend.file.request.xml;
                    }

                    if (!string.IsNullOrEmpty(responseSend?.SentXmlUrl ?? string.Empty))
                    {
                        invoice.XmlUrl = responseSend.SentXmlUrl;
                    }

                    new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);
                }

                return responseSend;
            }
            catch (Exception err)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {err.Message}", $"Exception: {err.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }

        /// <summary>
        /// Cancels an invoice and reports the result without throwing: any exception is logged and
        /// returned as a failed response with invoiceId 0 and no number or protocol.
        /// </summary>
        public ResponseInvoiceIssuer CancelInvoiceIssuer(Invoice invoice)
        {

            // Evita requests duplicados
            if (!CheckAndSetSafetyCache("Cancel", invoice.InvoiceID) && !Debugger.IsAttached)
            {
                // Reached when CheckAndSetSafetyCache returns false for the key Cancel and this
                // InvoiceID while no debugger is attached. The service is not called, and the
                // response sets isDuplicateRequest with success false.
                return new ResponseInvoiceIssuer
                {
                    isDuplicateRequest = true,
                    success = false,
                    errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = "Chamada duplicada. Aguarde o retorno da primeira requisição" } }
                };
            }

            try
            {
                debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");
                var company = GetCompany();

                ResponseInvoiceIssuer responseSend = new ResponseInvoiceIssuer();
                // An invoice in contingency that already has a cancel XML resends that stored XML
                // through Contingency, placing it in invoice.Xml. Any other invoice takes the
                // regular cancel request.
                if (invoice.ContingencyDate != null && !string.IsNullOrEmpty(invoice.CancelXml))
                {
                    invoice.Xml = invoice.CancelXml;
                    responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                                     company.CertificateNfePassword,
                                                     installAttributes.Token,
                                                     GetUserToken((InvoiceModelEnum)invoice.InvoiceModel),
                                                     logger).Contingency(invoice, 5);
                }
                else
                {
                    // For a rural producer the company's CPF replaces the CNPJ on the invoice's
                    // company before the cancel is sent.
                    if (company.RuralProducer)
                    {
                        invoice.Company.Cnpj = company.CPF;
                    }

                    // This path also passes InHomologation and null to the client, which
                    // CancelAndInquireInvoiceIssuer does not do.
                    responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                                     company.CertificateNfePassword,
                                                     installAttributes.Token,
                                                     GetUserToken((InvoiceModelEnum)invoice.InvoiceModel),
                                                     logger,
                                                     invoice.InHomologation, null).Cancel(invoice);
                }

                // Reported errors are joined and thrown; the catch below turns them into a failed
                // response.
                if (responseSend.errors != null && responseSend.errors.Count > 0)
                {
                    StringBuilder err = new StringBuilder();
                    responseSend.errors.ForEach(x => err.AppendLine(x.message));
                    throw new InvalidOperationException(err.ToString());
                }

                // These steps run whether or not success is true: the cancel status is saved, and
                // the request XML, SentXmlUrl, protocol and response XML are copied onto the
                // invoice.
                SaveCancelStatus(invoice.InvoiceID, responseSend);
                invoice.CancelXml = responseSend.file.request.xml;
                invoice.CancelXmlUrl = responseSend.SentXmlUrl;
                invoice.CancelProtocol = responseSend.protocol;
                invoice.CancelProtocolXml = responseSend.file.response.xml;

                // The cancel document is generated and stored by GenerateAndSaveInvoiceInS3 only
                // when a protocol XML came back.
                if (!string.IsNullOrEmpty(invoice.CancelProtocolXml))
                {
                    GenerateAndSaveInvoiceInS3(invoice, xmlType: "Cancel");
                }

                debugLog.Write(MethodBase.GetCurrentMethod(), $"success={responseSend.success} / protocol={responseSend.protocol} / codigoRetorno={responseSend.code} / mensagemRetorno={responseSend.description}");
                debugLog.SaveLog("ZenvoVo");

                // Runs only after a successful cancel. The email goes out when SendEmailNfe is 1
                // and Email, or FiscalRecipientEmail when Email is null, is non-empty; an empty
                // Email does not fall back. SendInvoiceToPartners runs in either case.
                if (responseSend.success)
                {
                    if (company.SendEmailNfe == 1)
                    {
                        //Verifica se tem destinatário 
                        if (!string.IsNullOrEmpty(invoice.PersonInvoice.Email ?? invoice.PersonInvoice.FiscalRecipientEmail))
                        {
                            SendConfirmationEmail(invoice, EmailTypeEnum.Cancel, "", company);
                        }
                    }
                    SendInvoiceToPartners(invoice.InvoiceID);
                }

                // On failure the service description becomes the single error. The invoice id,
                // number and protocol are returned as they are.
                return new ResponseInvoiceIssuer { success = responseSend.success, errors = responseSend.success ? null : new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = responseSend.description } }, invoiceId = invoice.InvoiceID, invoiceNumber = invoice.InvoiceNumber, protocol = responseSend.protocol };
            }
            catch (Exception err)
            {
                // Unlike the other methods, the exception is not rethrown: its message becomes the
                // only error in a failed response.
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {err.Message}", $"Exception: {err.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("ZenvoVo");
                List<ResponseInvoiceIssuer.Error> listRes = new List<ResponseInvoiceIssuer.Error>();
                listRes.Add(new ResponseInvoiceIssuer.Error { message = err.Message });
                return new ResponseInvoiceIssuer { success = false, errors = listRes, invoiceId = 0, invoiceNumber = null, protocol = null };
            }
        }

        /// <summary>
        /// Cancela uma nota fiscal e atualiza os status internos
        /// </summary>
        public ResponseInvoiceIssuer CancelAndInquireInvoiceIssuer(Invoice invoice)
        {
            // Evita requests duplicados
            if (!CheckAndSetSafetyCache("Cancel", invoice.InvoiceID) && !Debugger.IsAttached)
            {
                // Uses the same Cancel key and InvoiceID as CancelInvoiceIssuer, so both methods
                // go through the same guard entry for a given invoice.
                return new ResponseInvoiceIssuer
                {
                    isDuplicateRequest = true,
                    success = false,
                    errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = "Chamada duplicada. Aguarde o retorno da primeira requisição" } }
                };
            }

            try
            {
                debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");
                var company = GetCompany();

                ResponseInvoiceIssuer responseSend = new ResponseInvoiceIssuer();
                // Same contingency branch as CancelInvoiceIssuer. The regular branch below neither
                // swaps in the CPF for rural producers nor passes InHomologation.
                if (invoice.ContingencyDate != null && !string.IsNullOrEmpty(invoice.CancelXml))
                {
                    invoice.Xml = invoice.CancelXml;
                    responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                                     company.CertificateNfePassword,
                                                     installAttributes.Token,
                                                     GetUserToken((InvoiceModelEnum)invoice.InvoiceModel),
                                                     logger).Contingency(invoice, 5);
                }
                else
                {
                    responseSend = new Utils.InvoiceIssuer(company.CertificateNfeName,
                                                     company.CertificateNfePassword,
                                                     installAttributes.Token,
                                                     GetUserToken((InvoiceModelEnum)invoice.InvoiceModel),
                                                     logger).Cancel(invoice);
                }

                if (responseSend.errors != null && responseSend.errors.Count > 0)
                {
                    StringBuilder err = new StringBuilder();
                    responseSend.errors.ForEach(x => err.AppendLine(x.message));
                    throw new InvalidOperationException(err.ToString());
                }

                // GenerateCancelInvoiceControl may return null. Any entries it returns are
                // appended to the invoice's existing InvoiceControl list.
                List<InvoiceControl> listInvoiceControl = GenerateCancelInvoiceControl(invoice, responseSend);
                if (listInvoiceControl != null)
                {
                    invoice.InvoiceControl.AddRange(listInvoiceControl);
                }

                // Here the cancel fields are set on the invoice object rather than saved through
                // SaveCancelStatus. CancelDate is set even on failure, CancelXml is read with null
                // checks, and CancelProtocol stays empty unless the cancel succeeded.
                invoice.CancelDate = installAttributes.GetNow();
                invoice.Canceled = responseSend.success;
                invoice.CancelXml = responseSend.file?.request?.xml;
                invoice.CancelProtocol = responseSend.success ? responseSend.protocol : string.Empty;

                debugLog.Write(MethodBase.GetCurrentMethod(), $"success={responseSend.success} / protocol={responseSend.protocol} / codigoRetorno={responseSend.code} / mensagemRetorno={responseSend.description}");
                debugLog.SaveLog("ZenvoVo");
                if (responseSend.success)
                {
                    if (company.SendEmailNfe == 1)
                    {
                        //Verifica se tem destinatário 
                        if (!string.IsNullOrEmpty(invoice.PersonInvoice.Email ?? invoice.PersonInvoice.FiscalRecipientEmail))
                        {
                            SendConfirmationEmail(invoice, EmailTypeEnum.Cancel, "", company);
                        }
                    }
                    SendInvoiceToPartners(invoice.InvoiceID);
                }

                // Returns the updated invoice object in the response. Description and the single
                // error are filled only when the cancel failed.
                return new ResponseInvoiceIssuer { success = responseSend.success, errors = responseSend.success ? null : new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = responseSend.description } }, description = !responseSend.success ? responseSend.description : null, invoiceId = invoice.InvoiceID, invoiceNumber = invoice.InvoiceNumber, protocol = responseSend.protocol, invoice = invoice };
            }
            catch (Exception err)
            {
                // Unlike CancelInvoiceIssuer, the exception is rethrown after logging, so callers
                // must handle it.
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {err.Message}", $"Exception: {err.GetFullExceptionMessage()}", 0);
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }
    }
}
