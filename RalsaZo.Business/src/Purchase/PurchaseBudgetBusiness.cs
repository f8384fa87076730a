/*
 * Purchase budgets are loaded, saved, cancelled and partly updated by delegating to
 * PurchaseBudgetDataAccess, which is created fresh on every call from the shared install
 * attributes and logger. The same budget is also turned into printable HTML:
 * GetPurchaseBudgetPrintable flattens it into string properties, and the print and e-mail methods
 * substitute those into templates by reflection. The print path returns the HTML or converts it to
 * a PDF and uploads it. The e-mail path builds a PDF attachment and sends it. Export writes a
 * filtered list of budgets to an .xls or .xlsx workbook and returns its bytes.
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
using RalsaZo.DataAccess.Purchase;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;
using RalsaZo.Models.Purchase;
using RalsaZo.Utils;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Extensions;
using RalsaZo.Models.UpStore;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Business.Purchase
{
	/// <summary>
	/// Holds no state besides the two injected dependencies, so an instance can be reused across
	/// calls and each operation reaches the data layer independently.
	/// </summary>
	public class PurchaseBudgetBusiness
	{
		/// <summary>
		/// Supplies the per-install context used throughout: SourceId selects templates, ClientId
		/// selects storage and the logo, Domain selects the sender address, IsWhiteLabel controls
		/// branding, and GetNow stamps printouts.
		/// </summary>
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public PurchaseBudgetBusiness(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		public Models.Purchase.PurchaseBudget Get(int purchaseBudgetID)
		{
			return new PurchaseBudgetDataAccess(installAttributes, logger).Get(purchaseBudgetID);
		}

		public List<Models.Purchase.PurchaseBudget> List()
		{
			return new PurchaseBudgetDataAccess(installAttributes, logger).List();
		}

		/// <summary>
		/// Every filter is optional and passed through unchanged to the data layer in the same
		/// order, with page 1 and 20 rows as defaults. Any change to the data access signature must
		/// keep this positional order aligned.
		/// </summary>
		public PagedList<Models.Purchase.PurchaseBudget> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? status = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, DateTime? expirationDateFrom = null, DateTime? expirationDateTo = null, double? minTotalValue = null, double? maxTotalValue = null, string productName = null)
		{
			PurchaseBudgetDataAccess purchaseBudgetDataAccess = new PurchaseBudgetDataAccess(installAttributes, logger);
			return purchaseBudgetDataAccess.GetPagedList(page, pageSize, searchTerm, status, officialName, issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, expirationDateFrom, expirationDateTo, minTotalValue, maxTotalValue, productName);
		}

		/// <summary>
		/// Runs in a fixed order: a status check that can abort, then the supplier save, then
		/// insert or update, then a reload. A throw from the status check leaves both the supplier
		/// and the budget untouched.
		/// </summary>
		public Models.Purchase.PurchaseBudget Save(Models.Purchase.PurchaseBudget purchase)
		{
			// Loads the stored record for purchase.PurchaseOrderID and compares its Status with
			// the incoming one. Any difference throws, so a caller holding a stale status must
			// reload before saving.
			if (purchase.PurchaseOrderID > 0 && this.Get(purchase.PurchaseOrderID).Status != purchase.Status)
			{
				throw new Exception("Já existe uma versão mais atual deste pedido. Por favor, recarregue a página e tente novamente.");
			}
			// The supplier is persisted before the budget row, so the budget insert or update sees
			// the supplier in its current saved state.
			new Person.SupplierBusiness(installAttributes, logger).SaveForPurchase(purchase.Supplier);
			// An ID of zero marks a new budget and anything else an existing one. No other check
			// distinguishes the two cases.
			if (purchase.PurchaseBudgetID == 0)
			{
				new PurchaseBudgetDataAccess(installAttributes, logger).Insert(purchase);
			}
			else
			{
				new PurchaseBudgetDataAccess(installAttributes, logger).Update(purchase);
			}
			// Reloads by purchase.PurchaseBudgetID, so after an insert the returned object
			// reflects the new row only if that ID has been set on the passed instance by then.
			return this.Get(purchase.PurchaseBudgetID);
		}

		/// <summary>
		/// With returnHtml true the filled template is returned as-is. Otherwise it becomes a PDF,
		/// is uploaded, and the upload helper's return value is passed back.
		/// </summary>
		public string GetPrintablePurchaseBudget(int purchaseBudgetID, bool returnHtml)
		{
			PurchaseBudgetPrintable purchaseBudgetPrintable = this.GetPurchaseBudgetPrintable(purchaseBudgetID);
			string html = Application.GetHtmlTemplate("PurchaseBudgetTemplate.html", installAttributes.SourceId);
			// Every public property of PurchaseBudgetPrintable is treated as a placeholder named
			// "[PropertyName]". The cast to string means a non-string property would throw
			// InvalidCastException here. A property left null makes Replace delete its placeholder
			// from the output.
			PropertyInfo[] properties = purchaseBudgetPrintable.GetType().GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				html = html.Replace("[" + propertyInfo.Name + "]", (string)propertyInfo.GetValue(purchaseBudgetPrintable, null));
			}
			bool hasFullSignature = new Configuration.InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.RalsaZo);
			bool hasLiteSignature = new Configuration.InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.RalsaZoLite);
			bool isWhiteLabel = installAttributes.IsWhiteLabel;
			// The single | evaluates both checks, and either signature is enough. When one is
			// present, the "by-free" block is hidden and the "by" block is shown by removing its
			// leading display: none;.
			if (hasFullSignature | hasLiteSignature)
			{
				html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
				html = html.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
			}
			// Runs after the signature step and hides both branding blocks whatever that step did.
			// For a white-label install the HTML therefore ends with no branding either way.
			if (isWhiteLabel)
			{
				html = html.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
				html = html.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
			}
			if (returnHtml)
			{
				return html;
			}
			CompanyConfiguration companyConfiguration = new CompanyConfigurationDataAccess(installAttributes, logger).Get();
			string title = string.Format("Orçamento de Compra {0}", purchaseBudgetID);
			// Margins are 14, 14, 3.5 and 3.5, and the paper size comes from the company's
			// DefaultPrintFormat cast to PaperSizeEnum. The e-mail attachment instead uses A4 with
			// 1.5, 1.5, 0 and 0.
			byte[] document = PDF.HtmlToPdf(html, title, null, 14.0, 14.0, 3.5, 3.5, (PaperSizeEnum)companyConfiguration.DefaultPrintFormat, string.Format("Orçamento: {0}", purchaseBudgetID));
			string extension = "pdf";
			// Example: for budget 42 the title "Orçamento de Compra 42" becomes
			// "orçamento-de-compra-42". The stored name is then
			// "orçamento-de-compra-42-<ticks>.pdf", and the tick count keeps repeated prints from
			// colliding.
			title = title.ToLower().Replace(' ', '-');
			return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.Files, installAttributes.ClientId, string.Format("{0}-{1}.{2}", title, DateTime.Now.Ticks, extension), document, null);
		}

		/// <summary>
		/// email is required and always becomes the To address. emailCC and emailPlus are optional
		/// CC addresses, skipped when null or empty. Any failure, including a malformed address, is
		/// logged and rethrown wrapped in InvalidOperationException.
		/// </summary>
		public void SendPurchaseBudgetEmails(int purchaseBudgetID, string email, string emailCC, string emailPlus)
		{
			// Declared outside the try so the finally can dispose it after SendEmail has consumed
			// the attachment. Disposing it earlier would leave the attachment with a closed
			// stream.
			MemoryStream memoryStream = null;
			try
			{
				string fileName = string.Format("Orcamento_compra_{0}.pdf", purchaseBudgetID);
				string title = string.Format("Orçamento de Compra {0}", purchaseBudgetID);
				string emailBody = Application.GetEmailTemplate("PurchaseBudget.html", installAttributes.SourceId);
				string documentHtml = Application.GetHtmlTemplate("PurchaseBudgetTemplate.html", installAttributes.SourceId);
				PurchaseBudgetPrintable purchaseBudgetPrintable = this.GetPurchaseBudgetPrintable(purchaseBudgetID);
				PropertyInfo[] properties = purchaseBudgetPrintable.GetType().GetProperties();
				// The same printable values fill both the e-mail body and the attached document,
				// so one reflection pass serves both templates.
				foreach (PropertyInfo propertyInfo in properties)
				{
					emailBody = emailBody.Replace("[" + propertyInfo.Name + "]", (string)propertyInfo.GetValue(purchaseBudgetPrintable, null));
					documentHtml = documentHtml.Replace("[" + propertyInfo.Name + "]", (string)propertyInfo.GetValue(purchaseBudgetPrintable, null));
				}
				bool hasFullSignature = new Configuration.InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.RalsaZo);
				bool hasLiteSignature = new Configuration.InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(UpStoreEnum.RalsaZoLite);
				bool isWhiteLabel = installAttributes.IsWhiteLabel;
				// Applies the same branding rule as GetPrintablePurchaseBudget to both HTML
				// strings, so the body and the PDF always agree on branding.
				if (hasFullSignature | hasLiteSignature)
				{
					emailBody = emailBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					emailBody = emailBody.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
					documentHtml = documentHtml.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					documentHtml = documentHtml.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
				}
				if (isWhiteLabel)
				{
					emailBody = emailBody.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					emailBody = emailBody.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
					documentHtml = documentHtml.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
					documentHtml = documentHtml.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
				}
				// The supplier name is added to the greeting only when the mail goes to a single
				// recipient. Example: with no CC addresses and OfficialName "Acme",
				// "[ReceiverName]" becomes " Acme". If either CC is given, the placeholder is
				// removed.
				string receiverName = string.Empty;
				if (string.IsNullOrEmpty(emailCC) && string.IsNullOrEmpty(emailPlus))
				{
					// OfficialName is already HTML-encoded by GetPurchaseBudgetPrintable, so it is
					// safe to insert into the HTML body without encoding again.
					receiverName = " " + purchaseBudgetPrintable.OfficialName;
				}
				emailBody = emailBody.Replace("[ReceiverName]", receiverName);
				List<Attachment> attachments = new List<Attachment>();
				// The template has already been filled, so this check only skips the attachment
				// when the loaded template text was empty to begin with.
				if (!string.IsNullOrEmpty(documentHtml))
				{
					memoryStream = new MemoryStream(PDF.HtmlToPdf(documentHtml, title, null, 1.5, 1.5, 0.0, 0.0, PaperSizeEnum.A4, ""));
					Attachment attachment = new Attachment(memoryStream, new ContentType("application/pdf"));
					attachment.ContentDisposition.FileName = fileName;
					attachments.Add(attachment);
				}
				EmailConfig emailConfig = EmailConfig.CreateFromAppSettings(null);
				// The sender address comes from the install's domain and source, replacing
				// whatever the app-settings config set as the sender.
				emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
				emailConfig.ToAddressList.Add(new MailAddress(email));
				if (!string.IsNullOrEmpty(emailCC))
				{
					emailConfig.CCAddressList.Add(new MailAddress(emailCC));
				}
				if (!string.IsNullOrEmpty(emailPlus))
				{
					emailConfig.CCAddressList.Add(new MailAddress(emailPlus));
				}
				// Prefers the company's alternative name and falls back to the official name when
				// it is empty. Example: "Loja X - Orçamento de Compra 42".
				string subject = (string.IsNullOrEmpty(purchaseBudgetPrintable.CompanyAlternativeName) ? purchaseBudgetPrintable.CompanyOfficialName : purchaseBudgetPrintable.CompanyAlternativeName) + " - " + title;
				Application.SendEmail(logger, emailConfig, subject, emailBody, true, attachments);
			}
			catch (Exception ex)
			{
				// The original exception is logged here and also kept as InnerException of the
				// rethrown one, so callers see one message type for every failure.
				logger.WriteError(ex, "Erro ao enviar e-mail do orçamento de compra -- " + ex.Message, null, MethodBase.GetCurrentMethod(), null);
				throw new InvalidOperationException("Erro ao enviar e-mail do orçamento de compra -- " + ex.Message, ex);
			}
			finally
			{
				if (memoryStream != null)
				{
					memoryStream.Dispose();
				}
			}
		}

		public void Cancel(int purchaseBudgetID)
		{
			new PurchaseBudgetDataAccess(installAttributes, logger).Cancel(purchaseBudgetID);
		}

		public void UpdateSupplierInfo(int purchaseBudgetID, int supplierID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
		{
			new PurchaseBudgetDataAccess(installAttributes, logger).UpdateSupplierInfo(purchaseBudgetID, supplierID, officialName, personEntityType, cpf, documentNumber, cnpj, ie, suframa);
		}

		public void UpdateBillingAddress(int purchaseBudgetID, Models.Person.CompanyAddress billingAddress)
		{
			new PurchaseBudgetDataAccess(installAttributes, logger).UpdateBillingAddress(purchaseBudgetID, billingAddress);
		}

		public void UpdateDeliveryAddress(int purchaseBudgetID, Models.Person.CompanyAddress deliveryAddress)
		{
			new PurchaseBudgetDataAccess(installAttributes, logger).UpdateDeliveryAddress(purchaseBudgetID, deliveryAddress);
		}

		/// <summary>
		/// Builds every placeholder value as a ready-made HTML fragment or formatted string. Values
		/// from the budget are passed through WebUtility.HtmlEncode before they reach the markup.
		/// Fields whose source is missing are left unset and therefore removed from the template.
		/// </summary>
		private PurchaseBudgetPrintable GetPurchaseBudgetPrintable(int purchaseBudgetID)
		{
			Models.Purchase.PurchaseBudget purchaseBudget = this.Get(purchaseBudgetID);

			PurchaseBudgetPrintable purchaseBudgetPrintable = new PurchaseBudgetPrintable();
			// The logo address is derived from the client ID alone, so it is the same for every
			// budget of the install.
			purchaseBudgetPrintable.CompanyLogo = AmazonHelper.GetUrlCompanyLogo(this.installAttributes.ClientId, null);

			CompanyConfiguration companyConfiguration = new Configuration.CompanyConfigurationBusiness(this.installAttributes, this.logger).Get(1, false);
			purchaseBudgetPrintable.CompanyOfficialName = Application.FormatOrEmpty(companyConfiguration.OfficialName, "");
			purchaseBudgetPrintable.CompanyAlternativeName = Application.FormatOrEmpty(companyConfiguration.AlternativeName, "");
			purchaseBudgetPrintable.CompanyCnpj = Application.FormatOrEmpty(companyConfiguration.Cnpj, "");
			purchaseBudgetPrintable.CompanyPhone = Application.FormatOrEmpty(companyConfiguration.Phone, "");
				// Takes the first company address with InFatAddress greater than zero. When none
				// exists, both company address parts stay null and their placeholders vanish.
				RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress companyAddress = (from x in new Configuration.CompanyAddressBusiness(this.installAttributes, this.logger).List()
											 where x.InFatAddress > 0
											 select x).FirstOrDefault();
			if (companyAddress != null)
			{
				// The street part is empty when StreetName is empty. Otherwise it reads
				// "StreetName, StreetNumber".
				purchaseBudgetPrintable.CompanyAddressFirstPart = ((string.IsNullOrEmpty(companyAddress.StreetName) ? string.Empty : (companyAddress.StreetName + ", " + companyAddress.StreetNumber)));
				purchaseBudgetPrintable.CompanyAddressSecondPart = ((string.IsNullOrEmpty(companyAddress.CompanyFullAddress) ? string.Empty : (companyAddress.ZipCode + " - " + companyAddress.City + " - " + companyAddress.StateUF)));
			}
			purchaseBudgetPrintable.PurchaseBudgetID = purchaseBudgetID.ToString();
			// The ordering date, when present, takes the place of the issue date under the
			// "Emissão" label. The issue date is used only when OrderingDate has no value. All
			// dates use dd/MM/yyyy.
			string orderingDate = (!purchaseBudget.OrderingDate.HasValue) ? null : purchaseBudget.OrderingDate.Value.ToString("dd/MM/yyyy");
			string issueDate = orderingDate ?? purchaseBudget.IssueDate.ToString("dd/MM/yyyy");
			string deliveryDate = (!purchaseBudget.DeliveryDate.HasValue) ? string.Empty : purchaseBudget.DeliveryDate.Value.ToString("dd/MM/yyyy");
			string expirationDate = (!purchaseBudget.ExpirationDate.HasValue) ? string.Empty : purchaseBudget.ExpirationDate.Value.ToString("dd/MM/yyyy");
			// The three labelled dates are concatenated in the order issue, delivery, expiration.
			// Missing delivery and expiration dates are passed as empty strings to FormatOrEmpty.
			purchaseBudgetPrintable.BudgetDates = Application.FormatOrEmpty(issueDate, "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Emissão:</span>{0}") + Application.FormatOrEmpty(deliveryDate, "<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de entrega:</span>{0}") + Application.FormatOrEmpty(expirationDate, "<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de validade:</span>{0}");
			if (purchaseBudget.Supplier != null)
			{
				// Kept separately from Name so the e-mail greeting gets the bare encoded name,
				// while Name carries the "Fornecedor" label markup.
				purchaseBudgetPrintable.OfficialName = WebUtility.HtmlEncode(purchaseBudget.Supplier.OfficialName);
				purchaseBudgetPrintable.Name = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.Supplier.OfficialName), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Fornecedor: </span>{0}");
				// Legal entities show CNPJ and IE. Every other entity type shows CPF and RG, taken
				// from DocumentNumber.
				if (purchaseBudget.Supplier.PersonEntityType == PersonEntityTypesEnum.Legal)
				{
					string ieEstado = (!Validation.IsIeEmpty(purchaseBudget.Supplier.Ie) || !string.IsNullOrEmpty(purchaseBudget.BillingAddress.State) || !Validation.IsIe(purchaseBudget.BillingAddress.State, purchaseBudget.Supplier.Ie)) ? string.Empty : purchaseBudget.Supplier.Ie;
					purchaseBudgetPrintable.Documents = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.Supplier.Cnpj), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CNPJ: </span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(ieEstado), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>IE: </span>{0}");
				}
				else
				{
					purchaseBudgetPrintable.Documents = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.Supplier.Cpf), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CPF: </span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.Supplier.DocumentNumber), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>RG: </span>{0}");
				}
				// The contact block is emitted only when the supplier has an e-mail or a phone.
				// Otherwise Contacts stays null and its placeholder is removed.
				if (!string.IsNullOrEmpty(purchaseBudget.Supplier.Email) || !string.IsNullOrEmpty(purchaseBudget.Supplier.Phone))
				{
					purchaseBudgetPrintable.Contacts = "<div class=\"contact\" style=\" float: left; width: 100%; \">   <p style=\" font: bold 10px 'Verdana', 'Arial'; color: #000000; margin: 0 0 5px; \">" + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.Supplier.Email), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>E-Mail: </span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.Supplier.Phone), "<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Telefone: </span>{0}") + "   </p></div>";
				}
			}
			// Billing and delivery addresses are each split into a first part (street, number,
			// complement) and a second part (district, ZIP, city, state) so the template can lay
			// them out on two lines.
			if (purchaseBudget.BillingAddress != null)
			{
				purchaseBudgetPrintable.BillingAddressFirstPart = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.BillingAddress.Address), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.BillingAddress.Number), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.BillingAddress.Complement), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}");
				purchaseBudgetPrintable.BillingAddressSecondPart = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.BillingAddress.District), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.BillingAddress.Zipcode), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.BillingAddress.City), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.BillingAddress.State), "<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}");
			}
			if (purchaseBudget.DeliveryAddress != null)
			{
				purchaseBudgetPrintable.DeliveryAddressFirstPart = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.DeliveryAddress.Address), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.DeliveryAddress.Number), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.DeliveryAddress.Complement), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}");
				purchaseBudgetPrintable.DeliveryAddressSecondPart = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.DeliveryAddress.District), "<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.DeliveryAddress.Zipcode), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.DeliveryAddress.City), "<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}") + Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.DeliveryAddress.State), "<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}");
			}
			// Placeholders 0 to 6 are the item cells: bar code, name, unit, quantity, unit value,
			// discount and total. Placeholder 7 appends an optional observation row directly after
			// the item row.
			string itemRowTemplate = "<tr><td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{0}</td><td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{1}</td><td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{2}</td><td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{3}</td><td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {4}</td><td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {5}</td><td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {6}</td></tr>{7}";
			StringBuilder itemsBuilder = new StringBuilder();
			decimal totalAmount = 0m;
			decimal totalValue = 0m;
			// Example: two items with quantities 2 and 1.5 give an ItemsTotalAmount of "3,500".
			// Quantities use three decimals and money values use two. Note that the items total
			// sums Subtotal while each row displays Total.
			foreach (PurchaseBudgetItem budgetItem in purchaseBudget.Items)
			{
				itemsBuilder.AppendFormat(itemRowTemplate, new object[]
				{
					WebUtility.HtmlEncode(budgetItem.Item.BarCode),
					WebUtility.HtmlEncode(budgetItem.Item.Name + ((budgetItem.ItemGrid != null && budgetItem.ItemGrid.ItemGridID > 0) ? (" (" + budgetItem.ItemGrid.Size.Name + " | " + budgetItem.ItemGrid.Color.Name + ")") : string.Empty)),
					WebUtility.HtmlEncode(budgetItem.ItemUnit.Name),
					budgetItem.Amount.ToString("#,##0.000"),
					budgetItem.Value.ToString("#,##0.00"),
					budgetItem.Discount.ToString("#,##0.00"),
					budgetItem.Total.ToString("#,##0.00"),
					Application.FormatOrEmpty(WebUtility.HtmlEncode(budgetItem.Observation), "<tr valign=\"top\"><td></td><td colspan=\"6\" style=\" font-weight: normal; padding-bottom: 2px; padding-top: 2px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">OBS: {0}</td></tr>")
				});
				totalAmount += budgetItem.Amount;
				totalValue += budgetItem.Subtotal;
			}
			purchaseBudgetPrintable.Items = itemsBuilder.ToString();
			purchaseBudgetPrintable.ItemsTotalAmount = totalAmount.ToString("#,##0.000");
			purchaseBudgetPrintable.ItemsTotalValue = totalValue.ToString("#,##0.00");
			// Discount, shipping, taxes and the grand total come from the budget header rather
			// than from the item loop, so they are printed as stored and not recomputed.
			purchaseBudgetPrintable.TotalDiscountValue = purchaseBudget.Discount.ToString("#,##0.00");
			purchaseBudgetPrintable.TotalShippingValue = purchaseBudget.Shipping.ToString("#,##0.00");
			purchaseBudgetPrintable.TotalGeneralTaxesValue = purchaseBudget.GeneralTaxes.ToString("#,##0.00");
			purchaseBudgetPrintable.TotalValue = purchaseBudget.Total.ToString("#,##0.00");
			// PaymentType and PaymentCondition stay null when absent, which removes their
			// placeholders from the template.
			if (purchaseBudget.PaymentType != null)
			{
				purchaseBudgetPrintable.PaymentType = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.PaymentType.Name), "");
			}
			if (purchaseBudget.PaymentCondition != null)
			{
				purchaseBudgetPrintable.PaymentCondition = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.PaymentCondition.Name), "");
			}
			string installmentRowTemplate = "<tr valign=\"top\"><td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{0}</td><td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{1}</td><td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{2}</td><td style=\" font-weight: normal; border-bottom: 1px solid #ccc; padding-bottom: 3px; font: 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{3}</td></tr>";
			StringBuilder installmentsBuilder = new StringBuilder();
			// Each installment row is labelled with payment type, condition and position. Example:
			// "Boleto (30/60) [1 / 2]". The whole label is HTML-encoded, including the brackets
			// and numbers.
			foreach (PurchaseBudgetInstallment installment in purchaseBudget.Installments)
			{
				installmentsBuilder.AppendFormat(installmentRowTemplate, new object[]
				{
					WebUtility.HtmlEncode(string.Format("{0} ({1}) [", installment.PaymentType.Name, installment.PaymentCondition.Name) + installment.InstallmentNumber + " / " + installment.InstallmentCount + "]"),
					installment.Date.ToString("dd/MM/yyyy"),
					installment.Value.ToString("#,##0.00"),
					WebUtility.HtmlEncode(installment.Description)
				});
			}
			purchaseBudgetPrintable.Installments = installmentsBuilder.ToString();
			purchaseBudgetPrintable.Observation = Application.FormatOrEmpty(WebUtility.HtmlEncode(purchaseBudget.Observation), "");
			// Stamps the moment the printable was generated, using the install's clock rather than
			// the budget's own dates.
			purchaseBudgetPrintable.FootPrintDate = this.installAttributes.GetNow().ToString("dd/MM/yyyy HH:mm:ss");
			return purchaseBudgetPrintable;
		}

		public void UpdateObservation(int purchaseBudgetID, string observation)
		{
			new PurchaseBudgetDataAccess(this.installAttributes, this.logger).UpdateObservation(purchaseBudgetID, observation);
		}

		/// <summary>
		/// Takes the same filters as GetPagedList except the value range and product name. It
		/// returns the workbook bytes in the format chosen by downloadFileInfo.FileType.
		/// </summary>
		public byte[] Export(DownloadFileInfo downloadFileInfo, string searchTerm = null, int? statusID = null, string officialName = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null, DateTime? billingDateFrom = null, DateTime? billingDateTo = null, DateTime? cancelDateFrom = null, DateTime? cancelDateTo = null, DateTime? deliveryDateFrom = null, DateTime? deliveryDateTo = null, DateTime? expirationDateFrom = null, DateTime? expirationDateTo = null)
		{
			// Defaults to the legacy .xls format. Only an explicit Xlsx file type switches to the
			// .xlsx workbook.
			IWorkbook workbook = new HSSFWorkbook();
			if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xlsx)
			{
				workbook = new XSSFWorkbook();
			}
			ISheet sheet = workbook.CreateSheet("Plan 1");
			int rowIndex = 0;
			IRow headerRow = sheet.CreateRow(rowIndex);
			IFont font = workbook.CreateFont();
			font.FontHeightInPoints = 12.0;
			font.FontName = "Arial";
			font.IsBold = true;
			// This style (grey fill, centred, bold 12 pt Arial) is applied to header cells only.
			// Data cells keep the workbook default.
			ICellStyle cellStyle = workbook.CreateCellStyle();
			cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;
			cellStyle.FillPattern = FillPattern.SolidForeground;
			cellStyle.Alignment = HorizontalAlignment.Center;
			cellStyle.SetFont(font);
			List<ExportColumnInfo> columns = new List<ExportColumnInfo>();
			columns.Add(new ExportColumnInfo
			{
				Name = "Número"
			});
			columns.Add(new ExportColumnInfo
			{
				Name = "Status"
			});
			columns.Add(new ExportColumnInfo
			{
				Name = "Fornecedor"
			});
			columns.Add(new ExportColumnInfo
			{
				Name = "Data Emissão"
			});
			columns.Add(new ExportColumnInfo
			{
				Name = "Data de Validade"
			});
			columns.Add(new ExportColumnInfo
			{
				Name = "Valor Total"
			});
			// Header cell positions follow the list order, and the data loop below writes cells at
			// fixed indexes 0 to 5. Adding or reordering a column therefore requires changing both
			// places.
			for (int i = 0; i < columns.Count; i++)
			{
				ICell cell = headerRow.CreateCell(i);
				cell.SetCellValue(columns[i].Name);
				cell.CellStyle = cellStyle;
			}

			// Data rows start at index 1 under the header. Dates are written as dd/MM/yyyy text
			// and the total as a numeric cell converted from its stored type to double.
			foreach (PurchaseBudgetExport budgetExport in new PurchaseBudgetDataAccess(this.installAttributes, this.logger).Export(searchTerm, statusID, officialName, issueDateFrom, issueDateTo, billingDateFrom, billingDateTo, cancelDateFrom, cancelDateTo, deliveryDateFrom, deliveryDateTo, expirationDateFrom, expirationDateTo))
			{
				rowIndex++;
				IRow row = sheet.CreateRow(rowIndex);
				row.CreateCell(0).SetCellValue(budgetExport.PurchaseBudgetID);
				row.CreateCell(1).SetCellValue(budgetExport.PurchaseBudgetStatus);
				row.CreateCell(2).SetCellValue(budgetExport.Supplier);
				row.CreateCell(3).SetCellValue(budgetExport.IssueDate.ToString("dd/MM/yyyy"));
				row.CreateCell(4).SetCellValue(budgetExport.ValidityDate.ToString("dd/MM/yyyy"));
				row.CreateCell(5).SetCellValue((double)budgetExport.ValueTotal);
			}
			// Pads the sheet with blank rows until index 20, so even an empty result has 21 rows.
			// Example: with 3 records, rows 4 to 20 each get single-space cells in columns 0 and
			// 1. With 20 or more records no padding is added.
			while (rowIndex < 20)
			{
				rowIndex++;
				IRow row = sheet.CreateRow(rowIndex);
				row.CreateCell(0).SetCellValue(" ");
				row.CreateCell(1).SetCellValue(" ");
			}
			// Runs after all rows exist so the auto-size measures both the real data and the
			// header text.
			for (int j = 0; j < columns.Count; j++)
			{
				sheet.AutoSizeColumn(j);
			}
			byte[] result;
			// The workbook is serialized into a memory stream that is disposed on leaving the
			// block. The byte array is copied out first, so the returned data is unaffected.
			using (MemoryStream memoryStream = new MemoryStream())
			{
				workbook.Write(memoryStream);
				result = memoryStream.ToArray();
			}
			return result;
		}
	}
}
