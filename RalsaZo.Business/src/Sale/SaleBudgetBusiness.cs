/*
 * Handles sale budgets: lookups, paging, saving, cancelling and single-field updates each go to a
 * new SaleBudgetDataAccess built from the shared installAttributes and logger. For output,
 * GetSaleBudgetPrintable loads one budget plus company data and renders them as HTML fragments on
 * a SaleBudgetPrintable. GetPrintableSaleBudget and SendSaleBudgetEmails substitute each of its
 * properties into "[PropertyName]" placeholders in HTML templates and show or hide the "by" and
 * "by-free" blocks. They then return the HTML, upload a PDF, or email the body with the PDF
 * attached. Export writes filtered budgets to an xls or xlsx sheet that ends with a total row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Text;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace RalsaZo.Business.Sale
{
	/// <summary>
	/// The only state is the two constructor arguments. Each method builds its own data access or
	/// business helper from them, so no data is cached between calls.
	/// </summary>
	public class SaleBudgetBusiness
	{
		private readonly InstallAttributes installAttributes;

		private readonly ILogger logger;

		public SaleBudgetBusiness(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		public SaleBudget Get(int saleBudgetID)
		{
			return new SaleBudgetDataAccess(installAttributes, logger).Get(saleBudgetID);
		}

		public List<SaleBudget> List()
		{
			return new SaleBudgetDataAccess(installAttributes, logger).List();
		}

		/// <summary>
		/// Every argument goes unchanged to the data access layer. Paging defaults to page 1 with
		/// 20 rows, and each filter left null is passed on as null.
		/// </summary>
		public PagedList<SaleBudget> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? status = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, DateTime? expirationDateFrom = null, DateTime? expirationDateTo = null, int? sellerID = null, double? minTotalValue = null, double? maxTotalValue = null, string productName = null)
		{
			return new SaleBudgetDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, status, officialName, issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, expirationDateFrom, expirationDateTo, sellerID, minTotalValue, maxTotalValue, productName);
		}

		/// <summary>
		/// Runs in this order: the status check against the stored copy, then the client save, then
		/// the insert or update, then a fresh read. An exception from the check stops the method
		/// before anything is written.
		/// </summary>
		public SaleBudget Save(SaleBudget sale)
		{
			// When SaleOrderID is positive, the stored quote must still carry the
			// submitted status. Otherwise the save is rejected and the user is asked to reload, so
			// a stale form cannot overwrite a status change made elsewhere.
			if(sale.SaleOrderID > 0 && Get(sale.SaleBudgetID).Status != sale.Status)
			{
				throw new Exception("Já existe uma versão mais atual deste pedido. Por favor, recarregue a página e tente novamente.");
			}

			// A null NoClient counts the same as false. In both cases sale.Client is saved through
			// ClientBusiness before the budget row, so the budget is written after its client.
			if (!sale.NoClient.HasValue || !sale.NoClient.Value)
			{
				var _businessClient = new ClientBusiness(installAttributes, logger);
				_businessClient.SaveForSale(sale.Client, true);
			}

			// A SaleBudgetID of 0 marks a new budget and is inserted. Any other value updates the
			// existing row.
			if (sale.SaleBudgetID == 0)
			{
				var _dataAccess = new SaleBudgetDataAccess(installAttributes, logger);
				_dataAccess.Insert(sale);
			}
			else
			{
				var _dataAccess = new SaleBudgetDataAccess(installAttributes, logger);
				_dataAccess.Update(sale);
			}


			// The result is read back by sale.SaleBudgetID. For a new budget, that property must
			// hold the new ID once Insert returns, or the read will not find the row.
			return this.Get(sale.SaleBudgetID);
		}
		/// <summary>
		/// Builds the filled budget HTML. With returnHtml true it returns that markup; otherwise it
		/// renders a PDF, uploads it and returns the string that AmazonHelper.UploadByteArray gives
		/// back.
		/// </summary>
		public string GetPrintableSaleBudget(int saleBudgetID, bool returnHtml)
		{
			var budgetPrintable = this.GetSaleBudgetPrintable(saleBudgetID);

			var htmlBudget = Application.GetHtmlTemplate("SaleBudgetTemplate.html", installAttributes.SourceId);
			// Each public property of SaleBudgetPrintable replaces its "[Name]" token. The cast
			// means every property must be a string, or this line throws InvalidCastException. A
			// null value removes the token from the template.
			foreach (var propertyInfo in budgetPrintable.GetType().GetProperties())
			{
				htmlBudget = htmlBudget.Replace("[" + propertyInfo.Name + "]", (string)propertyInfo.GetValue(budgetPrintable, null));
			}

			// Two product-signature lookups decide the branding. If either the Pdv or the
			// EmissorDeNotas signature is present, the paid-tier layout applies.
			var hasPdvProductSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.Pdv);
			var hasEmissorNotasProductSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.EmissorDeNotas);
			var isWhiteLabel = this.installAttributes.IsWhiteLabel;

			// With a signature, "by-free" gets "display: none;" prepended to its style, and "by"
			// has that prefix removed, so the "by" block shows instead.
			if(hasPdvProductSignature || hasEmissorNotasProductSignature)
			{
				htmlBudget = htmlBudget.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
				htmlBudget = htmlBudget.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
			}

			// The white-label step runs after the signature step. It prepends "display: none;" to
			// both blocks, so neither shows, whatever the signature step did.
			if (isWhiteLabel)
			{
				htmlBudget = htmlBudget.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
				htmlBudget = htmlBudget.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
			}

			// Returning here skips the company configuration read, PDF rendering and upload
			// entirely.
			if (returnHtml) return htmlBudget;

			var dataAccessCompanyConfiguration = new CompanyConfigurationDataAccess(this.installAttributes, this.logger);
			var companyConfiguration = dataAccessCompanyConfiguration.Get();

			var fileName = string.Format("Orçamento de Venda {0}", saleBudgetID);
			// The PDF paper size is the company's DefaultPrintFormat cast to PaperSizeEnum.
			// SendSaleBudgetEmails instead uses A4 with different numeric arguments.
			byte[] pdfBudget = PDF.HtmlToPdf(htmlBudget, fileName, null, 14, 14, 3.5, 3.5, (PaperSizeEnum)companyConfiguration.DefaultPrintFormat, string.Format("Orçamento: {0}", saleBudgetID));

			var typeOfFile = "pdf";
			// Budget 42 gives "Orçamento de Venda 42", which becomes "orçamento-de-venda-42". The
			// accent is kept.
			fileName = fileName.ToLower().Replace(' ', '-');

			// The stored name adds DateTime.Now.Ticks, for example
			// "orçamento-de-venda-42-<ticks>.pdf". Each call therefore uploads a new object rather
			// than reusing a fixed key.
			return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.TablesDefaultStructure,
					installAttributes.ClientId,
					string.Format("{0}-{1}.{2}", fileName, DateTime.Now.Ticks, typeOfFile), pdfBudget, null);

		}

		/// <summary>
		/// Renders the same budget data into two templates: the email template becomes the message
		/// body, and the budget template becomes the PDF attachment. email is required, while
		/// emailCC and emailPlus are optional CC addresses.
		/// </summary>
		public void SendSaleBudgetEmails(int saleBudgetID, string email, string emailCC, string emailPlus)
		{
			// Declared outside the try so the finally block can dispose the PDF stream. That
			// happens only after SendEmail has read the attachment.
			MemoryStream ms = null;

			try
			{
				var attachmentFileName = string.Format("Orcamento_venda_{0}.pdf", saleBudgetID);
				var fileName = string.Format("Orçamento de Venda {0}", saleBudgetID);

				var budgetPrintable = this.GetSaleBudgetPrintable(saleBudgetID);

				var htmlEmail = Application.GetEmailTemplate("SaleBudget.html", installAttributes.SourceId);
				var htmlBudget = Application.GetHtmlTemplate("SaleBudgetTemplate.html", installAttributes.SourceId);

				// Both templates take the same values in one pass. Each property is read twice,
				// and it must be a string for the cast to succeed.
				foreach (var propertyInfo in budgetPrintable.GetType().GetProperties())
				{
					htmlEmail = htmlEmail.Replace("[" + propertyInfo.Name + "]", (string)propertyInfo.GetValue(budgetPrintable, null));
					htmlBudget = htmlBudget.Replace("[" + propertyInfo.Name + "]", (string)propertyInfo.GetValue(budgetPrintable, null));
				}

				var hasPdvProductSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.Pdv);
				var hasEmissorNotasProductSignature = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.EmissorDeNotas);
				var isWhiteLabel = this.installAttributes.IsWhiteLabel;

				// Applies the same signature and white-label rules as GetPrintableSaleBudget to
				// both the email body and the attachment, in the same order.
				if(hasPdvProductSignature || hasEmissorNotasProductSignature)
				{
					htmlEmail = htmlEmail.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					htmlEmail = htmlEmail.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");

					htmlBudget = htmlBudget.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					htmlBudget = htmlBudget.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
				}

				if (isWhiteLabel)
				{
					htmlEmail = htmlEmail.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					htmlEmail = htmlEmail.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");

					htmlBudget = htmlBudget.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					htmlBudget = htmlBudget.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
				}

				var attachments = new List<Attachment>();

				// An empty rendered budget template produces no attachment, and the email is sent
				// without one.
				if (!string.IsNullOrEmpty(htmlBudget))
				{
					// The Attachment reads from this stream, so the stream must stay open until
					// the send finishes.
					ms = new MemoryStream(PDF.HtmlToPdf(htmlBudget, fileName, null, 1.5, 1.5, 0, 0, PaperSizeEnum.A4, ""));

					var att = new Attachment(ms, new ContentType("application/pdf"));

					// The attached file is named without the accent, for example
					// "Orcamento_venda_42.pdf". The subject keeps it.
					att.ContentDisposition.FileName = attachmentFileName;

					attachments.Add(att);
				}

				var configEmail = EmailConfig.CreateFromAppSettings(null);

				// The sender address comes from Application.GetEmailRedirectClient for this
				// install's domain and source, not from the appsettings configuration.
				configEmail.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
				// MailAddress throws for a null, empty or malformed address. The catch below turns
				// that into an InvalidOperationException.
				configEmail.ToAddressList.Add(new MailAddress(email));

				if (!string.IsNullOrEmpty(emailCC))
				{
					configEmail.CCAddressList.Add(new MailAddress(emailCC));
				}

				// emailPlus is added as a second CC, not as another To recipient.
				if (!string.IsNullOrEmpty(emailPlus))
				{
					configEmail.CCAddressList.Add(new MailAddress(emailPlus));
				}

				// The company's alternative name is preferred, with the official name as fallback.
				// An example subject is "<alternative name> - Orçamento de Venda 42".
				var subject = (string.IsNullOrEmpty(budgetPrintable.CompanyAlternativeName) ? budgetPrintable.CompanyOfficialName : budgetPrintable.CompanyAlternativeName) + " - " + fileName;

				Application.SendEmail(this.logger, configEmail, subject, htmlEmail, true, attachments);
			}
			catch (Exception e)
			{
				// Every failure, including template, PDF or address errors, is logged. It is then
				// rethrown as InvalidOperationException with the original exception as the inner
				// one.
				logger.WriteError(e, "Erro ao enviar e-mail do orçamento de venda -- " + e.Message, null, MethodInfo.GetCurrentMethod());

				throw new InvalidOperationException("Erro ao enviar e-mail do orçamento de venda -- " + e.Message, e);
			}
			finally
			{
				if (ms != null)
				{
					ms.Dispose();
				}
			}
		}

		public void Cancel(int saleBudgetID)
		{
			var _saleBudgetDataAccess = new SaleBudgetDataAccess(installAttributes, logger);
			_saleBudgetDataAccess.Cancel(saleBudgetID);
		}

		public void UpdateClientInfo(int saleBudgetID, int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
		{
			var _saleBudgetDataAccess = new SaleBudgetDataAccess(installAttributes, logger);
			_saleBudgetDataAccess.UpdateClientInfo(saleBudgetID, clientID, officialName, personEntityType, cpf, documentNumber, cnpj, ie, suframa);
		}

		public void UpdateBillingAddress(int saleBudgetID, ClientAddress billingAddress)
		{
			var _saleBudgetDataAccess = new SaleBudgetDataAccess(installAttributes, logger);
			_saleBudgetDataAccess.UpdateBillingAddress(saleBudgetID, billingAddress);
		}

		public void UpdateDeliveryAddress(int saleBudgetID, ClientAddress deliveryAddress)
		{
			var _saleBudgetDataAccess = new SaleBudgetDataAccess(installAttributes, logger);
			_saleBudgetDataAccess.UpdateDeliveryAddress(saleBudgetID, deliveryAddress);
		}

		/// <summary>
		/// Builds every placeholder value used by the two templates. Most are HTML fragments with
		/// labelled spans; user-entered text is HTML-encoded first. A value the budget lacks, such
		/// as a missing client or address, leaves its property unset, so its placeholder is
		/// removed.
		/// </summary>
		private SaleBudgetPrintable GetSaleBudgetPrintable(int saleBudgetID)
		{
			var sale = this.Get(saleBudgetID);
			var budgetPrintable = new SaleBudgetPrintable();

			budgetPrintable.CompanyLogo = AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId, logger: null);

			var companyConfigurationBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
			// Company configuration is always read with ID 1 and false as the second argument.
			var companyConfiguration = companyConfigurationBusiness.Get(1, false);

			budgetPrintable.CompanyOfficialName = Application.FormatOrEmpty(companyConfiguration.OfficialName);
			budgetPrintable.CompanyAlternativeName = Application.FormatOrEmpty(companyConfiguration.AlternativeName);
			budgetPrintable.CompanyCnpj = Application.FormatOrEmpty(companyConfiguration.Cnpj);
			budgetPrintable.CompanyPhone = Application.FormatOrEmpty(companyConfiguration.Phone);
						
			var companyAddressBusiness = new CompanyAddressBusiness(installAttributes, logger);
			var companyAddresses = companyAddressBusiness.List();

			// Takes the first company address with InFatAddress above zero. If there is none, both
			// company address properties stay null.
			var companyAddress = companyAddresses
				.Where(x => x.InFatAddress > 0)
				.FirstOrDefault();

			if (companyAddress != null)
			{
				// Empty when the street name is empty; otherwise "street, number".
				budgetPrintable.CompanyAddressFirstPart = !string.IsNullOrEmpty(companyAddress.StreetName) ?
					string.Format("{0}, {1}", companyAddress.StreetName, companyAddress.StreetNumber) : string.Empty;
				// The condition checks CompanyFullAddress, but the text printed is "zip - city -
				// UF".
				budgetPrintable.CompanyAddressSecondPart = !string.IsNullOrEmpty(companyAddress.CompanyFullAddress) ?
					string.Format("{0} - {1} - {2}", companyAddress.ZipCode, companyAddress.City, companyAddress.StateUF) : string.Empty;
			}


			budgetPrintable.SaleBudgetID = saleBudgetID.ToString();

			// The ordering date is preferred and the issue date is the fallback. Delivery and
			// expiration dates become empty strings when absent.
			var date = sale.OrderingDate.HasValue ? sale.OrderingDate.Value.ToString("dd/MM/yyyy") : sale.IssueDate.ToString("dd/MM/yyyy");
			var deliveryDate = sale.DeliveryDate.HasValue ? sale.DeliveryDate.Value.ToString("dd/MM/yyyy") : string.Empty;
			var expirationDate = sale.ExpirationDate.HasValue ? sale.ExpirationDate.Value.ToString("dd/MM/yyyy") : string.Empty;

			// The three dates are concatenated in order. Each goes through FormatOrEmpty with its
			// own labelled span as the format.
			budgetPrintable.BudgetDates =
				Application.FormatOrEmpty(date, "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Emissão:</span>{0}") +
				Application.FormatOrEmpty(deliveryDate, "<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de entrega:</span>{0}") +
				Application.FormatOrEmpty(expirationDate, "<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de validade:</span>{0}");

			if (sale.Seller != null)
			{
				// For the seller, OfficialName is preferred over Name. The client line below
				// prefers Name over OfficialName.
				budgetPrintable.Seller = Application.FormatOrEmpty(WebUtility.HtmlEncode(!string.IsNullOrEmpty(sale.Seller.OfficialName) ? sale.Seller.OfficialName : sale.Seller.Name), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Vendedor: </span>{0}");
			}

			if (sale.Client != null)
			{
				budgetPrintable.Name = Application.FormatOrEmpty(WebUtility.HtmlEncode(string.IsNullOrEmpty(sale.Client.Name) ? sale.Client.OfficialName : sale.Client.Name), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Cliente: </span>{0}");

				if (sale.Client.PersonEntityType == PersonEntityTypesEnum.Legal)
				{
					// IE prints only when it is not empty, the billing address exists and has a
					// state, and Validation.IsIe accepts it for that state. Otherwise an empty
					// string is passed on.
					var ie = !Validation.IsIeEmpty(sale.Client.Ie) && sale.BillingAddress != null && !string.IsNullOrEmpty(sale.BillingAddress.State) && Validation.IsIe(sale.BillingAddress.State, sale.Client.Ie) ? sale.Client.Ie : string.Empty;

                    budgetPrintable.Documents = Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.Client.Cnpj), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CNPJ: </span>{0}") +
						Application.FormatOrEmpty(WebUtility.HtmlEncode(ie), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>IE: </span>{0}");
				}
				else
				{
					// Any type other than Legal prints CPF and RG (DocumentNumber) instead of CNPJ
					// and IE.
					budgetPrintable.Documents = Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.Client.Cpf), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CPF: </span>{0}") +
												Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.Client.DocumentNumber), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>RG: </span>{0}");
				}

				// The contact block is added only if email or phone is non-empty.
				if (!string.IsNullOrEmpty(sale.Client.Email) || !string.IsNullOrEmpty(sale.Client.Phone))
				{
					budgetPrintable.Contacts =
						"<div class=\"contact\" style=\" float: left; width: 100%; \">" +
						"   <p style=\" font: bold 10px 'Verdana', 'Arial'; color: #000000; margin: 0 0 5px; \">" +
						Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.Client.Email), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>E-Mail: </span>{0}") +
						Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.Client.Phone), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Telefone: </span>{0}") +
						"   </p>" +
						"</div>";
				}
			}

			// Billing and delivery addresses use identical layouts: the first part has street,
			// number and complement, and the second has district, CEP, city and state.
			if (sale.BillingAddress != null)
			{
				budgetPrintable.BillingAddressFirstPart = 
					Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.BillingAddress.Address), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}") +
					Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.BillingAddress.Number), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}") +
					Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.BillingAddress.Complement), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}");

				budgetPrintable.BillingAddressSecondPart = Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.BillingAddress.District), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}") +
															Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.BillingAddress.Zipcode), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}") +
															Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.BillingAddress.City), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}") +
															Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.BillingAddress.State), "<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}");
			}

			if (sale.DeliveryAddress != null)
			{
                budgetPrintable.DeliveryAddressFirstPart = 
					Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.DeliveryAddress.Address), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}") +
					Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.DeliveryAddress.Number), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}") +
					Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.DeliveryAddress.Complement), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}");

				budgetPrintable.DeliveryAddressSecondPart = Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.DeliveryAddress.District), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}") +
															Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.DeliveryAddress.Zipcode), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}") +
															Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.DeliveryAddress.City), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}") +
															Application.FormatOrEmpty(WebUtility.HtmlEncode(sale.DeliveryAddress.State), "<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}");
			}

			// Eight format slots for each item. Slots 0 to 6 fill one table row, and slot 7 holds
			// an optional observation row that follows it.
			var strItemPrintThrow =
				"<tr>" +
				"<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{0}</td>" +
				"<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{1}</td>" +
				"<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{2}</td>" +
				"<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{3}</td>" +
				"<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {4}</td>" +
				"<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {5}</td>" +
				"<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {6}</td></tr>{7}";

			var sbItemsPrint = new StringBuilder();
			decimal totalAmount = 0;
			decimal totalValue = 0;
			// Each item must have Item and ItemUnit set. A grid item also needs Size and Color,
			// because they are read without null checks.
			foreach (var item in sale.Items)
			{
				// For an item with a grid (ItemGridID above 0), the size and color are appended,
				// as in "Shirt (M | Blue)".
				sbItemsPrint.AppendFormat(strItemPrintThrow,
					WebUtility.HtmlEncode(item.Item.BarCode), WebUtility.HtmlEncode(item.Item.Name + (item.ItemGrid != null && item.ItemGrid.ItemGridID > 0 ? " (" + item.ItemGrid.Size.Name + " | " + item.ItemGrid.Color.Name + ")" : string.Empty)),
					WebUtility.HtmlEncode(item.ItemUnit.Name), item.Amount.ToString("#,##0.000"), item.Value.ToString("#,##0.00"), item.Discount.ToString("#,##0.00"), item.Total.ToString("#,##0.00"),
					Application.FormatOrEmpty(WebUtility.HtmlEncode(item.Observation), "<tr valign=\"top\"><td></td><td colspan=\"6\" style=\" font-weight: normal; padding-bottom: 2px; padding-top: 2px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">OBS: {0}</td></tr>"));

				// The summed item value uses Subtotal, while each row prints Total, so the two can
				// differ when items carry discounts.
				totalAmount += item.Amount;
				totalValue += item.Subtotal;
			}


			budgetPrintable.Items = sbItemsPrint.ToString();

			budgetPrintable.ItemsTotalAmount = totalAmount.ToString("#,##0.000");
			budgetPrintable.ItemsTotalValue = totalValue.ToString("#,##0.00");

			// Discount, shipping, taxes and total are taken from the budget itself, not recomputed
			// from the items.
			budgetPrintable.TotalDiscountValue = sale.Discount.ToString("#,##0.00");
			budgetPrintable.TotalShippingValue = sale.Shipping.ToString("#,##0.00");
			budgetPrintable.TotalGeneralTaxesValue = sale.GeneralTaxes.ToString("#,##0.00");
			budgetPrintable.TotalValue = sale.Total.ToString("#,##0.00");

			var strPaymentThrow =
				"<tr valign=\"top\"><td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; white-space: nowrap;\">{0}</td>" +
				"<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{1}</td>" +
				"<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{2}</td>" +
				"<td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{3}</td></tr>";

			var sbPaymentsPrint = new StringBuilder();
			// The first column reads, for example, "Type (Condition) [1 / 3]" for the first of
			// three installments. The whole label is HTML-encoded.
			foreach (var installment in sale.Installments)
			{
				sbPaymentsPrint.AppendFormat(strPaymentThrow,
					WebUtility.HtmlEncode(string.Format("{0} ({1}) [", installment.PaymentType.Name, installment.PaymentCondition.Name) +
					installment.InstallmentNumber + " / " + installment.InstallmentCount + "]"),
					installment.Date.ToString("dd/MM/yyyy"),
					installment.Value.ToString("#,##0.00"),
					WebUtility.HtmlEncode(installment.Description));
			}

			budgetPrintable.Installments = sbPaymentsPrint.ToString();

			// Text with no newline is rewrapped by FormatBudgetObservation. Text that already has
			// line breaks is kept as written. Either result is HTML-encoded.
			budgetPrintable.Observation = WebUtility.HtmlEncode(Application.FormatOrEmpty(sale.Observation, "").IndexOf("\n") == -1 ?
				FormatBudgetObservation(Application.FormatOrEmpty(sale.Observation, "")) :
				Application.FormatOrEmpty(sale.Observation, ""));

			// The footer timestamp uses installAttributes.GetNow(), not the server clock.
			budgetPrintable.FootPrintDate = this.installAttributes.GetNow().ToString("dd/MM/yyyy HH:mm:ss");

			return budgetPrintable;
		}

		public void UpdateObservation(int saleBudgetID, string observation)
		{
			var _saleBudgetDataAccess = new SaleBudgetDataAccess(installAttributes, logger);
			_saleBudgetDataAccess.UpdateObservation(saleBudgetID, observation);
		}

		/// <summary>
		/// Word-wraps text with no newlines by splitting on single spaces and rejoining the words.
		/// A new line starts with the first word after the current line has grown past 120
		/// characters. A line can therefore exceed 120 characters by up to one word.
		/// </summary>
		private string FormatBudgetObservation(string budgetObservation)
		{
			string[] words = budgetObservation.Split(' ');
			string currentLine = "";
			budgetObservation = "";
			for (int index = 0; index < words.Length; ++index)
			{
				// Example: a line at 118 characters takes "abcde" and reaches 124. The next word
				// goes after Environment.NewLine and starts the new line's length count.
				if (currentLine.Length > 120)
				{
					budgetObservation = budgetObservation + Environment.NewLine + words[index].Trim();
					currentLine = words[index].Trim();
				}
				else
				{
					// Runs of spaces produce empty tokens. These add no separator, so repeated
					// spaces collapse to one, and the first word gets no leading space.
					budgetObservation += string.Concat((index == 0 || words[index].Trim() == "" ? "" : " "), words[index].Trim());
					currentLine = currentLine + (index == 0 || words[index].Trim() == "" ? "" : " ") + words[index].Trim();
				}
			}
			return budgetObservation;
		}

		/// <summary>
		/// Returns the bytes of a one-sheet workbook. Row 0 is the header, then one row per
		/// exported budget, then a total row, and padding fills the sheet through row 20.
		/// </summary>
		public byte[] Export(DownloadFileInfo downloadFileInfo, string searchTerm = null, int? statusID = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, DateTime? expirationDateFrom = null, DateTime? expirationDateTo = null, int? sellerID = null)
		{
			// Defaults to the binary xls format (HSSF). Only the Xlsx file type switches to XSSF.
			IWorkbook workbook = new HSSFWorkbook();
			if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
			{
				workbook = new XSSFWorkbook();
			}

			ISheet sheet = workbook.CreateSheet("Plan 1");

			var rowIndex = 0;
			var row = sheet.CreateRow(rowIndex);

			IFont fontWhite = workbook.CreateFont();
			fontWhite.FontHeightInPoints = 12;
			fontWhite.FontName = "Arial";
			fontWhite.IsBold = true;

			// Both styles share one bold 12pt Arial font. The header is grey and centered, and
			// cellStyleOrange, which has a LightGreen fill, right-aligns the total row.
			ICellStyle cellStyleWhite = workbook.CreateCellStyle();
			cellStyleWhite.FillForegroundColor = IndexedColors.Grey25Percent.Index;
			cellStyleWhite.FillPattern = FillPattern.SolidForeground;
			cellStyleWhite.Alignment = HorizontalAlignment.Center;
			cellStyleWhite.SetFont(fontWhite);

			ICellStyle cellStyleOrange = workbook.CreateCellStyle();
			cellStyleOrange.FillForegroundColor = IndexedColors.LightGreen.Index;
			cellStyleOrange.FillPattern = FillPattern.SolidForeground;
			cellStyleOrange.Alignment = HorizontalAlignment.Right;
			cellStyleOrange.SetFont(fontWhite);

			var columns = new List<ExportColumnInfo>();
			columns.Add(new ExportColumnInfo { Name = "Número" });
			columns.Add(new ExportColumnInfo { Name = "Status" });
			columns.Add(new ExportColumnInfo { Name = "Cliente" });
			columns.Add(new ExportColumnInfo { Name = "Data Emissão" });
			columns.Add(new ExportColumnInfo { Name = "Data de Validade" });
			columns.Add(new ExportColumnInfo { Name = "Valor Total" });

			// Column positions here must match the cell indexes 0 to 5 written for each data row
			// below.
			for (var i = 0; i < columns.Count; i++)
			{
				var cell = row.CreateCell(i);
				cell.SetCellValue(columns[i].Name);
				cell.CellStyle = cellStyleWhite;
			}

			var sales = new SaleBudgetDataAccess(installAttributes, logger).Export(searchTerm, statusID, officialName, issueDateFrom, issueDateTo, billingDateFrom,
				billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, expirationDateFrom, expirationDateTo, sellerID);

			double valueTotal = 0;

			foreach (var item in sales)
			{
				rowIndex++;
				row = sheet.CreateRow(rowIndex);

				row.CreateCell(0).SetCellValue(item.SaleBudgetID);
				row.CreateCell(1).SetCellValue(item.SaleBudgetStatus);
				row.CreateCell(2).SetCellValue(item.Client);
				row.CreateCell(3).SetCellValue(item.IssueDate.ToString("dd/MM/yyyy"));
				row.CreateCell(4).SetCellValue(item.ValidityDate.ToString("dd/MM/yyyy"));
				// ValueTotal is converted to double for the numeric cell and for the running sum.
				row.CreateCell(5).SetCellValue((double)item.ValueTotal);

				valueTotal += (double)item.ValueTotal;
			}
			              
			// The total row follows directly after the last data row. With no budgets, it lands on
			// row 1.
			rowIndex++;
			row = sheet.CreateRow(rowIndex);
			row.CreateCell(0).SetCellValue("");
			row.CreateCell(1).SetCellValue("");
			row.CreateCell(2).SetCellValue("");
			row.CreateCell(3).SetCellValue("");
			row.CreateCell(4).SetCellValue("Total ");
			// The total is written as text formatted with N2, while data rows hold numbers. It
			// uses the current culture's separators.
			row.CreateCell(5).SetCellValue(valueTotal.ToString("N2"));

			foreach (var cell in row.Cells)
			{
				cell.CellStyle = cellStyleOrange;
			}
                    
			// Pads the sheet to rows 0 through 20 with space-only cells in columns 0 and 1. For
			// example, with three budgets the total sits on row 4 and rows 5 through 20 are
			// padding.
			while (rowIndex < 20)
			{
				rowIndex++;
				row = sheet.CreateRow(rowIndex);
				row.CreateCell(0).SetCellValue(" ");
				row.CreateCell(1).SetCellValue(" ");
			}

			// Sizing runs after all rows exist, so widths account for the data, total and padding
			// rows.
			for (var i = 0; i < columns.Count; i++)
			{
				sheet.AutoSizeColumn(i);
			}

			byte[] excelBytes;
			// Workbook.Write serializes into the memory stream, and ToArray copies the bytes out
			// before the using block disposes the stream.
			using (var memoryObj = new MemoryStream())
			{
				workbook.Write(memoryObj);
				excelBytes = memoryObj.ToArray();
			}

			return excelBytes;
		}
	}
}
