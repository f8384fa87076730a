/*
 * Builds the HTML fragments for a printable sale order and imports sale orders from electronic
 * invoice XML. GetSaleOrderPrintable loads the order and the company data, HTML-encodes the
 * values, and fills a SaleOrderPrintable with labelled spans, item rows, installment rows and
 * totals. PrepareAndEnqueueFilesToImport first tries to read the upload as a ZIP archive. If that
 * fails, it imports one XML straight away through ImportSaleOrder, Save, Bill and
 * PrepareImportedSaleOrder. If it succeeds, it queues each distinct NFe XML as a background
 * process instead. PrepareImportedSaleOrder settles old installments of a billed order and links
 * an imported invoice to the order's client, addresses and items.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Fiscal;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Person;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Purchase;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Report;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace RalsaZo.Business.Sale
{
    public partial class SaleOrderBusiness
    {
        #region Impressão/Despedaçar

        /// <summary>
        /// The loaded order is returned through the out parameter so the caller can use it without
        /// loading it again. Most fields hold ready-made HTML spans, and every value taken from
        /// data is HTML-encoded before it is inserted into markup.
        /// </summary>
        private SaleOrderPrintable GetSaleOrderPrintable(int saleOrderID, out SaleOrder currentOrder)
        {
            // Every later section reads this order. Client, Seller and the addresses are checked
            // for null, but Items, Installments and IssueDate are used directly.
            currentOrder = Get(saleOrderID);

            SaleOrderPrintable saleOrderPrintable = new SaleOrderPrintable();

            // The logo URL depends only on the install's ClientId and does not depend on the
            // order.
            saleOrderPrintable.CompanyLogo = RalsaZo.Utils.AmazonHelper.GetUrlCompanyLogo(installAttributes.ClientId, null);

            // The company configuration is always read with ID 1, whichever order is printed.
            RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration companyConfiguration = new Configuration.CompanyConfigurationBusiness(installAttributes, logger).Get(1);

            // The name is HTML-encoded before FormatOrEmpty is called, so markup characters in
            // configuration values are escaped in the printout.
            saleOrderPrintable.CompanyOfficialName = WebUtility.HtmlEncode(companyConfiguration.OfficialName).FormatOrEmpty();

            saleOrderPrintable.CompanyAlternativeName = WebUtility.HtmlEncode(companyConfiguration.AlternativeName).FormatOrEmpty();
            saleOrderPrintable.CompanyCnpj = WebUtility.HtmlEncode(companyConfiguration.Cnpj).FormatOrEmpty();
            saleOrderPrintable.CompanyPhone = WebUtility.HtmlEncode(companyConfiguration.Phone).FormatOrEmpty();

            List<RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress> companyaddresses = new RalsaZo.Business.Configuration.CompanyAddressBusiness(installAttributes, logger).List();
            // Only the first address with InFatAddress greater than zero is used. If there is
            // none, both company address parts stay unset.
            RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress companyAddress = companyaddresses.Where(x => x.InFatAddress > 0).FirstOrDefault();

            if (companyAddress != null)
            {
                // Produces "Street, Number", for example "Rua A, 10". It is left empty when
                // StreetName is null or empty, even if a number exists.
                saleOrderPrintable.CompanyAddressFirstPart = string.IsNullOrEmpty(companyAddress.StreetName) ? string.Empty : WebUtility.HtmlEncode(companyAddress.StreetName + ", " + companyAddress.StreetNumber);
                // The test is on CompanyFullAddress, but the text is built from ZipCode, City and
                // StateUF, giving for example "01000-000 - Cidade - UF".
                saleOrderPrintable.CompanyAddressSecondPart = string.IsNullOrEmpty(companyAddress.CompanyFullAddress) ? string.Empty : WebUtility.HtmlEncode(companyAddress.ZipCode + " - " + companyAddress.City + " - " + companyAddress.StateUF);
            }

            saleOrderPrintable.SaleOrderID = saleOrderID.ToString();

            // A null date becomes an empty string so FormatOrEmpty receives no date text for that
            // label.
            string    strBillingDate    = currentOrder.BillingDate    == null ? string.Empty : ((DateTime)currentOrder.BillingDate).ToString("dd/MM/yyyy");
            // When UseDeliveryHour is set, the delivery date includes the time as dd/MM/yyyy
            // HH:mm; otherwise it shows only the date.
            string    strDeliveryDate   = currentOrder.DeliveryDate   == null ? string.Empty : (currentOrder.UseDeliveryHour ? ((DateTime)currentOrder.DeliveryDate).ToString("dd/MM/yyyy HH:mm") : ((DateTime)currentOrder.DeliveryDate).ToString("dd/MM/yyyy"));
            string    strEmissionDate   = currentOrder.IssueDate.ToString("dd/MM/yyyy");
            // Three labelled spans are concatenated in order: creation (IssueDate), emission
            // (BillingDate) and delivery. Only the creation span has no left margin, because it
            // starts the row.
            saleOrderPrintable.OrderDates   = strEmissionDate.FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Data de criação:</span>{0}")
                                                             + strBillingDate.FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de emissão:</span>{0}")
                                                             + strDeliveryDate.FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Data de entrega:</span>{0}");

            // OfficialName is used when present; otherwise Name. With no seller, the Seller field
            // is left unset.
            if (currentOrder.Seller != null)
                saleOrderPrintable.Seller = WebUtility.HtmlEncode(!String.IsNullOrEmpty(currentOrder.Seller.OfficialName) ? currentOrder.Seller.OfficialName : currentOrder.Seller.Name).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Vendedor: </span>{0}");

            if (currentOrder.Client != null)
            {
                // With an official name the label reads "Official (Name)". Without one it is just
                // Name, because both parenthesis parts become empty strings.
                saleOrderPrintable.Name = WebUtility.HtmlEncode(currentOrder.Client.OfficialName + (!String.IsNullOrEmpty(currentOrder.Client.OfficialName) ? " (" : "") + currentOrder.Client.Name + (!String.IsNullOrEmpty(currentOrder.Client.OfficialName) ? ")" : "")).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Cliente: </span>{0}");

                // Legal entities show CNPJ and IE. Every other entity type shows CPF and
                // DocumentNumber under the RG label.
                if (currentOrder.Client.PersonEntityType == PersonEntityTypesEnum.Legal)
                {
                    // A null Ie is replaced by an empty string before encoding.
                    string ie = WebUtility.HtmlEncode(currentOrder.Client.Ie != null ? currentOrder.Client.Ie : string.Empty);

                    saleOrderPrintable.Documents = WebUtility.HtmlEncode(currentOrder.Client.Cnpj).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CNPJ: </span>{0}")
                                                 + ie.FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>IE: </span>{0}");
                }
                else
                {
                    // The same span style as the legal branch is used, so both document layouts
                    // line up in the printout.
                    saleOrderPrintable.Documents = WebUtility.HtmlEncode(currentOrder.Client.Cpf).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>CPF: </span>{0}")
                                                 + WebUtility.HtmlEncode(currentOrder.Client.DocumentNumber).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>RG: </span>{0}");
                }

                // The contact block is emitted only if at least one of e-mail, phone or mobile is
                // non-empty. Each contact line is then added or left out on its own through
                // FormatOrEmpty.
                if (!string.IsNullOrEmpty(currentOrder.Client.Email) ||
                    !string.IsNullOrEmpty(currentOrder.Client.Phone) ||
                    !string.IsNullOrEmpty(currentOrder.Client.Mobile))
                {
                    saleOrderPrintable.Contacts = "<div class=\"contact\" style=\" float: left; width: 100%; \">" +
                                                  "   <p style=\" font: bold 10px 'Verdana', 'Arial'; color: #000000; margin: 0 0 5px; \">" +
                                                        WebUtility.HtmlEncode(currentOrder.Client.Email).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>E-Mail: </span>{0}") +
                                                        WebUtility.HtmlEncode(currentOrder.Client.Phone).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Telefone: </span>{0}") +
                                                        WebUtility.HtmlEncode(currentOrder.Client.Mobile).FormatOrEmpty("<span style=' font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; '>Celular: </span>{0}") +
                                                   "   </p>" +
                                                   "</div>";
                }
            }

            string ecommerceShippingMethodDescription = string.Empty;
            // Maps the e-commerce shipping ID to a label: 0 gives no text, 1 to 3 give fixed
            // carrier or pickup names.
            switch (currentOrder.EcommerceShippingMethodID)
            {
                case 0:
                    ecommerceShippingMethodDescription = string.Empty;
                    break;
                case 1:
                    ecommerceShippingMethodDescription = "SEDEX";
                    break;
                case 2:
                    ecommerceShippingMethodDescription = "PAC";
                    break;
                case 3:
                    ecommerceShippingMethodDescription = "RETIRAR NA LOJA";
                    break;
                // Any ID not listed, including negative values, is shown as a custom delivery.
                default:
                    ecommerceShippingMethodDescription = "ENTREGA PERSONALIZADA";
                    break;
            }

            // The shipping label is placed into its own floated div, which FormatOrEmpty wraps
            // around the description.
            saleOrderPrintable.Shipping = ecommerceShippingMethodDescription
                .FormatOrEmpty("<div class=\"dates\" style=\" float: left; \">\n" +
                        "<p style=\" font: bold 10px 'Verdana', 'Arial'; color: #000000; margin: 0 0 15px; \"><span style=\" font-weight: normal; display: inline-block; text-align: right; margin-right: 10px; margin-left: 40px; width: 110px; \">Método de envio:</span>{0}</p>\n" +
                        "</div>");

            // The billing address is split into two lines: street, number and complement first,
            // then district, ZIP, city and state. Each part is labelled and included through
            // FormatOrEmpty.
            if (currentOrder.BillingAddress != null)
            {
                saleOrderPrintable.BillingAddressFirstPart = WebUtility.HtmlEncode(currentOrder.BillingAddress.Address).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}")
                                                           + WebUtility.HtmlEncode(currentOrder.BillingAddress.Number).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}")
                                                           + WebUtility.HtmlEncode(currentOrder.BillingAddress.Complement).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}");

                saleOrderPrintable.BillingAddressSecondPart = WebUtility.HtmlEncode(currentOrder.BillingAddress.District).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}")
                                                            + WebUtility.HtmlEncode(currentOrder.BillingAddress.Zipcode).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}")
                                                            + WebUtility.HtmlEncode(currentOrder.BillingAddress.City).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}")
                                                            + WebUtility.HtmlEncode(currentOrder.BillingAddress.State).FormatOrEmpty("<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}");
            }

            // Built exactly like the billing address, from DeliveryAddress.
            if (currentOrder.DeliveryAddress != null)
            {
                saleOrderPrintable.DeliveryAddressFirstPart = WebUtility.HtmlEncode(currentOrder.DeliveryAddress.Address).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Endereço:</span>{0}")
                                                            + WebUtility.HtmlEncode(currentOrder.DeliveryAddress.Number).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Número:</span>{0}")
                                                            + WebUtility.HtmlEncode(currentOrder.DeliveryAddress.Complement).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px; \">Complemento:</span>{0}");

                saleOrderPrintable.DeliveryAddressSecondPart = WebUtility.HtmlEncode(currentOrder.DeliveryAddress.District).FormatOrEmpty("<span style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\" >Bairro:</span>{0}")
                                                             + WebUtility.HtmlEncode(currentOrder.DeliveryAddress.Zipcode).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">CEP:</span>{0}")
                                                             + WebUtility.HtmlEncode(currentOrder.DeliveryAddress.City).FormatOrEmpty("<span class=\"small\" style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Cidade:</span>{0}")
                                                             + WebUtility.HtmlEncode(currentOrder.DeliveryAddress.State).FormatOrEmpty("<span class=\"small\"  style=\" font-weight: normal; display: inline-block; width: 96px; text-align: right; margin-right: 10px;\">Estado:</span>{0}");
            }

            #region Items


            // Row template with eight placeholders. {0} to {6} fill the seven cells, and {7} is an
            // optional observation row placed right after the item row.
            string strTr = "<tr>" +
                               "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{0}</td>" +
                               "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: left;\">{1}</td>" +
                               "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{2}</td>" +
                               "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: center;\">{3}</td>" +
                               "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {4}</td>" +
                               "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {5}</td>" +
                               "<td style=\"padding-bottom: 2px; padding-top: 2px; font:normal 8px 'Verdana', 'Arial';  color: #000000;  text-align: right;\">R$ {6}</td></tr>{7}";

            // Totals for the item table footer are accumulated in the same loop that renders the
            // rows.
            StringBuilder strItems = new StringBuilder();
            decimal totalAmount = 0;
            decimal totalValue = 0;
            foreach (SaleOrderItem item in currentOrder.Items)
            {
                // A grid suffix is added only when ItemGrid exists and its ID is positive, for
                // example "Shirt" becomes "Shirt (M | Blue)". Amount uses three decimals and money
                // values use two.
                strItems.AppendFormat(strTr, WebUtility.HtmlEncode(item.Item.BarCode),
                                             WebUtility.HtmlEncode(item.Item.Name + ((item.ItemGrid != null && item.ItemGrid.ItemGridID>0) ? " (" + item.ItemGrid.Size.Name + " | " + item.ItemGrid.Color.Name + ")" : string.Empty)),
                                             WebUtility.HtmlEncode(item.ItemUnit.Name),
                                             item.Amount.ToString("#,##0.000"),
                                             item.Value.ToString("#,##0.00"),
                                             item.Discount.ToString("#,##0.00"),
                                             item.Total.ToString("#,##0.00"),
                                             WebUtility.HtmlEncode(item.Observation).FormatOrEmpty(
                                                              "<tr valign=\"top\">" +
                                                                     "<td></td>" +
                                                                     "<td colspan=\"6\" style=\" padding-bottom: 2px; padding-top: 2px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">OBS: {0}</td>" +
                                                                     "</tr>"));

                // Amounts of different units are summed as plain decimals. For example, 2.000 and
                // 0.500 give 2.500.
                totalAmount += item.Amount;
                // The footer sums Subtotal, while each row shows Total. Per-item discounts
                // therefore do not reduce ItemsTotalValue.
                totalValue += item.Subtotal;
            }

            // With no items, this is an empty string and both totals format as zero ("0.000" and
            // "0.00" in the current culture).
            saleOrderPrintable.Items = strItems.ToString();
            saleOrderPrintable.ItemsTotalAmount = totalAmount.ToString("#,##0.000");
            saleOrderPrintable.ItemsTotalValue = totalValue.ToString("#,##0.00");

            // These totals come from the order itself, not from the item loop.
            saleOrderPrintable.TotalDiscountValue = currentOrder.Discount.ToString("#,##0.00");
            saleOrderPrintable.TotalShippingValue = currentOrder.Shipping.ToString("#,##0.00");
            saleOrderPrintable.TotalGeneralTaxesValue = currentOrder.GeneralTaxes.ToString("#,##0.00");
            saleOrderPrintable.TotalValue = currentOrder.Total.ToString("#,##0.00");

            #endregion

            #region Installments

            // Installment row template with six cells: description, due date, last payment date,
            // value, balance and description text.
            string strInstallment = "<tr valign=\"top\"><td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; white-space: nowrap;\">{0}</td>" +
                                    "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{1}</td>" +
                                    "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{2}</td>" +
                                    "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{3}</td>" +
                                    "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{4}</td>" +
                                    "<td style=\" border-bottom: 1px solid #ccc; padding-bottom: 3px; font:normal 9px 'Verdana', 'Arial'; color: #000000; text-align: left; \">{5}</td></tr>";

            StringBuilder strInstallments = new StringBuilder();

            foreach (SaleOrderInstallment installment in currentOrder.Installments)
            {
                // The first cell reads "PaymentType (PaymentCondition) [n / count]", for example
                // "Boleto (30/60) [1 / 2]". The whole text is encoded after it is built.
                strInstallments.AppendFormat(strInstallment, WebUtility.HtmlEncode(string.Format("{0} ({1}) [", installment.PaymentType.Name, installment.PaymentCondition.Name) + installment.InstallmentNumber + " / " + installment.InstallmentCount + "]"),
                                                             installment.Date.ToString("dd/MM/yyyy"),
                                                             installment.LastPaymentDate == null ? null : ((DateTime)installment.LastPaymentDate).ToString("dd/MM/yyyy"),
                                                             installment.Value.ToString("#,##0.00"),
                                                             installment.Balance.ToString("#,##0.00"),
                                                             WebUtility.HtmlEncode(installment.Description));
            }

            // An order with no installments yields an empty string.
            saleOrderPrintable.Installments = strInstallments.ToString();

            #endregion

            // Text without a line break is re-wrapped by FormatOrderObservation. Text that already
            // contains "\n" is kept as typed. Either way, the result is HTML-encoded.
            saleOrderPrintable.Observation = WebUtility.HtmlEncode((currentOrder.Observation.FormatOrEmpty(string.Empty).IndexOf("\n") == -1) ? FormatOrderObservation(currentOrder.Observation.FormatOrEmpty(string.Empty)) : currentOrder.Observation.FormatOrEmpty(string.Empty));

            // The footer timestamp uses the install's own clock (GetNow), not the order's dates.
            saleOrderPrintable.FootPrintDate = installAttributes.GetNow().ToString("dd/MM/yyyy HH:mm:ss");

            return saleOrderPrintable;
        }

        /// <summary>
        /// Re-joins the words with single spaces and starts a new line once the current line is
        /// longer than 120 characters. The check happens before a word is added, so a line can end
        /// somewhat past 120.
        /// </summary>
        private string FormatOrderObservation(string orderObservation)
        {
            // Consecutive spaces produce empty tokens. These add nothing below, so runs of spaces
            // collapse to one.
            string[] orderObservArray = orderObservation.Split(' ');
            string line = "";
            orderObservation = "";

            for (int i = 0; i < orderObservArray.Length; i++)
            {
                // Example: if line is 121 characters and the next word is "abc", a newline and
                // "abc" are added, and line restarts as "abc".
                if (line.Length > 120)
                {
                    orderObservation += Environment.NewLine + orderObservArray[i].Trim();
                    line = orderObservArray[i].Trim();
                }
                else
                {
                    // No separator is added before the first word or before an empty token, so the
                    // result never starts with a space.
                    orderObservation += (i == 0 || orderObservArray[i].Trim() == "" ? "" : " ") + orderObservArray[i].Trim();
                    line += (i == 0 || orderObservArray[i].Trim() == "" ? "" : " ") + orderObservArray[i].Trim();
                }
            }

            return orderObservation;
        }
        #endregion
      
        #region Importar XML
        /// <summary>
        /// requestSaleOrder is the order built from the XML, and responseSaleOrder is the saved and
        /// billed one. The method returns a fresh Get of the saved order, so any changes made here
        /// are reloaded from storage.
        /// </summary>
        public Models.Sale.SaleOrder PrepareImportedSaleOrder(Models.Sale.SaleOrder requestSaleOrder, Models.Sale.SaleOrder responseSaleOrder)
        {

            // Only installments of a billed (Faturado) order are settled.
            foreach (var installment in responseSaleOrder.Installments)
            {
                // An installment is treated as already paid when its date is earlier than the
                // current UTC time minus three hours.
                if (installment.Date < DateTime.UtcNow.AddHours(-3) && responseSaleOrder.Status == SaleOrderStatusEnum.Faturado)
                {

                    // The financial event is loaded by the installment's EventID. Its balance is
                    // set to zero before the settling entry is added.
                    Models.Financial.FinancialEvent financialEvent = new Business.Financial.FinancialEventBusiness(installAttributes, logger).Get(installment.EventID);
                    financialEvent.Balance = 0;
                    // Adds one entry event that amortizes the full installment value as a credit
                    // movement on account ID 1, named "Caixa". The installment's payment type and
                    // discount are carried over.
                    financialEvent.EntryEvents.Add(new Models.Financial.FinancialEntryEvent()
                    {
                        Amortized = (double)installment.Value,
                        Balance = (double)installment.Value,
                        Discount = (double)installment.Discount,
                        Entry = new Models.Financial.FinancialEntry()
                        {
                            Account = new Models.Financial.FinancialAccount()
                            {
                                AccountID = 1,
                                Active = true,
                                BankID = 0,
                                IsDefault = false,
                                IsInternal = false,
                                IsPreDefined = false,
                                Name = "Caixa"
                            },
                            AccountID = 1,
                            Date = installment.Date,
                            IsCredit = true,
                            ManagementAccountID = 0,
                            PaymentType = installment.PaymentType,
                            PaymentTypeID = installment.PaymentTypeID,
                            Type = Models.Financial.FinancialEntryTypesEnum.Movement,
                            Value = (double)installment.Value
                        },
                        EntryEventID = 0,
                        EntryID = 0,
                        EventID = installment.EventID,
                        Interest = 0,
                        Single = true,
                        TotalValue = 0,
                        Value = (double)installment.Value

                    });

                    // The event is saved right away, once per matching installment, before any
                    // invoice work. An invoice failure later does not undo these saves.
                    financialEvent = new Business.Financial.FinancialEventBusiness(installAttributes, logger).Save(financialEvent);
                }
            }
            // The invoice import runs only when the request carried the invoice XML.
            if (requestSaleOrder.InvoiceXml != null)
            {
                //Importar nota fiscal
                Invoice invoice = new InvoiceBusiness(installAttributes, logger).ImportInvoiceNFeFromXML(requestSaleOrder.InvoiceXml, InvoiceOriginEnum.XMLImport);
                // CheckExists returns the ID of a matching invoice, or zero. Any non-zero value
                // aborts the import with the invoice number and series in the message.
                invoice.InvoiceID = new InvoiceBusiness(installAttributes, logger).CheckExists(invoice, false);
                if (invoice.InvoiceID != 0)
                {
                    throw new InvalidOperationException($"A nota {invoice.InvoiceNumber}/{invoice.InvoiceSerie} já existe no sistema, não é possivel importar novamente.");
                }

                // Links the invoice to the saved order's addresses, client and ID. All of these
                // are checked to be non-zero before saving.
                invoice.BillingAddressID = responseSaleOrder.BillingAddressID;
                invoice.DeliveryAddressID = responseSaleOrder.DeliveryAddressID;
                invoice.PersonInvoiceID = responseSaleOrder.ClientID;
                invoice.OriginKey = responseSaleOrder.SaleOrderID;

                // Copies the imported item number from each sale order item onto its Item, so both
                // item lists can be matched by Item.nItemImported.
                responseSaleOrder.Items.Where(x => x.NItemImported != null && x.NItemImported != 0).ToList().ForEach(x => { x.Item.nItemImported = x.NItemImported; });

                // Adds the saved items that carry an imported number to the request items. The
                // matching below therefore finds their stored ItemIDs.
                requestSaleOrder.Items.AddRange(responseSaleOrder.Items.Where(x => x.Item.nItemImported != null && x.Item.nItemImported != 0).ToList());

                // Each invoice item takes the ItemID of the first request item with the same
                // imported number. Items with no match keep their current ItemID.
                invoice.Items.ForEach(x =>
                {
                    var itemFounded = requestSaleOrder.Items.FirstOrDefault(y => y.Item.nItemImported == x.Item.nItemImported);
                    if (itemFounded != null)
                    {
                        x.ItemID = itemFounded.ItemID;
                    }
                });

                // The invoice is saved only if at least one item got a non-zero ItemID and all
                // four links are non-zero. Otherwise it is silently skipped.
                if (invoice.Items.Where(x => x.ItemID != 0).ToList().Count() > 0 &&
                    invoice.BillingAddressID != 0 &&
                    invoice.DeliveryAddressID != 0 &&
                    invoice.PersonInvoiceID != 0 &&
                    invoice.OriginKey != 0)
                {
                    // The saved invoice holds only the matched items, so unmatched lines from the
                    // XML are left out.
                    invoice.Items = invoice.Items.Where(x => x.ItemID != 0).ToList(); //remover os itens sem id vinculado
                    new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);

                    // Control records get the invoice ID assigned by SaveInvoice, so they must be
                    // updated after that call.
                    if (invoice.InvoiceControl != null)
                    {
                        invoice.InvoiceControl.ForEach(x => x.InvoiceID = invoice.InvoiceID);
                        // Only the last control record with SendStatusID 61 is saved. If there is
                        // none, LastOrDefault passes null.
                        new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(invoice.InvoiceControl.Where(x => x.SendStatusID == 61).LastOrDefault());
                    }

                }
            }

            // Reloads the order so the caller sees the state after billing and invoice linking.
            return Get(responseSaleOrder.SaleOrderID);
        }

        /// <summary>
        /// Novo processo para importação de múltiplos XML em seu menor tempo de execução possível
        /// Retornará o XML no padrão de venda do sistema.
        /// </summary>
        /// <param name="stream">O stream direto da requisição POST</param>
        public ResponseImportSeveralXml PrepareAndEnqueueFilesToImport(Stream stream, int userID = 1)
        {
            // Stays empty unless UnZipFile succeeds. It then feeds the queue loop after the try
            // block.
            List<string> listXmlToImport = new List<string>();

            // Any exception from UnZipFile sends the request down the single-XML path in the catch
            // block, which always returns or throws. The code after the finally block runs only
            // for archives.
            try
            {
                #region Importar ZIP
                // Each entry in the archive becomes one XML string in the list.
                listXmlToImport = RalsaZo.Utils.CompressionHelper.UnZipFile(stream);
                #endregion
            }
            catch
            {


                #region Importar XML

                // A null stream skips both format checks and goes straight to ImportSaleOrder.
                if (stream != null)
                {
                    // Service invoices are rejected before the generic XML check.
                    if (RalsaZo.Utils.XmlHelper.IsNFSe(stream))
                        throw new InvalidOperationException("Não é possível importar NFS-e (Notas de Serviço) para o sistema.");

                    // Anything that is not XML is reported as a file format error.
                    if (!RalsaZo.Utils.XmlHelper.IsXML(stream))
                        throw new FileFormatException("Formato do arquivo inválido.");
                }

                Models.Sale.SaleOrder saleOrder = new Models.Sale.SaleOrder();
                Models.Sale.SaleOrder skippedSaleOrder = new Models.Sale.SaleOrder();

                try
                {
                    // The order is built from the XML, marked as imported, then saved, billed and
                    // finalized. These four steps must run in this order.
                    skippedSaleOrder = ImportSaleOrder(stream);
                    skippedSaleOrder.IsImported = true;
                    saleOrder = new SaleOrderBusiness(installAttributes, logger).Save(skippedSaleOrder);
                    // IsImported was set to true just above, so billing always uses the saved
                    // order's IssueDate rather than the current time.
                    saleOrder = new SaleOrderBusiness(installAttributes, logger).Bill(saleOrder.SaleOrderID, skippedSaleOrder.IsImported == true ? saleOrder.IssueDate : installAttributes.GetNow());
                    // The XML-built order is passed as the request and the billed order as the
                    // response. The reloaded order replaces skippedSaleOrder for the reply.
                    skippedSaleOrder = new SaleOrderBusiness(installAttributes, logger).PrepareImportedSaleOrder(skippedSaleOrder, saleOrder);
                }
                catch (Exception ex) //Utilizar caso haja algum erro de importação   
                {
                    // If saving succeeded before the failure, the saved order is deleted.
                    // Installments already settled by PrepareImportedSaleOrder are not touched
                    // here.
                    if (saleOrder.SaleOrderID > 0 && new SaleOrderBusiness(installAttributes, logger).Get(saleOrder.SaleOrderID) != null) new SaleOrderDataAccess(installAttributes, logger).Delete(saleOrder.SaleOrderID);
                    // The original message is kept, but the exception type becomes
                    // InvalidOperationException.
                    throw new InvalidOperationException($"{ex.Message}");
                }

                // The direct import reports the created order's ID and marks the reply as not
                // queued.
                return new ResponseImportSeveralXml() { Item = skippedSaleOrder, Message = $"XML Importado com sucesso! Gerou o pedido de venda: {skippedSaleOrder.SaleOrderID}", ErrorMessage = "", IsImportByQueue = false };

                #endregion
            }
            finally
            {
                // Runs on both paths, including after the single-XML return, so the stream is
                // released whether the upload was a ZIP or not.
                if (stream != null) stream.Dispose();
            }


            #region Continuação Importar Zip

            // Tracks invoice keys already queued in this upload, so a key that appears twice in
            // the same archive is queued only once.
            List<string> listKeyXmlImported = new List<string>();
            List<string> errorMessageListXmlImport = new List<string>();
            // A 1-based position used only in error messages.
            int xmlQueueCount = 1;

            foreach (string xmlInvoice in listXmlToImport)
            {
                try
                {
                    // An unparsable entry throws here. The catch block below records an error for
                    // it and the loop moves on.
                    XDocument xDoc = XDocument.Parse(xmlInvoice);

                    // The first element named infNFe is found by local name, so it is matched
                    // whatever its namespace.
                    var element = xDoc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe");

                    // The key is the infNFe Id attribute with "NFe" removed. Without an infNFe
                    // element it is empty, and the Substring calls then throw into the catch.
                    var invoiceKey = new { InvoiceKey = element == null ? "" : element.Attribute("Id").Value.Replace("NFe", "") }.InvoiceKey;

                    // Both substrings need a key of at least 34 characters. A shorter key raises
                    // ArgumentOutOfRangeException, which is reported as a structure error.
                    var ufID = invoiceKey.Substring(22, 3);
                    var personCNPJ = invoiceKey.Substring(25, 9);

                    //Proteção para usuário não enviar xml duplicado junto para o Zip
                    if (listKeyXmlImported.Contains(invoiceKey)) continue;

                    // Once a key is recorded, a later duplicate hits continue and skips
                    // xmlQueueCount++. Error numbering therefore counts only entries that were not
                    // skipped.
                    listKeyXmlImported.Add(invoiceKey);

                    #region Enviar XML para fila de processamento (coloca em fila eliminando a idéia de fazer várias conexões simultâneas com o banco de dados
                    //Enviar este xml para fila de processamento (coloca em fila eliminando a idéia de fazer várias conexões simultâneas com o banco de dados)
                    RalsaZo.Models.RalsaZoQueue.QueueBackgroundProcessRequest queueProcessRequest = new Models.RalsaZoQueue.QueueBackgroundProcessRequest();
                    // Each XML is queued as an InvoicePurchaseImport background process, not
                    // handled in this request.
                    queueProcessRequest.BackgroundProcessType = QueueBackgroundProcessTypeEnum.InvoicePurchaseImport;
                    // The raw XML travels inside an InvoiceImportQueueRecord marked with the XML
                    // origin, serialized to JSON.
                    queueProcessRequest.BackgroundProcessRequestJson = RalsaZo.Utils.JsonHelper.Serialize(new InvoiceImportQueueRecord() { RequestJson = xmlInvoice, ImportXMLOrigin = EnumInvoiceImportQueueOrigin.XML });
                    // The queue request is serialized again and enqueued for this install's
                    // ClientId and the given userID (default 1).
                    new RalsaZo.Business.Queue.QueueBusiness(installAttributes, logger).Enqueue(Models.Queue.QueueOperationTypes.BackgroundProcess, installAttributes.ClientId, RalsaZo.Utils.JsonHelper.Serialize(queueProcessRequest), userID);

                    #endregion
                }
                catch (Exception)
                {
                    // Each message starts with "</br>", and the loop below adds another "</br>".
                    // Every error therefore follows two breaks.
                    errorMessageListXmlImport.Add($"</br>Erro ao incluir a {xmlQueueCount}° nota na fila de processamento, Verifique a estrutura do xml -- A importação está disponível apenas para NFe");
                }
                // Counted after both success and failure, so the next entry's message shows its
                // position among entries that were not skipped.
                xmlQueueCount++;
            }

            string successMessage = $"Importação incluída na fila de processamento! Em breve serão criados os pedidos de venda para os XMLs enviados.";
            // Errors are appended to the success message, and ErrorMessage stays empty. A caller
            // has to read Message to see which entries failed.
            if (errorMessageListXmlImport.Count() > 0)
            {
                foreach (string error in errorMessageListXmlImport)
                {
                    successMessage += $"</br>{error}";
                }
            }
            // Marks the reply as queued. The order in the reply only carries the fixed SaleOrderID
            // 999999999.
            return new ResponseImportSeveralXml() { Item = new Models.Sale.SaleOrder() { SaleOrderID = 999999999 }, Message = successMessage, ErrorMessage = "", IsImportByQueue = true };

        }
            #endregion
        #endregion
    }
}
