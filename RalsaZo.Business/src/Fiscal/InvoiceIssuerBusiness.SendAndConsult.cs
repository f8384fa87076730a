/*
 * Sends invoices through Utils.InvoiceIssuer and pulls NF-e documents addressed to the company
 * from it, as part of InvoiceIssuerBusiness. SendInvoiceIssuer fills in company and install data
 * on the invoice, sends it, and saves the invoice and its send status. When the send succeeds it
 * also inquires the result, records the protocol and DANFE, stores the issued document, emails the
 * customer and notifies partners, then merges both responses into one result.
 * ConsultInvoiceForImport queries from NSU zero, unpacks each access key, links documents to
 * stored invoices and splits them into summaries to confirm and full documents to import.
 * InvoiceManifestConsult builds the same kind of query from the stored last NSU and hands it to
 * consultInvoiceManifest; the three sending and consulting methods log any exception through
 * debugLog, save the log and rethrow it.
 */
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Exceptions;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Models.TEF;
using RalsaZo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        /// <summary>
        /// Returns success only when both the send and the follow-up inquire succeed. A send error
        /// is thrown as InvalidOperationException, while an inquire error comes back as a failed
        /// response that still carries the invoice ID; application is passed through to
        /// SaveSendStatus and SaveInquireStatus.
        /// </summary>
        public ResponseInvoiceIssuer SendInvoiceIssuer(Invoice invoice, ApplicationEnum application = ApplicationEnum.Administrador)
        {


            // The guard is always called first because of the short-circuit, so it records the
            // "Send" key for this InvoiceID even under a debugger. When it reports false and no
            // debugger is attached, the call ends here with isDuplicateRequest set and nothing is
            // sent.
            if (!CheckAndSetSafetyCache("Send", invoice.InvoiceID) && !System.Diagnostics.Debugger.IsAttached)
            {
                return new ResponseInvoiceIssuer
                {
                    isDuplicateRequest = true,
                    success = false,
                    errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = "Chamada duplicada. Aguarde o retorno da primeira requisição" } }
                };
            }

            // danfeValue and danfeURLValue stay empty unless the inquire returns a DANFE, so a
            // failed send or an inquire-error response carries an empty danfe.
            var danfeValue = string.Empty;
            var danfeURLValue = string.Empty;
            var responseInvoiceIssuer = new ResponseInvoiceIssuer();

            debugLog.WriteMethodCall(MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

            try
            {
                var company = GetCompany();

                #region "Define QrCode Data"
                // Only NFC-e invoices receive the company's QR code CSC token and token ID; other
                // models keep whatever values they already had.
                if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
                {
                    invoice.QRCodeTokenCsc = company.QRCodeNfceTokenCsc;
                    invoice.QRCodeTokenID = company.QRCodeNfceTokenID;
                }
                #endregion

                #region "Define Special Regime and Transaction Nature"
                // For the NFSe_Api_POA model the special tax regime and the transaction nature are
                // recomputed from the billing city through SetME and SetTransactionNature before
                // sending.
                if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe_Api_POA)
                {
                    invoice.NfseSpecialTaxRegime = SetME(invoice);
                    invoice.TransactionNatureID = SetTransactionNature(invoice);
                }
                #endregion

                #region "Get Tax Matrix"
                // The full tax matrix is loaded; under Simples Nacional it is narrowed to the rows
                // whose TaxRegimeID matches the company's regime, and under other regimes it is
                // left unfiltered.
                invoice.taxMatrix = new TaxCalcDataAccess(installAttributes, logger).List();
                if (company.IdTaxRegime == (int)EnumTaxRegime.SimplesNacional)
                {
                    invoice.taxMatrix = invoice.taxMatrix.Where(x => x.TaxRegimeID == company.IdTaxRegime).ToList();
                }
                #endregion

                #region "Get ConfiguredTimeZone from Install Attributes"
                invoice.ConfiguredTimeZone = installAttributes.ConfiguredTimeZone;
                #endregion

                #region "Call Manager"
                // The issuer is built from the company's NF-e certificate and password, the
                // install token and the user token chosen for the invoice model; a second instance
                // with the same arguments is created later for the inquire.
                var invoiceIssuer = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger);
                responseInvoiceIssuer = invoiceIssuer.Send(invoice, installAttributes);

                // A non-empty message from GetInvoiceIssuerErrorMessage is treated as a send
                // failure, whatever the success flag says.
                var invoiceIssuerSendErrorMessage = GetInvoiceIssuerErrorMessage(responseInvoiceIssuer);

                // This handles an NFSe_Api_POA rejection whose message contains both markers. The
                // text from the first marker up to the second is cut out and its numeric
                // characters become the invoice number, so "RPS ja convertido na NFSe 512. RPS nao
                // sera processado" gives 512. That number is then inquired instead of failing the
                // send.
                if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe_Api_POA
                    && !string.IsNullOrEmpty(invoiceIssuerSendErrorMessage)
                    && invoiceIssuerSendErrorMessage.IndexOf("RPS ja convertido na NFSe") >= 0
                    && invoiceIssuerSendErrorMessage.IndexOf("RPS nao sera processado") >= 0)
                {
                    var txt = invoiceIssuerSendErrorMessage.Substring(
                        invoiceIssuerSendErrorMessage.IndexOf("RPS ja convertido na NFSe"),
                        invoiceIssuerSendErrorMessage.IndexOf("RPS nao sera processado") - invoiceIssuerSendErrorMessage.IndexOf("RPS ja convertido na NFSe")
                    );

                    var number = Text.GetNumericCharacters(txt);


                    // long.Parse throws when no digits were found, and the catch block below logs
                    // the exception and rethrows it.
                    invoice.InvoiceNumber = long.Parse(number);
                    // The inquire response replaces the send response, and the error message is
                    // recomputed from it, so a successful inquire clears the earlier rejection.
                    responseInvoiceIssuer = invoiceIssuer.Inquire(invoice);
                    invoiceIssuerSendErrorMessage = GetInvoiceIssuerErrorMessage(responseInvoiceIssuer);
                }

                if (!string.IsNullOrEmpty(invoiceIssuerSendErrorMessage))
                {
                    // Code E160 gets an extra hint about service codes and the tax matrix appended
                    // to the message; any other code throws the bare message.
                    if (string.Equals(responseInvoiceIssuer.code, "E160"))
                    {
                        throw new InvalidOperationException($"{invoiceIssuerSendErrorMessage}.\r\n Verifique os códigos de serviço e sua matriz fiscal.\n Essas informações podem ser obtidas nos documentos de abertura da sua empresa, ou junto ao seu contador");
                    }

                    throw new InvalidOperationException(invoiceIssuerSendErrorMessage);
                }
                // The invoice's items are replaced by the items the issuer returned, or by null
                // when the response holds no invoice.
                invoice.Items = responseInvoiceIssuer.invoice?.Items;
                UpdateInvoiceNumber(invoice, responseInvoiceIssuer.invoiceNumber);

                // The invoice is saved after its number is updated but before Xml, QRCode and
                // Protocol are copied onto it from the send response.
                new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);

                invoice.Xml = responseInvoiceIssuer.file?.request?.xml;
                invoice.QRCode = responseInvoiceIssuer.qrcode;
                invoice.Protocol = responseInvoiceIssuer.protocol;
                // The list is created when it is null so the send and inquire statuses can be
                // added without a null check.
                if (invoice.InvoiceControl == null)
                {
                    invoice.InvoiceControl = new List<InvoiceControl>();
                }
                // SaveSendStatus may return null, and only a non-null status is attached to the
                // invoice.
                var statusSend = SaveSendStatus(invoice, responseInvoiceIssuer, application);
                if (statusSend != null)
                {
                    invoice.InvoiceControl.Add(statusSend);
                }
                #endregion

                #region "Inquire"
                // When the send was not successful, this empty response keeps success false and
                // null fields, so the combined result fails and falls back to the send's
                // description, protocol and code.
                var response = new ResponseInvoiceIssuer();
                if (responseInvoiceIssuer.success)
                {
                    #region "Has signature"
                    // White-label installs always issue on their own; any other install does so
                    // only while the PersonalIssuerInvoice signature has not expired.
                    invoice.IsOwnIssuer = false;
                    if (installAttributes.IsWhiteLabel)
                    {
                        invoice.IsOwnIssuer = true;
                    }
                    else
                    {
                        invoice.IsOwnIssuer = hasSignature(RalsaZo.Models.UpStore.UpStoreEnum.PersonalIssuerInvoice);
                    }
                    #endregion

                    invoice.Xml = responseInvoiceIssuer.file?.request?.xml;
                    // For NFSe_Api_POA the response XML of the send replaces the request XML
                    // before the inquire runs.
                    if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe_Api_POA)
                    {
                        invoice.Xml = responseInvoiceIssuer.file.response.xml;
                    }

                    response = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger).Inquire(invoice);

                    // The invoice number and the tax message from the inquire are applied only
                    // when the inquire succeeded.
                    if (response.success)
                    {
                        UpdateInvoiceNumber(invoice, response.invoiceNumber);
                        UpdateAdditionalInformationTax(invoice, response.taxMessage);
                    }
                    // The inquire status is saved before the error check below, but it is attached
                    // to InvoiceControl only when that check passes.
                    var inquireStatus = SaveInquireStatus(invoice, invoice.QRCode, response, application, true);
                    #endregion

                    #region "Inquire Error"
                    var inquireErrorMessage = GetInvoiceIssuerErrorMessage(response);
                    if (!string.IsNullOrEmpty(inquireErrorMessage))
                    {
                        // This early return skips the protocol update, the DANFE, storage, email
                        // and partner steps. inquireProblem takes response.success, contingency is
                        // forced to false, and danfe is still empty at this point.
                        return new ResponseInvoiceIssuer
                        {
                            success = false,
                            errors = new List<ResponseInvoiceIssuer.Error>
                            {
                                new ResponseInvoiceIssuer.Error
                                {
                                    message = inquireErrorMessage
                                }
                            },
                            invoiceId = invoice.InvoiceID,
                            protocol = responseInvoiceIssuer.protocol,
                            code = responseInvoiceIssuer.code,
                            danfe = danfeValue,
                            contingencyDate = invoice.ContingencyDate,
                            contingencyReason = invoice.ContingencyReason,
                            contingency = false,
                            inquireProblem = response.success,
                            description = response.description ?? responseInvoiceIssuer.description
                        };
                    }
                    #endregion

                    #region "Save Inquire Status"
                    if (inquireStatus != null)
                    {
                        invoice.InvoiceControl.AddRange(inquireStatus);
                    }
                    #endregion

                    #region Update invoice
                    // The protocol from the send is kept when the inquire returns none, and
                    // ProtocolXml is read from response.file.response only when response.file is
                    // present.
                    invoice.Protocol = !string.IsNullOrEmpty(response.protocol) ? response.protocol : invoice.Protocol;
                    invoice.ProtocolXml = response.file != null ? response.file.response.xml : null;
                    #endregion

                    #region "Generate DANFE"
                    // The DANFE URL is built by GetDanfeUrl only when the inquire returned a DANFE
                    // value.
                    if (!string.IsNullOrEmpty(response.danfe))
                    {
                        danfeValue = response.danfe;
                        danfeURLValue = GetDanfeUrl(invoice, danfeValue);
                    }
                    #endregion

                    // The generated document is stored through GenerateAndSaveInvoiceInS3 only
                    // when the invoice is marked as issued.
                    if (invoice.Issued)
                    {
                        GenerateAndSaveInvoiceInS3(invoice, response.danfe);
                    }

                    debugLog.Write(MethodBase.GetCurrentMethod(), $"(Send) success={response.success} / protocol={response.protocol} / codigoRetorno={response.code} / mensagemRetorno={response.description}");
                    #region "Send an email to customer"
                    // The email is sent only after a successful inquire, when the company setting
                    // is Yes and the recipient has either an email or a fiscal recipient email.
                    if (response.success)
                    {
                        if (company.SendEmailNfe == (int)ConfigurationYesNoEnum.Yes)
                        {
                            if (!string.IsNullOrEmpty(invoice.PersonInvoice.Email) || !string.IsNullOrEmpty(invoice.PersonInvoice.FiscalRecipientEmail))
                            {
                                SendConfirmationEmail(invoice, EmailTypeEnum.Send, danfeValue, company);
                            }
                        }
                        #endregion

                        debugLog.Write(MethodBase.GetCurrentMethod(), $"(Inquire) success={response.success} / protocol={response.protocol} / codigoRetorno={response.code} / mensagemRetorno={response.description}");
                        #region "Integrations"
                        // Partner integrations are notified only after a successful inquire, using
                        // the saved invoice ID.
                        SendInvoiceToPartners(invoice.InvoiceID);
                        #endregion
                    }

                    debugLog.SaveLog("ZenvoVo");
                }
                #region "Returns"
                // Inquire fields take priority and send fields are the fallback. For example, a
                // successful send with an inquire that returned no protocol reports the send's
                // protocol, while a failed send reports the send's description because the empty
                // inquire response has none.
                var returnValue = new ResponseInvoiceIssuer
                {
                    success = responseInvoiceIssuer.success && response.success,
                    errors = responseInvoiceIssuer.success && response.success ? null :
                   new List<ResponseInvoiceIssuer.Error>
                   {
                        new ResponseInvoiceIssuer.Error
                        {
                            message = response.description ?? responseInvoiceIssuer.description
                        }
                   },
                    invoiceId = invoice.InvoiceID,
                    invoice = invoice,
                    protocol = response.protocol ?? responseInvoiceIssuer.protocol,
                    code = response.code ?? responseInvoiceIssuer.code,
                    danfe = danfeValue,
                    danfeUrl = danfeURLValue,
                    description = response.description ?? responseInvoiceIssuer.description
                };
                #endregion
                return returnValue;



            }
            catch (Exception exception)
            {
                // The exception is logged with its full message and rethrown with throw;, so
                // callers keep the original stack trace.
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {exception.Message}", $"Exception: {exception.GetFullExceptionMessage()}");
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }



        //set ME for some cities with hardcode, pattern not defined
        private int SetME(Invoice invoice)
        {
            // When the regime is 5 or 6 and the billing city's IBGE code is one of the four
            // listed, the regime becomes 1. For example, regime 6 in city 4106902 gives 1, regime
            // 6 elsewhere stays 6, and regime 3 stays 3 in any city.
            int[] cityIbge = { 4316907, 4106902, 5201405, 3551009 };

            if (invoice.NfseSpecialTaxRegime is 6 or 5)
            {
                if (cityIbge.Contains(invoice.CompanyFatAddress.CityIbgeCode))
                {
                    return 1;
                }
            }
            return invoice.NfseSpecialTaxRegime;
        }

        //set transaction nature for some cities with hardcode, pattern not defined
        private int SetTransactionNature(Invoice invoice)
        {
            // When the recipient withholds ISS, the nature comes from the withholding table and
            // the city table below is not consulted.
            if (invoice.PersonInvoice.WithHoldingISS)
            {
                return (SetTransactionNatureWithHoldingISS(invoice));
            }

            // Only the two listed IBGE codes get a specific nature, 12 or 53; every other city
            // gets 1.
            switch (invoice.CompanyFatAddress.CityIbgeCode)
            {
                case 3301900:
                    return 12;

                case 4314100:
                    return 53;

                default:
                    return 1;
            }
        }

        /// <summary>
        /// Used only when ISS is withheld. Cities 4113700 and 4216602 map to 15 and 20, and every
        /// other city maps to 1.
        /// </summary>
        private int SetTransactionNatureWithHoldingISS(Invoice invoice)
        {
            switch (invoice.CompanyFatAddress.CityIbgeCode)
            {
                case 4113700:
                    return 15;

                case 4216602:
                    return 20;

                default:
                    return 1;
            }
        }

        /// <summary>
        /// Reports whether the UpStore signature of the given kind is still valid, by comparing its
        /// Expire value with the install's current time.
        /// </summary>
        public bool hasSignature(RalsaZo.Models.UpStore.UpStoreEnum signatureEnum)
        {
            var upstoreData = new UpStore.UpStoreBusiness(installAttributes, logger);
            var signature = upstoreData.UpStoreOrderGetSignature((int)signatureEnum);

            // A missing signature makes the lifted comparison false, and an expiry exactly equal
            // to now also counts as not valid.
            return signature?.Expire > installAttributes.GetNow();

        }


        /// <summary>
        /// Queries documents addressed to the company, starting from NSU zero. Summaries are saved
        /// for confirmation and full documents are returned in ImportedXmls, each marked Import =
        /// false and linked to a stored invoice when one already exists.
        /// </summary>
        public ResponseInvoiceIssuer ConsultInvoiceForImport(Models.Fiscal.InvoiceOriginEnum origin, ApplicationEnum application = ApplicationEnum.Administrador)
        {
            Func<IEnumerable<System.Xml.Linq.XElement>, string, DateTime> getDate = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ?
                    DateTime.Today :
                    Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };
            Func<IEnumerable<System.Xml.Linq.XElement>, string, string> getString = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null ?
                    "" :
                    elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            };
            var DANFE_URLValue = string.Empty;
            var DANFEValue = string.Empty;
            var ResponseInvoiceIssuers = new ResponseInvoiceIssuer();

            try
            {
                var company = new Models.Person.Company();
                var COMPANYDATA = new CompanyDataAccess(installAttributes, logger);
                company = COMPANYDATA.GetFull();


                var Consult = new Consult();
                Consult.InvoiceModel = InvoiceModelEnum.NFe;
                // The CNPJ is reduced to its characters by RemoveSpecialCharacters and then passed
                // through FormatMaxLength(14, true); the same normalized form is used to compare
                // the issuer CNPJ taken from each key.
                Consult.Cnpj = StringTools.RemoveSpecialCharacters(company.CNPJ, false, true, false, false).FormatMaxLength(14, true);
                Consult.CityCode = company.BillingAddress.CityIbgeCode;
                Consult.StateCode = company.BillingAddress.StateIbgeCode;
                // "D15" gives fifteen zeros, so the query starts from NSU zero.
                Consult.NSU = (0).ToString("D15");

                #region "Call Manager"
                ResponseInvoiceIssuers = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken(Consult.InvoiceModel), logger).Consult(Consult, installAttributes);
                #endregion

                #region "Check if success"
                // Any error message from the consult aborts the whole import with
                // InvalidOperationException, so no document is processed.
                var invoiceIssuerErrorMessage = GetInvoiceIssuerErrorMessage(ResponseInvoiceIssuers);
                if (!string.IsNullOrEmpty(invoiceIssuerErrorMessage))
                {
                    throw new InvalidOperationException(invoiceIssuerErrorMessage);
                }
                #endregion

                var invoices = new List<ImportInvoice>();
                foreach (var xml in ResponseInvoiceIssuers.InvoiceConsultXmls)
                {


                    var xDocument = new System.Xml.XmlDocument();
                    xDocument.LoadXml(xml);
                    // The access key is read from the first element whose local name is chNFe,
                    // wherever it sits and whatever its namespace. A document without one makes
                    // SelectSingleNode return null, and reading InnerXml then throws.
                    var chNfe = xDocument.SelectSingleNode("//*[local-name()='chNFe']").InnerXml;

                    #region "DANFE"
                    // The key is split at fixed offsets that reach character 44, so a shorter key
                    // throws ArgumentOutOfRangeException. Only the state code, model, series,
                    // number and issuer CNPJ are used later.
                    var stateCode = chNfe.Substring(0, 2);
                    var people = chNfe.Substring(2, 4);
                    var cnpj = chNfe.Substring(6, 14);
                    var invoiceModel = chNfe.Substring(20, 2);
                    var serie = chNfe.Substring(22, 3);
                    var invoiceNumber = chNfe.Substring(25, 9);
                    var tipoEmissao = chNfe.Substring(34, 1);
                    var dateTimeDanfe = chNfe.Substring(35, 8);
                    var dv = chNfe.Substring(43, 1);
                    #endregion
                    //Somente incluir notas emitidas por terceiros
                    if (origin != InvoiceOriginEnum.Invoice || cnpj != StringTools.RemoveSpecialCharacters(company.CNPJ, false, true, false, false).FormatMaxLength(14, true))
                    {

                        // The two-digit model from the key is mapped to the internal model number:
                        // 55 becomes 1, 65 becomes 2 and 59 becomes 4. Any other value also
                        // becomes 1.
                        switch (invoiceModel)
                        {
                            case "55":
                                invoiceModel = "1";
                                break;
                            case "65":
                                invoiceModel = "2";
                                break;
                            case "59":
                                invoiceModel = "4";
                                break;
                            default:
                                invoiceModel = "1";
                                break;
                        }

                        var invoice = new Invoice();
                        // Only full nfeProc documents carry recipient, issuer and total data;
                        // other documents, such as summaries, keep PersonInvoice null and Total at
                        // its default.
                        if (xml.Contains("nfeProc"))
                        {
                            var xdoc = System.Xml.Linq.XDocument.Parse(xml);
                            // The dest, emit and ICMSTot nodes are matched by their parent's local
                            // name. vNF is parsed with the invariant culture, so "1234.56" reads
                            // as 1234.56 whatever the server locale is.
                            var nfeValue = new
                            {
                                company = xdoc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "dest").Select(
                                    x => new
                                    {
                                        CNPJ = x.Descendants(x.Name.Namespace + "CNPJ").Select(y => y.Value).FirstOrDefault()
                                    }).FirstOrDefault(),
                                Emit = xdoc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "infNFe" && x.Name.LocalName == "emit").Select(
                                     x => new
                                     {
                                         CNPJ = x.Descendants(x.Name.Namespace + "CNPJ").Select(y => y.Value).FirstOrDefault(),
                                         xNome = x.Descendants(x.Name.Namespace + "xNome").Select(y => y.Value).FirstOrDefault()
                                     }
                                 ).FirstOrDefault(),
                                ICMSTot = xdoc.Descendants().Where(x => x.Parent != null && x.Parent.Name.LocalName == "total" && x.Name.LocalName == "ICMSTot").Select(
                                     x => new
                                     {
                                         vNF = x.Descendants(x.Name.Namespace + "vNF").Select(y => Convert.ToDouble(y.Value, System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault(),
                                     }
                                 ).FirstOrDefault()
                            };

                            // The document is skipped when the CNPJ under infNFe/dest is missing
                            // or differs from the company's own CNPJ without punctuation. This
                            // comparison uses the unpadded CNPJ, unlike the 14-digit padded one
                            // used for the key above.
                            if (!string.IsNullOrEmpty(nfeValue.company.CNPJ) && nfeValue.company.CNPJ != Text.RemoveSpecialCharacters(company.CNPJ, false, true, false, false) || string.IsNullOrEmpty(nfeValue.company.CNPJ))
                            {
                                continue;
                            }

                            // The issuer's name from the emit node becomes the counterpart's
                            // official name on the imported invoice.
                            invoice.PersonInvoice = new PersonInvoice
                            {
                                OfficialName = nfeValue.Emit.xNome
                            };

                            invoice.Total = nfeValue.ICMSTot.vNF;
                        }

                        // The whole key is kept as the Danfe value, and the state, model, series
                        // and number come from the key. The city and state abbreviation come from
                        // the company's own billing address, not from the document.
                        invoice.Danfe = chNfe;
                        invoice.StateCode = Convert.ToInt32(stateCode);
                        invoice.InvoiceModel = Convert.ToInt32(invoiceModel);
                        invoice.InvoiceSerie = serie;
                        invoice.InvoiceNumber = Convert.ToInt64(invoiceNumber);
                        invoice.CityCode = company.BillingAddress.CityIbgeCode;
                        invoice.CompanyFatAddress = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress
                        {
                            StateIbgeCode = Convert.ToInt32(stateCode),
                            CityIbgeCode = company.BillingAddress.CityIbgeCode,
                            StateUF = company.BillingAddress.State
                        };

                        // CheckExists returns 0 when no stored invoice matches. Otherwise the
                        // stored invoice replaces the one built here, and its OriginID is carried
                        // over, or 0 if Get returns null.
                        var InvoiceID = new InvoiceBusiness(installAttributes, logger).CheckExists(invoice);

                        if (InvoiceID != 0)
                        {
                            invoice = new InvoiceBusiness(installAttributes, logger).Get(InvoiceID);
                        }

                        invoices.Add(new ImportInvoice
                        {
                            InvoiceXML = xml,
                            InvoiceID = InvoiceID,
                            Invoice = invoice,
                            OriginID = invoice?.OriginID ?? 0,
                            Import = false
                        }
                        );
                    }

                }

                invoices.Where(x => x.InvoiceXML.Contains("procEventoNFe")).ToList();
                // Documents are classified by the root text they contain: resNFe summaries are the
                // ones to confirm, and nfeProc documents are the ones offered for import.
                var toConfirm = invoices.Where(x => x.InvoiceXML.Contains("resNFe")).ToList();
                var toImport = invoices.Where(x => x.InvoiceXML.Contains("nfeProc")).ToList();
                // Each summary's raw XML is stored through SaveConsultXML, and summaries are not
                // returned to the caller.
                foreach (var item in toConfirm)
                {
                    new InvoiceBusiness(installAttributes, logger).SaveConsultXML(item.InvoiceXML);
                }
                var withoutEvent = "";
                // The status text is built in pieces. For example, with 2 summaries and 0 full
                // documents it reads as the no-notes-found sentence followed by a blank line and
                // the line saying 2 notes await confirmation.
                if (toConfirm.Count() > 0)
                {
                    withoutEvent = $"\n\n{toConfirm.Count()} notas estão pendentes para confirmação da operação";
                }
                if (toImport.Count() == 0)
                {
                    withoutEvent = "Não foi encontrada nenhuma nota de compra disponível para importação." + withoutEvent;
                }
                else
                {
                    withoutEvent = $"\n\nExistem {toImport.Count()} notas disponiveis para serem importadas." + withoutEvent;
                }

                // CR and LF are stripped from the issuer description before the status text is
                // appended, so the blank lines inside the status text remain. The errors list
                // always holds one entry, even when the consult succeeded.
                return
                    new ResponseInvoiceIssuer
                    {
                        ImportedXmls = toImport,
                        success = ResponseInvoiceIssuers.success,
                        errors = new List<ResponseInvoiceIssuer.Error>
                       {
                           new ResponseInvoiceIssuer.Error
                           {
                              message = ResponseInvoiceIssuers.description.Replace("\n","").Replace("\r","")
                           }
                       },
                        protocol = ResponseInvoiceIssuers.protocol,
                        code = ResponseInvoiceIssuers.code,
                        danfe = DANFEValue,
                        danfeUrl = DANFE_URLValue,
                        description = ResponseInvoiceIssuers.description.Replace("\n", "").Replace("\r", "") + withoutEvent
                    };
            }
            catch (Exception exception)
            {
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {exception.Message}", $"Exception: {exception.GetFullExceptionMessage()}");
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }

        /// <summary>
        /// Consulta as NFe destinadas...
        /// </summary>
        public ResponseInvoiceIssuer InvoiceManifestConsult(ApplicationEnum application = ApplicationEnum.Administrador)
        {
            #region "Functions"
            Func<IEnumerable<System.Xml.Linq.XElement>, string, DateTime> getDate = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null || string.IsNullOrEmpty(elements.FirstOrDefault(x => x.Name.LocalName == name).Value) ?
                    DateTime.Today :
                    Convert.ToDateTime(elements.FirstOrDefault(x => x.Name.LocalName == name).Value);
            };
            Func<IEnumerable<System.Xml.Linq.XElement>, string, string> getString = (elements, name) =>
            {
                return elements.FirstOrDefault(x => x.Name.LocalName == name) == null ?
                    "" :
                    elements.FirstOrDefault(x => x.Name.LocalName == name).Value;
            };
            #endregion

            // responseInvoiceIssuers is filled through ref by consultInvoiceManifest, or directly
            // by Consult in the second branch, and its description and codes feed the returned
            // response.
            var responseInvoiceIssuers = new ResponseInvoiceIssuer();

            try
            {
                var company = new Models.Person.Company();
                var COMPANYDATA = new CompanyDataAccess(installAttributes, logger);
                company = COMPANYDATA.GetFull();

                var consult = new Consult();
                consult.InvoiceModel = InvoiceModelEnum.NFe;
                consult.Cnpj = StringTools.RemoveSpecialCharacters(company.CNPJ, false, true, false, false).FormatMaxLength(14, true);
                consult.CityCode = company.BillingAddress.CityIbgeCode;
                consult.StateCode = company.BillingAddress.StateIbgeCode;
                // The stored last NSU is padded to fifteen digits; for example, 42 becomes
                // "000000000000042".
                long attributeNsu = new PersonAttributeDataAccess(installAttributes, logger).NsuLastGet();
                consult.NSU = attributeNsu.ToString("D15");
                #region "Call Manager - Consulta Notas Recebidas"

                //CHAVE DE BUSCA LAST OPERATION
                var lastIssuers = new InvoiceDataAccess(installAttributes, logger).InvoiceManifestGetOldIssued(30);
                lastIssuers = null;
                List<InvoiceManifest> _consulta = new List<InvoiceManifest>();

                // In this branch consultInvoiceManifest receives null as the NSU, and it both
                // fills responseInvoiceIssuers through ref and returns the manifest list.
                if (lastIssuers == null)
                {
                    _consulta = consultInvoiceManifest(ref responseInvoiceIssuers, company, consult, null);
                }
                else
                {
                    consult.Danfe = lastIssuers.Danfe;    // CHAVE PARA ULTIMA PESQUISA

                    //CONSULTA Vai no SEFAZ
                    long lastNsu = 0;
                    // In this branch a stored NSU of zero triggers a consult with NSU cleared,
                    // whose returned nsu becomes the base. Any other stored value is used as the
                    // base directly.
                    if (0.ToString("D15") == consult.NSU)
                    {
                        consult.NSU = null;
                        responseInvoiceIssuers = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken(consult.InvoiceModel), logger).Consult(consult, installAttributes);

                        var invoiceIssuerSendErrorMessage = GetInvoiceIssuerErrorMessage(responseInvoiceIssuers);
                        if (!string.IsNullOrEmpty(invoiceIssuerSendErrorMessage))
                        {
                            throw new InvalidOperationException(invoiceIssuerSendErrorMessage);
                        }
                        lastNsu = responseInvoiceIssuers.nsu;
                    }
                    else
                    {
                        lastNsu = attributeNsu;

                    }
                    // The next NSU to ask for is one past the base; for example, a stored 41 gives
                    // 42.
                    long nsu = lastNsu + 1;
                    _consulta = consultInvoiceManifest(ref responseInvoiceIssuers, company, consult, nsu);
                }

                // The manifest list is returned together with the last consult's success flag,
                // protocol and code, and the description with CR and LF removed. The errors list
                // always holds one entry, and danfe and danfeUrl are always empty.
                return
                    new ResponseInvoiceIssuer
                    {
                        InvoiceManifestList = _consulta,
                        success = responseInvoiceIssuers.success,
                        errors = new List<ResponseInvoiceIssuer.Error>
                    {
                        new ResponseInvoiceIssuer.Error
                        {
                            message = responseInvoiceIssuers.description.Replace("\n","").Replace("\r","")
                        }
                    },
                        protocol = responseInvoiceIssuers.protocol,
                        code = responseInvoiceIssuers.code,
                        danfe = string.Empty,
                        danfeUrl = string.Empty,
                        description = responseInvoiceIssuers.description.Replace("\n", "").Replace("\r", "") + ""
                    };
                #endregion



            }
            catch (Exception exception)
            {
                // The exception is logged and the log saved before it is rethrown unchanged to the
                // caller.
                debugLog.Write(MethodBase.GetCurrentMethod(), $"Exception: {exception.Message}", $"Exception: {exception.GetFullExceptionMessage()}");
                debugLog.SaveLog("ZenvoVo");
                throw;
            }
        }
    }
}
