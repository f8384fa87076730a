/*
 * Builds the fiscal-control records and the JSON request bodies that go with issuing, inquiring,
 * cancelling, skipping numbers and correcting invoices. The two Generate methods each turn one
 * issuer response into a pair of InvoiceControl records: a request entry and a response entry
 * whose status comes from the response code. SaveInvoice persists an invoice and then either saves
 * the control records it carries or, when it has none but shows issue or cancel data, writes
 * synthetic success records through the SaveSendStatus, SaveInquireStatus and SaveCancelStatus
 * methods. Three maintenance jobs run on background tasks and return at once. The Get*Request
 * methods fill environment and address fields on the model and serialize an anonymous object with
 * JsonHelper.
 */
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using RalsaZo.Utils.ZenvoVoHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RalsaZo.Business.Configuration;
using RalsaZo.Models.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using System.Reflection;
using Amazon.S3.Model;
using System.IO.Compression;
using Invoice = RalsaZo.Models.Fiscal.Invoice;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Fiscal
{
	public partial class InvoiceIssuerBusiness
	{
		/// <summary>
		/// Returns two records in order: a "request" entry with status 161 stamped two seconds
		/// after now, then a response entry stamped three seconds after now, so the response sorts
		/// after the request when ordered by IssueDate. BeforeSaveInquireStatus is called only
		/// after both records are built.
		/// </summary>
		public List<InvoiceControl> GenerateInquireInvoiceControl(Invoice invoice, string qrCode, ResponseInvoiceIssuer response, ApplicationEnum application)
		{
            var retVal = new List<InvoiceControl>();

            var watch = System.Diagnostics.Stopwatch.StartNew();

            InvoiceControl invoiceControl = new InvoiceControl
			{
				InvoiceID = invoice.InvoiceID,
				SendStatusID = 161,
				Xml = response.file?.request?.xml,
                XmlUrl = response.SentXmlUrl,
                Receipt = "", // ESSE CAMPO NÃO EXISTE NO OBJETO RETORNADO NA CONSULTA
                LastResponse = "Pedido de consulta",
				LastResponseCode = 0,
				InstallID = installAttributes.ClientId,

				IssueDate = installAttributes.GetNow().AddSeconds(2),

                ApplicationID = (int)application
            };

            // Certificate details are copied only when the response carries them; otherwise these
            // fields stay at their defaults.
            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

			retVal.Add(invoiceControl);

            watch = System.Diagnostics.Stopwatch.StartNew();

            invoiceControl = new InvoiceControl();

            // A missing or non-numeric code becomes 666. No case matches 666, so it falls to the
            // default branch and gives status 60 even when response.success is true.
            if (!Int32.TryParse(response.code, out int resultCode))
            {
                resultCode = 666;
            }

            // Codes 101, 110 and 151 map to 62; codes 100 and 150 map to 61; 103 maps back to 161;
            // 105 maps to 59. Codes 205, 301, 302 and 303 are stored as their own status IDs.
            switch (resultCode)
            {
                #region success

                //Autorizado
                case 101:

                //Inutilizacao de Numeros Homologado
                case 110:

                //CFe-SAT - Sessão de emissão/envio de CF-e
                case 151:
                    invoiceControl.SendStatusID = 62; //SUCESSO
                    break;

                //Processado e Denegado * enviar email de cliente
                case 100:

                //CFe-SAT - CFe-SAT - Autorizado o uso do CF-e
                case 150:
                    invoiceControl.SendStatusID = 61; //enviado com sucesso mas com erro fiscal
                    break;

                #endregion

                // NECESSARIO PARA COMPATIBILIDADE COM OS MIDDLEWARES
                //Validacao do XML através do XSD = OBS: Documento Enviado ao Webservice para Validar Schema XSD
                case 103:
                    invoiceControl.SendStatusID = 161; //READY_TO_SEND
                    break;

                //ENVIO DE NFC-e NÃO TENTAR REENVIAR * PARAR DE REENVIAR PELO TIMER.
                case 105:
                    invoiceControl.SendStatusID = 59; //NÃO TENTAR REENVIAR
                    break;

                case 205:
                    invoiceControl.SendStatusID = 205;
                    break;

                #region uploadFile

                //CFe-SAT - CFe-SAT - Erro - Schema do Arquivo Inválido
                case 301:
                    invoiceControl.SendStatusID = 301;
                    break;

                //CFe-SAT - CFe-SAT - Erro - Certificado Inválido
                case 302:
                    invoiceControl.SendStatusID = 302;
                    break;

                //CFe-SAT - CFe-SAT - Erro - Assinatura Inválida
                case 303:
                    invoiceControl.SendStatusID = 303;
                    break;

                #endregion

                // Any other code gives 61 only for code 0 with success set. Example: code "0" and
                // success true gives 61, code "0" and success false gives 60, code "999" gives 60.
                default:
                    if (resultCode == 0 && response.success)
                    {
                        invoiceControl.SendStatusID = 61;
                    }
                    else
                    {
                        invoiceControl.SendStatusID = 60;
                    }
                    break;
            }

            // These fields come from the response half of the exchange, while the first record
            // holds the request XML. LastResponseCode keeps the parsed or fallback code, so a
            // non-numeric code is stored as 666.
            invoiceControl.Xml = response.file?.response?.xml;
            invoiceControl.Receipt = response.protocol;
			invoiceControl.LastResponse = response.description;
            invoiceControl.LastResponseCode = resultCode;
			invoiceControl.InstallID = installAttributes.ClientId;
			invoiceControl.IssueDate = installAttributes.GetNow().AddSeconds(3);
            invoiceControl.ApplicationID = (int)application;

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            retVal.Add(invoiceControl);

            // Runs after the records exist but before they are returned; this method does not save
            // the records itself.
            BeforeSaveInquireStatus(invoice, qrCode, response);

			return retVal;
		}

        /// <summary>
        /// Produces the same two-record pattern as the inquire flow, with ApplicationID fixed at 1
        /// and no code-to-status table.
        /// </summary>
        public List<InvoiceControl> GenerateCancelInvoiceControl(Invoice invoice, ResponseInvoiceIssuer response)
        {
            // The method reads response.file.request and response.file.response with null
            // checks. A response without a file still produces records, with no XML.
            debugLog.WriteMethodCall(System.Reflection.MethodBase.GetCurrentMethod(), string.Format("invoiceNumber={0}, InvoiceSerie={1}, InvoiceModel={2}", invoice.InvoiceNumber, invoice.InvoiceSerie, invoice.InvoiceModel));

            var retVal = new List<InvoiceControl>();

            var watch = System.Diagnostics.Stopwatch.StartNew();

            // The request entry always gets status 58 and is stamped at the current time.
            InvoiceControl invoiceControl = new InvoiceControl
            {
                InvoiceID = invoice.InvoiceID,
                SendStatusID = 58,
                Xml = response.file?.request?.xml,
                XmlUrl = response.SentXmlUrl,
                Receipt = "", // ESSE CAMPO NÃO EXISTE NO OBJETO RETORNADO NA CONSULTA
                LastResponse = "XML enviado para cancelamento",
                LastResponseCode = 0,
                InstallID = installAttributes.ClientId,

                IssueDate = installAttributes.GetNow(),

                ApplicationID = 1
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            retVal.Add(invoiceControl);

            watch = System.Diagnostics.Stopwatch.StartNew();

            // The response entry is stamped one second later. Its status depends only on
            // response.success, 62 or 183, not on the code. The code is parsed only for
            // LastResponseCode, with 666 when it is not an integer.
            invoiceControl = new InvoiceControl
            {
                InvoiceID = invoice.InvoiceID,
                SendStatusID = response.success ? 62 : 183,
                Xml = response.file?.response?.xml,
                Receipt = response.protocol,
                LastResponse = response.description,
                LastResponseCode = int.TryParse(response.code, out int resultCode) ? resultCode : 666,
                InstallID = installAttributes.ClientId,

                IssueDate = installAttributes.GetNow().AddSeconds(1),

                ApplicationID = 1
            };

            if (response.certificateInformation != null)
            {
                invoiceControl.CertificateValidity = response.certificateInformation.validityDate;
                invoiceControl.CertificateIssuer = response.certificateInformation.issuer;
                invoiceControl.CertificateType = response.certificateInformation.type;
                invoiceControl.CertificateSubject = response.certificateInformation.subject;
                invoiceControl.UseDesktop = false;
            }

            retVal.Add(invoiceControl);

            return retVal;
        }

		/// <summary>
		/// Saves the invoice first, then its control history. Any exception is logged with the
		/// method context and rethrown, so callers still see the failure.
		/// </summary>
		public void SaveInvoice(Invoice invoice)
		{
            try
            {
                // The nested InvoiceIssuerBusiness instance shares this object's installAttributes
                // and logger and is used for the stub status saves below.
                var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);

                var issuer = new InvoiceIssuerBusiness(installAttributes, logger);


                // An OriginID of 0 is replaced with Coupon before the save, so the stored invoice
                // always has a non-zero origin.
                if (invoice.OriginID == 0)
                {
                    invoice.OriginID = (int)InvoiceOriginEnum.Coupon;
                }
                invoiceBusiness.SaveInvoice(invoice);

                #region Verifica se já existem registros na tabela InvoiceControl

                // An invoice with no control records falls into this branch. If it also has no
                // issue flag, protocol, cancel flag or cancel protocol, nothing beyond the invoice
                // row is written.
                if (invoice.InvoiceControl == null || invoice.InvoiceControl.Count == 0)
                {
                    #region Pedidos antigos não possuem registro na invoiceControl, e neste caso vão cair aqui

                    // Any one of the four markers is enough. The stubs rebuild a successful send
                    // and inquire history from the XML and URL already stored on the invoice.
                    if (invoice.Issued || !string.IsNullOrEmpty(invoice.Protocol) || invoice.Canceled ||
                        !string.IsNullOrEmpty(invoice.CancelProtocol))
                    {
                        #region Gera STUB SEND RESPONSE (sucesso) do IssueFiscalDocument

                        var omegaSendStubb = new SendResponse
                        {
                            SentXml = invoice.Xml,
                            SentXmlUrl = invoice.XmlUrl,
                            ReceivedXml = null,
                            Success = true
                        };

                        #endregion

                        // The stub is passed through the same Converter used for real responses,
                        // so the status savers receive the shape they normally get.
                        var sendResponse = Converter.SendResponseToResponseInvoiceIsser(omegaSendStubb);

                        #region Gera STUB INQUIRE RESPONSE (sucesso) do IssueFiscalDocument

                        var omegaInquireStubb = new InquireResponse
                        {
                            SentXml = null,
                            SentXmlUrl = null,
                            ReceivedXml = null,
                            Success = true,
                            Message = "CF-e emitido com sucesso!"
                        };

                        #endregion

                        var inquireResponse = Converter.InquireResponseToResponseInvoiceIssuer(omegaInquireStubb);

                        // Send is saved before inquire, and cancel comes last, which keeps the
                        // history in issue order.
                        issuer.SaveSendStatus(invoice, sendResponse, ApplicationEnum.Pos);
                        issuer.SaveInquireStatus(invoice, invoice.QRCode, inquireResponse, ApplicationEnum.Pos, true);

                        #region Gera STUB CSNEL RESPONSE (sucesso) do IssueFiscalDocument

                        // The cancel stub is added only when the invoice carries a cancel flag or
                        // cancel protocol. Its ReceivedXml holds CancelXmlUrl when that is not
                        // blank, and null otherwise.
                        if (invoice.Canceled || !string.IsNullOrEmpty(invoice.CancelProtocol))
                        {
                            var omegaCancelStubb = new CancelResponse
                            {
                                SentXml = null,
                                SentXmlUrl = null,
                                ReceivedXml = !string.IsNullOrWhiteSpace(invoice.CancelXmlUrl) ?  invoice.CancelXmlUrl : null,
                                Success = true,
                                Message = "CF-e cancelado com sucesso!"
                            };

                            var cancelResponse = Converter.CancelResponseToResponseInvoiceIssuer(omegaCancelStubb);

                            issuer.SaveCancelStatus(invoice.InvoiceID, cancelResponse);
                        }

                        #endregion
                    }

                    #endregion
                }
                else
                {
                    #region Pedidos/NFs novos e que já possuem um registro na tabela InvoiceControl

                    // Records with an InvoiceControlID above 0 are dropped from the list, so only
                    // records without an ID are saved. Each remaining record gets the invoice's
                    // InvoiceID as it stands after the save above. Removal changes
                    // invoice.InvoiceControl itself.
                    invoice.InvoiceControl.RemoveAll(x => x.InvoiceControlID > 0);
	                invoice.InvoiceControl.ForEach(x => x.InvoiceID = invoice.InvoiceID);
	                invoice.InvoiceControl.ForEach(x => invoiceBusiness.SaveInvoiceControl(x));
                    #endregion
                }
                #endregion
            }
            catch (Exception e)
            {
                string msg = $"SaveInvoice -- {e.Message}";

                logger.WriteError(e, msg, null, System.Reflection.MethodBase.GetCurrentMethod());

                throw;
            }
        }

        /// <summary>
        /// Returns as soon as the task is queued. Exceptions raised inside the task end up on the
        /// task, not in this catch block.
        /// </summary>
        public void SaveInvoiceInS3Contingency()
        {
            try
            {
                Task.Run(() =>
                {
                    // The listing covers the client's contingencySave prefix in the invoice
                    // bucket. Each object is handed to SaveContingencyInvoiceFromS3 in list order
                    // on the same background thread.
                    var s3Config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.Invoice, installAttributes.ClientId);
                    string directory = $"files/{installAttributes.ClientId}/xmlInvoice/contingencySave/{installAttributes.ClientId}";
                    // Each object under the contingency prefix for this client is handed to
                    // SaveContingencyInvoiceFromS3 one at a time.
                    AmazonHelper.ListObjetcs(s3Config.BucketName, directory).S3Objects.ForEach(SaveContingencyInvoiceFromS3);

                });

            }
            catch (Exception e)
            {
                string msg = $"SaveInvoiceInS3Contingency -- {e.Message}";

                logger.WriteError(e, msg, null, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Starts the data-access InvoiceDateFix on a background task and returns. The catch only
        /// sees errors raised while starting the task.
        /// </summary>
        public void InvoiceDateFix()
        {
            try
            {
                Task.Run(() =>
                {
                    var invoiceIssuerDataAccess = new InvoiceIssuerDataAccess(installAttributes, logger);

                    invoiceIssuerDataAccess.InvoiceDateFix();

                });

            }
            catch (Exception e)
            {
                string msg = $"InvoiceDateFix -- {e.Message}";

                logger.WriteError(e, msg, null, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Reissues NFC-e documents for the coupons returned by the data layer, one after another
        /// inside a single background task. The loop has no catch per coupon, so an exception from
        /// one coupon stops processing of the rest.
        /// </summary>
        public void InvoiceReissue()
        {
            try
            {
                Task.Run(() =>
                {
                    var nfceConfig = new FiscalBusiness(installAttributes, logger).GetNfceConfig();
                    var fiscalConfig = new RalsaZo.Models.Fiscal.Fiscal();

                    // With NFC-e disabled in the configuration, the task ends without listing
                    // coupons.
                    if (nfceConfig.UseNfce)
                    {
                        var dataAccess = new InvoiceIssuerDataAccess(installAttributes, logger);

                        var coupons = new List<Coupon>();

                        coupons = dataAccess.InvoiceReissueCouponList();

                        // Fiscal configuration is loaded only when there is at least one coupon.
                        // With an empty list, the default Fiscal object is never read.
                        if (coupons.Count > 0)
                        {
                            fiscalConfig = new FiscalBusiness(installAttributes, logger).GetFiscalConfig();
                        }

                        foreach (var coupon in coupons)
                        {
                            var invoice = new Invoice();

                            // Each coupon is rebuilt as an NFC-e invoice with Coupon origin and
                            // the POS system user before it is issued.
                            invoice = new InvoiceBusiness(installAttributes, logger).BuildInvoice(InvoiceGenerationModeEnum.FromCoupon, InvoiceModelEnum.NFCe, InvoiceOriginEnum.Coupon, (int)coupon.CouponID, (int)SystemUserEnum.Pos);

                            // A new GUID is given only when the built invoice has no OfflineID, so
                            // an existing one is kept.
                            if (string.IsNullOrEmpty(invoice.OfflineID))
                            {
                                invoice.OfflineID = Guid.NewGuid().ToString();
                            }

                            //Parametros de Configuração fiscal, EnvioEmail, certificado pra emissão.
                            invoice.Company.SendEmailNfe = fiscalConfig.SendInvoiceEmail ? 1 : 0;
                            // The hosted certificate and the QR-code CSC and token ID come from
                            // configuration for every reissued invoice.
                            invoice.Company.CertificateNfeName = fiscalConfig.HostedCertificateFile;
                            invoice.Company.CertificateNfePassword = fiscalConfig.HostedCertificatePassword;
                            invoice.QRCodeTokenCsc = nfceConfig.NfceQrCodeCSC;
                            invoice.QRCodeTokenID = nfceConfig.NfceQrCodeID;

                            // Each issue uses a fresh InvoiceIssuerBusiness that shares this
                            // instance's installAttributes and logger.
                            new InvoiceIssuerBusiness(installAttributes, logger).Issue(invoice, ApplicationEnum.Pos);
                        }
                    }
                });

            }
            catch (Exception e)
            {
                string msg = $"InvoiceReissue -- {e.Message}";

                logger.WriteError(e, msg, null, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns null on success. Otherwise it throws when there are no errors and no
        /// description. In all other cases it returns every error message followed by a line break.
        /// The description is added to response.errors, which changes the response, so a second
        /// call on the same response lists the description twice.
        /// </summary>
        private string GetInvoiceIssuerErrorMessage(ResponseInvoiceIssuer response)
		{
			if (response.success)
			{
				return null;
			}

			if (response.errors == null || response.errors.Count == 0)
			{
				if (string.IsNullOrEmpty(response.description))
				{ 
					// Reached only for a failed response with an empty error list and an empty
					// description.
					throw new InvalidOperationException("Erro não identificado");
				}
			}

			if (response.errors == null)
			{
				response.errors = new List<ResponseInvoiceIssuer.Error>();
			}

			if (!string.IsNullOrEmpty(response.description))
			{
				// Example: errors ["A"] with description "B" yields "A", then "B", each on its own
				// line.
				response.errors.Add(new ResponseInvoiceIssuer.Error { message = response.description });
			}

			StringBuilder err = new StringBuilder();
			response.errors?.ForEach(x => err.AppendLine(x.message));

			return err.ToString();
		}

		/// <summary>
		/// Checks that the company's billing address exists and has positive IBGE city and state
		/// codes before asking the issuer service which providers are enabled.
		/// </summary>
		public ResponseInvoiceIssuerCheckProviderEnabled CheckProviderEnabled()
		{
			var comanyDataAccess = new CompanyDataAccess(installAttributes, logger);

			var company = comanyDataAccess.GetFull();

			if (company?.BillingAddressInvoice == null)
			{
				// The two failure responses mark all four document kinds as NotRegistered with
				// empty provider names, so callers see a complete result.
				return new ResponseInvoiceIssuerCheckProviderEnabled() { success = false, errorMessage = $"Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações", nfeProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, nfeProviderName = "", nfceProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, nfceProviderName = "", cfeProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, cfeProviderName = "", nfseProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, nfseProviderName = "" };
			}

			// A code of 0 or below counts as missing, which also covers an address saved without
			// its IBGE codes.
			if (company.BillingAddressInvoice.CityIbgeCode < 1 || company.BillingAddressInvoice.StateIbgeCode < 1)
			{
				return new ResponseInvoiceIssuerCheckProviderEnabled() { success = false, errorMessage = $"Endereço de cobrança inválido.", nfeProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, nfeProviderName = "", nfceProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, nfceProviderName = "", cfeProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, cfeProviderName = "", nfseProviderEnabled = (int)ProviderEnabledEnum.NotRegistered, nfseProviderName = "" };
			}

            string token = GetUserToken();

            // The service client gets the install token and the user token. Its first two
            // arguments are empty strings.
            var invoiceIssuer = new Utils.InvoiceIssuer(string.Empty,string.Empty, installAttributes.Token, token, logger);

			return invoiceIssuer.CheckProviderEnabled(company.BillingAddressInvoice.StateIbgeCode, company.BillingAddressInvoice.CityIbgeCode);
		}

        #region Métodos com a lógica da mondagem do request para o ZenvoVoGo

        [Obsolete("Dependência RalsaZo.ZenvoVo")]
        public string GetSendRequest(Invoice invoice)
		{
            // Uses the company returned by GetCompany, not invoice.Company, for the NFC-e tokens
            // and the CFe signature.
            ICompanyInvoice company = GetCompany();

			//Caso seja Nfce pega o NFCeCSC e NFCeCSCID da tabela por responsável fiscal
			if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
			{
				invoice.QRCodeTokenCsc = company.QRCodeNfceTokenCsc;
				invoice.QRCodeTokenID = company.QRCodeNfceTokenID;
			}

			// Loads the tax matrix for every send request, unlike the inquire request, which loads
			// it only when an item has no taxes.
			invoice.taxMatrix = new TaxCalcDataAccess(installAttributes, logger).List();

            invoice.ConfiguredTimeZone = null;
            invoice.Environment = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? (int)EnvironmentTypeEnum.Prod : (int)EnvironmentTypeEnum.Dev;

            // The local names do not match their sources: stateUf holds the city IBGE code,
            // stateCode holds the state IBGE code, and cityCode holds the UF text. The request
            // keys below are filled from these locals as written.
            var stateUf = invoice.CompanyFatAddress.CityIbgeCode;
			var stateCode = invoice.CompanyFatAddress.StateIbgeCode;
			var cityCode = invoice.CompanyFatAddress.StateUF;


			string sendOriginalInvoiceXml = string.Empty;
			// For CFe, the company's CfeSignature is placed in both original-XML keys and Danfe is
			// cleared. For other models, both keys carry an empty string.
			if (invoice.InvoiceModel == (int)InvoiceModelEnum.CFe)
			{
				sendOriginalInvoiceXml = company.CfeSignature;

				invoice.Danfe = null;
			}

            var serviceContext = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? ServiceContextEnum.Production : ServiceContextEnum.Homologation;

			// Both statecode and citycode carry the city IBGE code, both cityCode and statecode1
			// carry the state IBGE code, and stateuf carries the UF. tokenid and tokencsc are sent
			// for every model.
			var request = new
			{
				invoice = new { invoice },
				invoicexml = Converter.CastToZenvoVoInvoice(invoice),
				invoiceid = invoice.InvoiceID,
				statecode = stateUf,
				citycode = stateUf,
				cityCode = stateCode,
				statecode1 = stateCode,
				stateuf = cityCode,
				servicecontext = serviceContext,
				tokenid = company.QRCodeNfceTokenID,
                tokencsc = company.QRCodeNfceTokenCsc,
				originalInvoiceXml = sendOriginalInvoiceXml,
				sendOriginalInvoiceXml = sendOriginalInvoiceXml,
			};

			var retVal = JsonHelper.Serialize(request);

			return retVal;
		}

		/// <summary>
		/// Loads the invoice with its XMLs and throws when the ID is not found. The address check
		/// uses the company's billing address, while the codes sent come from
		/// invoice.CompanyFatAddress.
		/// </summary>
		[Obsolete("Dependência RalsaZo.ZenvoVo")]
		public string GetInquireRequest(int invoiceID)
		{
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);

            Invoice invoice = invoiceBusiness.GetWithXmls(invoiceID);

			if (invoice == null)
			{
				throw new InvalidOperationException($"Invoice não encontrada -- id (Pedido/Cupom/Invoice): {invoiceID}");
			}

            invoice.ConfiguredTimeZone = null;
            invoice.Environment = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? (int)EnvironmentTypeEnum.Prod : (int)EnvironmentTypeEnum.Dev;

            // StateCode and CityCode on the model fall back to 0 when the invoice has no billing
            // address.
            invoice.StateCode = invoice.CompanyFatAddress != null ? invoice.CompanyFatAddress.StateIbgeCode : 0;
            invoice.CityCode = invoice.CompanyFatAddress != null ? invoice.CompanyFatAddress.CityIbgeCode : 0;

			// The tax matrix is attached only when at least one item has a null or empty tax list.
			if (invoice.Items.Where(x => x.InvoiceItemTaxList == null || x.InvoiceItemTaxList.Count == 0).ToList().Count > 0)
			{
				invoice.taxMatrix = new TaxCalcDataAccess(installAttributes, logger).List();
			}


			var company = GetCompany();
			if (company.BillingAddressInvoice == null || company.BillingAddressInvoice.CityIbgeCode < 1 || company.BillingAddressInvoice.StateIbgeCode < 1)
			{
				throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações.");
			}

			var zenvoVoInvoice = Converter.CastToZenvoVoInvoice(invoice);

			var serviceContext = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? ServiceContextEnum.Production : ServiceContextEnum.Homologation;

			int cityCode = invoice.CompanyFatAddress.CityIbgeCode;
			int stateCode = invoice.CompanyFatAddress.StateIbgeCode;


			// stateUf here carries the numeric state IBGE code, not a UF abbreviation.
			var request = new
			{
				invoice = new { invoice },
				invoicexml = zenvoVoInvoice,
				id_invoice_model = zenvoVoInvoice.id_invoice_model,
				cityCode = cityCode,
				stateUf = stateCode,
				serviceContext
			};

			var retVal = JsonHelper.Serialize(request);

			return retVal;
		}

		/// <summary>
		/// Performs no lookups or checks. The caller must pass an invoice whose CompanyFatAddress
		/// is set, because its codes are read directly.
		/// </summary>
		[Obsolete("Dependência RalsaZo.ZenvoVo")]
		public string GetCancelRequest(Invoice invoice)
		{
            invoice.ConfiguredTimeZone = null;
            invoice.Environment = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? (int)EnvironmentTypeEnum.Prod : (int)EnvironmentTypeEnum.Dev;

            var invoicexml = Converter.CastToZenvoVoInvoice(invoice);

			var serviceContext = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? ServiceContextEnum.Production : ServiceContextEnum.Homologation;

			int cityCode = invoice.CompanyFatAddress.CityIbgeCode;
			int stateCode = invoice.CompanyFatAddress.StateIbgeCode;

			var request = new
			{
				invoice = new { invoice },
				serviceContext,
				invoicexml,
				id_invoice_model = invoicexml.id_invoice_model,
				cityCode,
				stateUf = stateCode
			};

			var retVal = JsonHelper.Serialize(request);

			return retVal;
		}

		/// <summary>
		/// Requires a company billing address with positive IBGE codes. The numeric inputs are sent
		/// both as strings inside the SkipNumber model and as their original typed values at the
		/// top level.
		/// </summary>
		[Obsolete("Dependência RalsaZo.ZenvoVo")]
		public string GetSkipNumberRequest(InvoiceModelEnum invoiceModel, int serie, int startNumber, int endNumber, int year, string justification)
		{
			var company = GetCompany();

			if (company.BillingAddressInvoice == null || company.BillingAddressInvoice.CityIbgeCode < 1 || company.BillingAddressInvoice.StateIbgeCode < 1)
			{
				throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações.");
			}

            var skipNumber = new SkipNumber
            {
                StateCode = company.BillingAddressInvoice.StateIbgeCode,
                InvoiceModel = (int)invoiceModel,
                CityCode = company.BillingAddressInvoice.CityIbgeCode,
                Cnpj = company.CNPJ
            };

            skipNumber.Environment = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? (int)EnvironmentTypeEnum.Prod : (int)EnvironmentTypeEnum.Dev;
            skipNumber.InvoiceSerie = serie.ToString();
    		skipNumber.StartNumber = startNumber.ToString();
            skipNumber.EndNumber = endNumber.ToString();
            skipNumber.Year = year.ToString();
    		skipNumber.Justification = justification;

			var serviceContext = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? ServiceContextEnum.Production : ServiceContextEnum.Homologation;

			int cityCode = company.BillingAddressInvoice.CityIbgeCode;
			int stateCode = company.BillingAddressInvoice.StateIbgeCode;

	        // At the top level, statecode carries the city code and citycode carries the state
	        // code, while the SkipNumber model holds each code in its own matching field.
	        var request = new
	        {
		        skipNumber = new { skipNumber },
				invoiceModel,
				serie,
				startNumber,
				endNumber,
				year,
				justification,
				serviceContext,
				statecode = cityCode,
				citycode = stateCode,
				cnpj = StringTools.GetNumericCharacters(company.CNPJ)
	        };

	        var retVal = JsonHelper.Serialize(request);

	        return retVal;
        }

		/// <summary>
		/// Loads the invoice, checks the company billing address, builds an Incident for the
		/// correction event, and serializes it together with the invoice XML model.
		/// </summary>
		[Obsolete("Dependência RalsaZo.ZenvoVo")]
		public string GetCorrectionRequest(int invoiceID, string correction, int? correctionSequence)
		{
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);

            Invoice invoice = invoiceBusiness.GetWithXmls(invoiceID);

			if (invoice == null)
			{
				throw new InvalidOperationException($"Invoice não encontrada -- id (Pedido/Cupom/Invoice): {invoiceID}");
			}

            invoice.ConfiguredTimeZone = null;
            invoice.Environment = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? (int)EnvironmentTypeEnum.Prod : (int)EnvironmentTypeEnum.Dev;

            var company = GetCompany();
			if (company.BillingAddressInvoice == null || company.BillingAddressInvoice.CityIbgeCode < 1 || company.BillingAddressInvoice.StateIbgeCode < 1)
			{
				throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações.");
			}

            var incident = new Incident
            {
                Environment = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? (int)EnvironmentTypeEnum.Prod : (int)EnvironmentTypeEnum.Dev,
                StateCode = invoice.CompanyFatAddress.StateIbgeCode,
                InvoiceID = invoice.InvoiceID,
                InstallID = invoice.InstallID,
                InvoiceModel = invoice.InvoiceModel,
                CityCode = invoice.CompanyFatAddress.CityIbgeCode,
                Cnpj = invoice.Company.Cnpj,
                Danfe = invoice.Danfe,
                EventDate = installAttributes.GetNow()
            };

            // The explicit sequence wins, then the invoice's stored sequence, then 1. Example:
            // null and 3 gives 3; null and null gives 1. The same chain is repeated for the
            // request's correctionSequence key.
            incident.Sequence = correctionSequence ?? invoice.CorrectionSequence ?? 1;
            incident.Protocol = invoice.Protocol;
            incident.Type = 110110;
			incident.StateUf = invoice.CompanyFatAddress.StateUF;
			// The text goes through FormatMaxLength(4900), RemovePageBreak and
			// RemoveSpecialCharacters in that order. It is then trimmed and prefixed, so the
			// prefix is not part of the 4900 limit. The request's correction key still carries the
			// caller's unmodified text.
			incident.Correction = "Carta de Correcao: "+correction.FormatMaxLength(4900).RemovePageBreak(" ").RemoveSpecialCharacters(false, true, false, false, ":.,;$/-").Trim();

			// An empty billing UF throws NotImplementedException, after the company address check
			// has already passed.
			if (string.IsNullOrEmpty(incident.StateUf))
			{
				throw new NotImplementedException("Campo UF de faturamento não pode ser vazio");
			}

			var serviceContext = Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? ServiceContextEnum.Production : ServiceContextEnum.Homologation;

			int cityCode = invoice.CompanyFatAddress.CityIbgeCode;
			int stateCode = invoice.CompanyFatAddress.StateIbgeCode;

			var invoicexml = Converter.CastToZenvoVoInvoice(invoice);

			var cnpj = StringTools.GetNumericCharacters(company.CNPJ);

			var request = new
			{
				incident = new { incident },
				invoicexml,
				invoiceModel = invoicexml.id_invoice_model,
				danfe = invoice.Danfe,
				correction,
				correctionSequence = correctionSequence ?? invoice.CorrectionSequence ?? 1,
				serviceC = serviceContext,
				statecode = cityCode,
				citycode = stateCode,
				cnpj
			};

			var retVal = JsonHelper.Serialize(request);

			return retVal;
		}

		#endregion
	}     
}
