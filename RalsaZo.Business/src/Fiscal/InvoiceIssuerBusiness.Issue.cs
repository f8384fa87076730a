/*
 * Issues, sends and inquires Brazilian fiscal documents (NFe, NFC-e, CF-e, NFS-e) through
 * Utils.InvoiceIssuer, and builds PDF names and PDFs for them. Issue first tries to recover an
 * already-authorized copy returned by getInvoiceByOrderS3, then a database record matched by
 * offline ID, and hands anything else to issueInvoice. SendAndInquireInvoiceIssuer sends, then
 * inquires, and appends control entries from both steps. GenerateContingencyInvoiceIssuer produces
 * a contingency document and saves it, or marks the invoice for contingency when that fails. The
 * entry points share installAttributes, logger and debugLog, and two of them guard against
 * repeated calls through CheckAndSetSafetyCache under the "Send" key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;

using RalsaZo.Business.Configuration;
using RalsaZo.Business.Sync;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Stock;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Library.TEF;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Tax;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;

using Newtonsoft.Json;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;

namespace RalsaZo.Business.Fiscal
{
	public partial class InvoiceIssuerBusiness
	{
		/// <summary>
		/// Builds a display name from the model prefix and an identifier: NFS-e and unknown models
		/// use InvoiceNumber, the others use Danfe. For example, an NFC-e whose Danfe is "123"
		/// yields "NFC-e 123".
		/// </summary>
		private string GetFileName(Invoice invoice)
		{
			string fileName;
			// InvoiceModel is stored as an int, so the cast maps it onto the enum; values with no
			// matching case fall to the "Invoice" default.
			switch ((InvoiceModelEnum)invoice.InvoiceModel)
			{
				case InvoiceModelEnum.NFSe:
					fileName = $"{ "NFSe" } {invoice.InvoiceNumber.ToString()}";
					break;
				case InvoiceModelEnum.NFe:
					fileName = $"{ "NFe" } {invoice.Danfe}";
					break;
				case InvoiceModelEnum.NFCe:
					fileName = $"{ "NFC-e" } {invoice.Danfe}";
					break;
				case InvoiceModelEnum.CFe:
					fileName = $"{ "CF-e" } {invoice.Danfe}";
					break;
				default:
					fileName = $"{ "Invoice" } {invoice.InvoiceNumber.ToString()}";
					break;
			}
			return fileName;
		}

		/// <summary>
		/// Picks the paper size and the four numeric layout arguments for PDF.HtmlToPdf. Landscape
		/// NFC-e and CF-e use the configured NFC-e print format. Landscape NFe and NFS-e use A4
		/// with 5/0/5/0. Every other case, including all portrait prints, uses A4 with 5/0/10/0.
		/// </summary>
		private byte[] GenerateXmlPdf(Invoice invoice, string html, string fileName)
		{
			byte[] pdf;

			if ((invoice.PrintOrientationID == (int)NfePrintOrientationEnum.Landscape && invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe) ||
				invoice.PrintOrientationID == (int)NfePrintOrientationEnum.Landscape && invoice.InvoiceModel == (int)InvoiceModelEnum.CFe)
			{
				// Only this branch reads the NFC-e fiscal settings, because only the receipt-style
				// models take their paper size from configuration.
				var fiscalNfce = new FiscalDataAccess(this.installAttributes, this.logger).GetNfce();
				pdf = PDF.HtmlToPdf(html, fileName, invoice.PrintOrientationID, 4, 0, 4, 0, (PaperSizeEnum)fiscalNfce.NfcePrintFormat, string.Empty);

				// In homologation the PDF is rendered a second time with the homologation paper
				// format, and that result replaces the first render.
				if (invoice.InHomologation.GetValueOrDefault())
				{
					pdf = PDF.HtmlToPdf(html, fileName, invoice.PrintOrientationID, 4, 0, 4, 0, (PaperSizeEnum)fiscalNfce.NfcePrintFormatHomolog, string.Empty);
				}
			}
			else if ((invoice.PrintOrientationID == (int)NfePrintOrientationEnum.Landscape && invoice.InvoiceModel == (int)InvoiceModelEnum.NFe) ||
				(invoice.PrintOrientationID == (int)NfePrintOrientationEnum.Landscape && invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe))
			{
				pdf = PDF.HtmlToPdf(html, fileName, invoice.PrintOrientationID, 5, 0, 5, 0, PaperSizeEnum.A4, string.Empty);
			}
			else
			{
				pdf = PDF.HtmlToPdf(html, fileName, invoice.PrintOrientationID, 5, 0, 10, 0, PaperSizeEnum.A4, string.Empty);
			}

			return pdf;
		}

		/// <summary>
		/// Generates a contingency document and saves it. Any failure, including an error message
		/// in the issuer response, is routed to the catch block, which decides between reporting
		/// success and flagging contingency.
		/// </summary>
		public ResponseInvoiceIssuer GenerateContingencyInvoiceIssuer(Invoice invoice, ApplicationEnum application = ApplicationEnum.Widget)
		{
			// The duplicate-call guard is keyed on "Send" plus InvoiceID. It is bypassed while a
			// debugger is attached so that requests can be repeated during debugging.
			if (CheckAndSetSafetyCache("Send", invoice.InvoiceID) == false && Debugger.IsAttached == false)
			{
				return new ResponseInvoiceIssuer
				{
					isDuplicateRequest = true,
					success = false,
					errors = new List<ResponseInvoiceIssuer.Error>()
					{
						new ResponseInvoiceIssuer.Error()
						{
							message = "Chamada duplicada. Aguarde o retorno da primeira requisição"
						}
					}
				};
			}

			var danfe = string.Empty;
			var response = new ResponseInvoiceIssuer();

			this.debugLog.WriteMethodCall(System.Reflection.MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

			try
			{
				var company = this.GetCompany();

				//VALIDA RETORNO qrCodeTokenID, qrCodeTokenCSC PARA NFC-e.
				if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
				{
					// NFC-e documents need the QR-code CSC token and ID, so both are copied from
					// the company before generation.
					invoice.QRCodeTokenCsc = company.QRCodeNfceTokenCsc;
					invoice.QRCodeTokenID = company.QRCodeNfceTokenID;
				}

				// Unlike Issue, the full tax matrix is loaded here without filtering by
				// homologation or tax regime.
				invoice.taxMatrix = new TaxCalcDataAccess(installAttributes, logger).List();
				// The time zone is cleared here, whereas the other entry points set it from
				// installAttributes.
				invoice.ConfiguredTimeZone = null;
				response = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, this.installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger).GenerateContingency(invoice);
				// The items are replaced with those returned by the issuer before the error check.
				// They become null when the response carries no invoice.
				invoice.Items = response.invoice?.Items;

				// A non-empty error message is turned into an exception so that the catch block
				// applies the contingency handling.
				var responseMessage = GetInvoiceIssuerErrorMessage(response);
				if (!string.IsNullOrEmpty(responseMessage))
				{
					throw new InvalidOperationException(responseMessage);
				}
				
				// If the response has no file or request, this throws and also ends in the catch
				// block.
				invoice.Xml = response.file.request.xml;
				invoice.QRCode = response.qrcode;

				new InvoiceBusiness(this.installAttributes, this.logger).SaveInvoice(invoice);

				return response;
			}
			catch (Exception ex)
			{
				debugLog.Write(System.Reflection.MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}");
				debugLog.SaveLog("ZenvoVo", true);

				// If the issuer already reported success, the failure happened afterwards, for
				// example while saving. In that case the result is reported as success with
				// inquireProblem set, and the sync contingency status is updated for OriginKey.
				// Otherwise the invoice is stamped with a contingency date and reason and saved
				// with the second argument true.
				var success = false;
				var contingency = true;
				var inquireProblem = false;

				if (response.success)
				{
					success = true;
					contingency = false;
					inquireProblem = true;

					new SyncBusiness(this.installAttributes, this.logger).UpdateContingencyStatus(invoice.OriginKey);
				}
				else
				{
					invoice.ContingencyDate = this.installAttributes.GetNow();
					invoice.ContingencyReason = $"Problemas de comunicação com a receita. Exceção = {ex.Message}";

					new InvoiceBusiness(this.installAttributes, this.logger).SaveInvoice(invoice, true);
				}

				// danfe is never assigned in this method, so the returned danfe is always empty.
				return new ResponseInvoiceIssuer
				{
					success = success,
					errors = response.errors,
					invoiceId = invoice.InvoiceID,
					protocol = response.protocol,
					code = response.code,
					danfe = danfe,
					contingencyDate = invoice.ContingencyDate,
					contingencyReason = invoice.ContingencyReason,
					contingency = contingency,
					inquireProblem = inquireProblem
				};
			}
		}

		/// <summary>
		/// Sends the invoice and, only when the send succeeds, inquires its status. Control entries
		/// from both steps are collected on invoice.InvoiceControl. Exceptions are logged and
		/// rethrown rather than converted to contingency.
		/// </summary>
		public ResponseInvoiceIssuer SendAndInquireInvoiceIssuer(Invoice invoice, ApplicationEnum application = ApplicationEnum.Widget)
		{
			// This guard uses the same "Send" key but is keyed on the invoice number (0 when null)
			// instead of InvoiceID.
			if (CheckAndSetSafetyCache("Send", (int)invoice.InvoiceNumber.GetValueOrDefault()) == false && Debugger.IsAttached == false)
			{
				return new ResponseInvoiceIssuer
				{
					isDuplicateRequest = true,
					success = false,
					errors = new List<ResponseInvoiceIssuer.Error>()
					{
						new ResponseInvoiceIssuer.Error()
						{
							message = "Chamada duplicada. Aguarde o retorno da primeira requisição"
						}
					}
				};
			}

			var danfe = string.Empty;
			var response = new ResponseInvoiceIssuer();

			this.debugLog.WriteMethodCall(System.Reflection.MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

			try
			{
				invoice.ConfiguredTimeZone = this.installAttributes.ConfiguredTimeZone;
				var company = this.GetCompany();
				
				response = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, this.installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger).Send(invoice, installAttributes);
				var responseMessage = GetInvoiceIssuerErrorMessage(response);
				if (!string.IsNullOrEmpty(responseMessage))
				{
					throw new InvalidOperationException(responseMessage);
				}

				// The items are taken from the returned invoice only after the error check has
				// passed.
				invoice.Items = response.invoice?.Items;

				// The number assigned by the issuer is applied now and applied again after a
				// successful inquiry.
				UpdateInvoiceNumber(invoice, response.invoiceNumber);

				invoice.Xml = response.file.request.xml;
				invoice.QRCode = response.qrcode;
				invoice.Protocol = response.protocol;

				// The list must exist before the AddRange calls below.
				if (invoice.InvoiceControl == null)
				{
					invoice.InvoiceControl = new List<InvoiceControl>();
				}

				var invoiceControlList = GenerateSendInvoiceControl(invoice, response, application);
				if (invoiceControlList != null)
				{
					invoice.InvoiceControl.AddRange(invoiceControlList);
				}

				var quickResponse = new ResponseInvoiceIssuer();
				// When the send fails, quickResponse stays a fresh instance, so the final result
				// reports failure and takes its message and codes from the send response.
				if (response.success)
				{
					//Caso error na emissão o xml estaria formatado para NFC-e, corrigindo:
					invoice.Xml = response.file.request.xml;

					quickResponse = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, this.installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger).Inquire(invoice);
					if (quickResponse.success)
					{
						UpdateInvoiceNumber(invoice, quickResponse.invoiceNumber);
						UpdateAdditionalInformationTax(invoice, quickResponse.taxMessage);
					}

					var inquireInvoiceControlList = GenerateInquireInvoiceControl(invoice, invoice.QRCode, quickResponse, application);
					if (inquireInvoiceControlList != null)
					{
						invoice.InvoiceControl.AddRange(inquireInvoiceControlList);
					}

					// An inquiry error ends the call early. inquireProblem carries the inquiry's
					// success flag, and contingency is forced to false.
					var quickResponseMessage = GetInvoiceIssuerErrorMessage(quickResponse);
					if (!string.IsNullOrEmpty(quickResponseMessage))
					{
						return new ResponseInvoiceIssuer
						{
							success = false,
							errors = new List<ResponseInvoiceIssuer.Error>()
							{
								new ResponseInvoiceIssuer.Error()
								{
									message = quickResponseMessage
								}
							},
							invoiceId = invoice.InvoiceID,
							protocol = response.protocol,
							code = response.code,
							danfe = danfe,
							contingencyDate = invoice.ContingencyDate,
							contingencyReason = invoice.ContingencyReason,
							contingency = false,
							inquireProblem = quickResponse.success
						};
					}

					danfe = quickResponse.danfe;

					// The inquiry protocol replaces the send protocol only when it is non-empty.
					invoice.Issued = true;
					invoice.Protocol = !string.IsNullOrEmpty(quickResponse.protocol) ? quickResponse.protocol : invoice.Protocol;
					invoice.ProtocolXml = quickResponse.file.response.xml;

					this.debugLog.Write(System.Reflection.MethodBase.GetCurrentMethod(), $"(Send) success={quickResponse.success} / protocol={quickResponse.protocol} / codigoRetorno={quickResponse.code} / mensagemRetorno={quickResponse.description}");

					if (quickResponse.success)
					{
						// The confirmation email is sent only when the company setting equals 1
						// and the recipient has at least one of the two email addresses.
						if (company.SendEmailNfe == 1)
						{
							if (!string.IsNullOrEmpty(invoice.PersonInvoice.Email) || !string.IsNullOrEmpty(invoice.PersonInvoice.FiscalRecipientEmail))
							{
								this.SendConfirmationEmail(invoice, EmailTypeEnum.SCM, danfe, company);
							}
						}

						this.debugLog.Write(System.Reflection.MethodBase.GetCurrentMethod(), $"(Inquire) success={quickResponse.success} / protocol={quickResponse.protocol} / codigoRetorno={quickResponse.code} / mensagemRetorno={quickResponse.description}");

						this.SendInvoiceToPartners(invoice.InvoiceID);
					}

					debugLog.SaveLog("ZenvoVo", true);
				}

				// Success requires both the send and the inquiry to succeed. Protocol, code and
				// description prefer the inquiry's values and fall back to the send's when those
				// are null.
				return new ResponseInvoiceIssuer
				{
					invoice = invoice,
					success = response.success && quickResponse.success,
					errors = response.success && quickResponse.success ? null : new List<ResponseInvoiceIssuer.Error>()
					{
						new ResponseInvoiceIssuer.Error()
						{
							message = quickResponse.description ?? response.description
						}
					},
					invoiceId = invoice.InvoiceID,
					protocol = quickResponse.protocol ?? response.protocol,
					code = quickResponse.code ?? response.code,
					danfe = danfe,
					Html = danfe,
					description = quickResponse.description  ?? response.description
				};
			}
			catch (Exception ex)
			{
				debugLog.Write(System.Reflection.MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}");
				debugLog.SaveLog("ZenvoVo", true);
				throw;
			}
		}

		/// <summary>
		/// Tries three paths in order. First it recovers an authorized copy from stored order data.
		/// Next it resumes or reissues an existing database record when the incoming invoice has no
		/// contingency date or reason. Otherwise it delegates to issueInvoice. Exceptions are
		/// logged and rethrown.
		/// </summary>
		public ResponseInvoiceIssuer Issue(Invoice invoice, ApplicationEnum application = ApplicationEnum.Widget)
		{
			var businessInvoice = new InvoiceBusiness(installAttributes, logger);

			Invoice invoiceDatabase = null;

			var responseQuick = new ResponseInvoiceIssuer();

			var certificateNfeName = invoice.Company.CertificateNfeName;
			var certificateNfePassword = invoice.Company.CertificateNfePassword;

			debugLog.WriteMethodCall(System.Reflection.MethodBase.GetCurrentMethod(), $"invoiceModel={invoice.InvoiceModel} / invoiceOrigin={invoice.OriginID} / orderID={invoice.OriginKey} / invoiceID={invoice.InvoiceID}");

			try
			{
				invoice.ConfiguredTimeZone = this.installAttributes.ConfiguredTimeZone;
				if (invoice.ConfiguredTimeZone == null)
				{
					// Falls back to the client time zone when the installation has none
					// configured.
					invoice.ConfiguredTimeZone = DateFunctions.GetClientTimeZone(string.Empty);
				}
				// IssueDate is reset to the current time on every call, including retries of the
				// same invoice.
				invoice.IssueDate = this.installAttributes.GetNow();

				if (invoice.taxMatrix == null)
				{
					// Keeps matrix rows whose homologation flag matches the invoice's, plus any
					// row marked InSystem. For an invoice in homologation, this means rows with
					// InHomologation true and all InSystem rows. Simples Nacional invoices are
					// then narrowed further to rows of their own regime.
					invoice.taxMatrix = new TaxCalcDataAccess(installAttributes, logger).List().Where(x => (invoice.InHomologation.GetValueOrDefault() == x.InHomologation.GetValueOrDefault() || x.InSystem)).ToList();
					if (invoice.TaxRegimeID == (int)EnumTaxRegime.SimplesNacional)
					{
						invoice.taxMatrix = invoice.taxMatrix.Where(x => x.TaxRegimeID == invoice.TaxRegimeID).ToList();
					}
				}

				var originKey = GetOriginkey(invoice);
				// If any stored control entry shows the document was already authorized, the local
				// ID is resolved by offline ID, the copy is saved, and an issued-mode HTML is
				// returned with code "100", all without contacting the issuer.
				var invoiceFromS3 = getInvoiceByOrderS3(invoice.OriginID, originKey, invoice.InHomologation);
				if (invoiceFromS3 != null && invoiceFromS3.InvoiceControl.Count > 0)
				{
					var issued = invoiceFromS3.InvoiceControl.Any(x => x.SendStatusID.GetValueOrDefault() == (int)InvoiceStatusControlEnum.JaAutorizada);
					if (issued)
					{
						invoiceFromS3.InvoiceID = new InvoiceBusiness(this.installAttributes, this.logger).GetInvoiceIDByOfflineID((InvoiceModelEnum)invoiceFromS3.InvoiceModel, (InvoiceOriginEnum)invoiceFromS3.OriginID, invoiceFromS3.OfflineID);
						SaveInvoice(invoiceFromS3);

						var quickResponseHtml = GetHtmlPreviewInvoiceIssuer(invoiceFromS3, InvoiceGenerationModeEnum.Issued);
						var statusResponse = new ResponseInvoiceIssuer
						{
							invoice = invoiceFromS3,
							success = true,
							errors = null,
							invoiceId = invoiceFromS3.InvoiceID,
							protocol = invoiceFromS3.Protocol,
							code = "100",
							danfe = quickResponseHtml.danfe,
							danfeUrl = GetDanfeUrl(invoiceFromS3, quickResponseHtml.danfe),
							Html = quickResponseHtml.danfe,
							description = "Autorizado uso do documento fiscal",
							isRecoveringIssuedInvoice = true
						};

						return statusResponse;
					}
				}

				// An ID of 0 or less means there is no matching record, which leaves
				// invoiceDatabase null and leads to issueInvoice.
				var invoiceID = new InvoiceBusiness(installAttributes, logger).GetInvoiceIDByOfflineID((InvoiceModelEnum)invoice.InvoiceModel, (InvoiceOriginEnum)invoice.OriginID, invoice.OfflineID);
				if (invoiceID > 0)
				{
					invoiceDatabase = new InvoiceBusiness(installAttributes, logger).Get(invoiceID);
				}

				if (invoiceDatabase != null && invoice.ContingencyDate == null && invoice.ContingencyReason == null)
				{
					if (invoiceDatabase.InvoiceModel == (int)InvoiceModelEnum.NFCe)
					{
						// Missing NFC-e QR-code tokens are filled in from the NFC-e configuration.
						if (string.IsNullOrEmpty(invoiceDatabase.QRCodeTokenCsc) || string.IsNullOrEmpty(invoiceDatabase.QRCodeTokenID))
						{
							var nfceConfig = new FiscalBusiness(this.installAttributes, this.logger).GetNfceConfig();
							invoiceDatabase.QRCodeTokenCsc = nfceConfig.NfceQrCodeCSC;
							invoiceDatabase.QRCodeTokenID = nfceConfig.NfceQrCodeID;
						}
					}

					if (invoiceDatabase.taxMatrix == null || invoiceDatabase.taxMatrix.Count == 0)
					{
						invoiceDatabase.taxMatrix = invoice.taxMatrix;
					}

					invoiceDatabase.IsOwnIssuer = false;
					invoiceDatabase.IsOwnIssuer = hasSignature(UpStoreEnum.SendNfeEmissor);

					if (!invoiceDatabase.Issued)
					{
						#region Consulta na receita

						// The protocol is recovered from the receipt of a control entry whose last
						// response was DuplicatedOperation with status Consulta. When no entry
						// matches, Protocol is set to null.
						if (invoiceDatabase.InvoiceControl.Count > 0)
						{
							invoiceDatabase.Protocol = invoiceDatabase.InvoiceControl.Find(x => x.LastResponseCode.GetValueOrDefault() == (int)SefazErrorEnum.DuplicatedOperation && x.SendStatusID.GetValueOrDefault() == (int)InvoiceStatusControlEnum.Consulta)?.Receipt;
						}

						if (!string.IsNullOrEmpty(invoiceDatabase.Protocol))
						{
							// A failed inquiry hands the stored record to issueInvoice with no
							// database invoice.
							responseQuick = new Utils.InvoiceIssuer(certificateNfeName, certificateNfePassword, this.installAttributes.Token, GetUserToken((InvoiceModelEnum)invoiceDatabase.InvoiceModel), logger).Inquire(invoiceDatabase);

							if (!responseQuick.success)
							{
								return issueInvoice(invoiceDatabase, null, responseQuick, certificateNfeName, certificateNfePassword);
							}
						}

						#endregion

						// The document is issued again when the inquiry code says it was not
						// issued, or when no protocol was found to inquire with.
						if (NotIssued(responseQuick.code) || string.IsNullOrEmpty(invoiceDatabase.Protocol))
						{
							invoiceDatabase.Danfe = businessInvoice.ValidateDanfeData(invoiceDatabase);

							#region Emissão da nota

							responseQuick = new Utils.InvoiceIssuer(certificateNfeName, certificateNfePassword, this.installAttributes.Token, GetUserToken((InvoiceModelEnum)invoiceDatabase.InvoiceModel), logger).Issue(invoiceDatabase, installAttributes);

							#endregion
						}

						var responseQuickMessage = GetInvoiceIssuerErrorMessage(responseQuick);
						if (!string.IsNullOrEmpty(responseQuickMessage))
						{
							// The issuer's returned invoice, when present, replaces the local
							// record before saving, so state changed by the issuer is kept.
							if (responseQuick.invoice != null)
							{
								invoiceDatabase = responseQuick.invoice;
							}

							SaveInvoice(invoiceDatabase);

							return new ResponseInvoiceIssuer
							{
								invoice = responseQuick.invoice ?? invoiceDatabase,
								success = responseQuick.success,
								errors = string.IsNullOrEmpty(responseQuickMessage) ? null : new List<ResponseInvoiceIssuer.Error>()
								{
									new ResponseInvoiceIssuer.Error()
									{
										message = responseQuickMessage
									}
								},
								invoiceId = invoiceDatabase.InvoiceID,
								protocol = !string.IsNullOrEmpty(responseQuick.protocol) ? responseQuick.protocol : invoiceDatabase.Protocol,
								code = invoiceDatabase.ContingencyDate == null ? "0" : "100",
								contingency = invoiceDatabase.ContingencyDate == null ? false : true,
								contingencyDate = invoiceDatabase.ContingencyDate,
								contingencyReason = invoiceDatabase.ContingencyReason,
								Html = responseQuick.danfe,
								danfe = responseQuick.danfe,
								description = responseQuick.success ? invoiceDatabase.ContingencyDate == null ? "Documento fiscal emitido em contingência" : "Autorizado uso do documento fiscal" : string.Empty,
								isRecoveringIssuedInvoice = true,
								statuscode = responseQuick.statuscode
							};
						}
					}

					// This point is also reached for records already marked Issued. responseQuick
					// is then a fresh instance, and the HTML comes from a preview render.
					if (responseQuick.invoice != null)
					{
						invoiceDatabase = responseQuick.invoice;
					}

					// InvoiceNumber.Value throws when the number is null, and that exception is
					// rethrown by the catch below.
					businessInvoice.UpdateInvoiceNumberFiscalConfiguration(invoiceDatabase.InvoiceModel, invoiceDatabase.InvoiceNumber.Value, true, invoiceDatabase.InHomologation);
					SaveInvoice(invoiceDatabase);

					// The issuer's HTML is preferred. A DANFE URL is generated only when the
					// issuer returned HTML but no URL.
					var quickResponseHtml = !string.IsNullOrEmpty(responseQuick.danfe) ? responseQuick.danfe : GetHtmlPreviewInvoiceIssuer(invoiceDatabase, InvoiceGenerationModeEnum.Preview).danfe;
					var quickResponseDanfeUrl = !string.IsNullOrEmpty(responseQuick.danfeUrl) ? responseQuick.danfeUrl : null;
					if (!string.IsNullOrEmpty(responseQuick.danfe) && string.IsNullOrEmpty(quickResponseDanfeUrl))
					{
						quickResponseDanfeUrl = GetDanfeUrl(invoiceDatabase, quickResponseHtml);
					}

					return new ResponseInvoiceIssuer
					{
						invoice = responseQuick.invoice ?? invoiceDatabase,
						success = true,
						errors = null,
						invoiceId = invoiceDatabase.InvoiceID,
						protocol = !string.IsNullOrEmpty(responseQuick.protocol) ? responseQuick.protocol : invoiceDatabase.Protocol,
						code = "100",
						danfe = quickResponseHtml,
						danfeUrl = quickResponseDanfeUrl,
						Html = quickResponseHtml,
						description = "Autorizado uso do documento fiscal",
						isRecoveringIssuedInvoice = true
					};
				}

				// Reached when there is no database record, or when the incoming invoice carries
				// contingency data. invoiceDatabase may be null here.
				return issueInvoice(invoice, invoiceDatabase, responseQuick, certificateNfeName, certificateNfePassword);
			}
			catch (Exception ex)
			{
				debugLog.Write(System.Reflection.MethodBase.GetCurrentMethod(), $"Exception: {ex.Message}", $"Exception: {ex.GetFullExceptionMessage()}");
				debugLog.SaveLog("ZenvoVo", true);
				throw;
			}
		}
	}
}
