/*
 * Links sale orders to the payment partner's checkout and handles its webhook callbacks.
 * CreateCheckout authenticates, builds the order and shopper payloads from a SaleOrder, and
 * returns a checkout URL, which SendCheckoutUrl can email to the client. The order reference packs
 * four ids separated by hyphens: sale order, financial event, payment type and installment. The
 * webhook handlers later split that reference by position to find the records they update. Amounts
 * go out multiplied by 100 and the authorized amount is divided by 100 on the way back. An
 * AUTHORIZED callback settles the financial event and records a paid partner transaction. A
 * CANCELED callback cancels the sale order and records an unpaid one.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Business.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.PagaLeve;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Partners.PagaLeve
{
    using Configuration = RalsaZo.Library.Configuration;
    //Documentação da PagaLeve - https://new-checkout-docs.pagalevebr.io/
    public class PagaleveBusiness
    {
        private InstallAttributes InstallAttributes;
        private ILogger Logger;

        public PagaleveBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            InstallAttributes = installAttributes;
            Logger = logger;
        }

        /// <summary>
        /// The body is deserialized here only to read State, and each handler deserializes it
        /// again. States other than the two matched fall through with no action.
        /// </summary>
        public void webhook(string body)
        {
            var transaction = (JsonHelper.Deserialize<Transaction>(body));
            switch (transaction.State)
            {
                case "AUTHORIZED":
                    WebhookAuthorizedTransaction(body);
                    break;

                case "CANCELED":
                    WebhookCanceledTransaction(body);
                    break;
            }
        }

        private void WebhookAuthorizedTransaction(string body)
        {
            var transaction = (JsonHelper.Deserialize<Transaction>(body));
            // The partner reports the amount scaled by 100, so this converts it back; for example
            // 15000 becomes 150.
            transaction.Amount = transaction.Amount / 100;

            // For a reference such as "120-45-3-78", the event id is 45 and the payment type id is
            // 3.
            int eventID = GetEventID(transaction.OrderReference);
            int paymentTypeID = GetPaymentTypeID(transaction.OrderReference);

            FinancialEventBusiness financialEventBusiness = new FinancialEventBusiness(InstallAttributes, Logger);
            // A missing event throws before anything is saved.
            FinancialEvent financialEvent = (financialEventBusiness.Get(eventID))
                                            ?? throw new Exception("Evento não encontrado");

            // When the event balance is already below one cent, the method returns without saving
            // anything, not even the partner transaction record.
            if (financialEvent.Balance < 0.01) //arredondamento - evita criar financeiro com valor 0
                return;

            // The balance is reduced before the entry is built, so the entry carries what remains.
            // For example, a balance of 200 and an amount of 150 give an entry with Value 150 and
            // Balance 50.
            financialEvent.Balance -= (double)transaction.Amount;

            //serve para baixar o evento criado para este pedido
            financialEvent.EntryEvents = new List<FinancialEntryEvent>()
            {
                new FinancialEntryEvent(){
                    EventID = financialEvent.EventID,
                    Balance = financialEvent.Balance,
                    Discount = 0,
                    Interest = 0,
                    Value = (double)transaction.Amount,
                    TotalValue = (double)transaction.Amount,
                    Amortized = (double)transaction.Amount,
                    Entry = new FinancialEntry(){
                        Date = DateTime.Now,
                        Value = (double)transaction.Amount,
                        AccountID = (int)EntryAccountEnum.CAIXA,
                        PaymentTypeID = paymentTypeID,
                        ManagementAccountID = financialEvent.ManagementAccountID,
                        IsCredit = true,
                        Observation = "Recebimento PIX - PAGALEVE",
                    }
                }
            };
            financialEventBusiness.Save(financialEvent, 0, true);

            PartnerTransactionBusiness partnerTransactionBusiness = new PartnerTransactionBusiness(InstallAttributes, Logger);
            PartnerTransaction partnerTransaction = new PartnerTransaction()
            {
                TransactionID = transaction.Id,
                JsonResponse = body,
                IsPayed = true,
                PartnerID = PartnersEnum.PagaLeve,
                SaleOrderPaymentID = GetSaleOrderInstallmentID(transaction.OrderReference)
            };
            // The partner transaction is tied to the installment id from the fourth segment of the
            // reference.
            partnerTransactionBusiness.Save(partnerTransaction);
        }

        private void WebhookCanceledTransaction(string body)
        {
            var transaction = (JsonHelper.Deserialize<Transaction>(body));

            // The first segment of the reference is the sale order to cancel.
            int saleOrderId = GetSaleOrderID(transaction.OrderReference);
            int paymentTypeID = GetPaymentTypeID(transaction.OrderReference);
            bool isPayed = false;
            int userId = (int)SystemUserEnum.PARTNER_INTEGRATION;
            DateTime date = DateTime.Now;

            SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(InstallAttributes, Logger);
            // The cancellation is recorded as unpaid and attributed to the partner-integration
            // system user at the current time.
            saleOrderBusiness.Cancel(
               saleOrderId
               , null
               , isPayed
               , paymentTypeID
               , userId
               , date
               , false
            );

            //torna a transaçao como nao paga
            PartnerTransactionBusiness partnerTransactionBusiness = new PartnerTransactionBusiness(InstallAttributes, Logger);
            // The record has the same shape as in the authorized path, with IsPayed false, so the
            // transaction is stored as unpaid.
            PartnerTransaction partnerTransaction = new PartnerTransaction()
            {
                TransactionID = transaction.Id,
                JsonResponse = body,
                IsPayed = isPayed,
                PartnerID = PartnersEnum.PagaLeve,
                SaleOrderPaymentID = GetSaleOrderInstallmentID(transaction.OrderReference)
            };
            partnerTransactionBusiness.Save(partnerTransaction);
        }

        /// <summary>
        /// All four helpers rely on the format built in CreateOrder. A reference with fewer
        /// segments throws IndexOutOfRangeException, and a non-numeric segment throws
        /// FormatException.
        /// </summary>
        private int GetSaleOrderID(string reference)
            => int.Parse(reference.Split('-')[0]);

        private int GetEventID(string reference)
            => int.Parse(reference.Split('-')[1]);

        private int GetPaymentTypeID(string reference)
            => int.Parse(reference.Split('-')[2]);

        private int GetSaleOrderInstallmentID(string reference)
            => int.Parse(reference.Split('-')[3]);

        /// <summary>
        /// Authentication runs first, so a client that fails ValidateClient still costs one auth
        /// call before the exception.
        /// </summary>
        public string CreateCheckout(SaleOrder saleOrder)
        {
            //autenticando para pegar o token na partner
            var auth = Auth();

            //criar a ordem de pagamento - dados do checkout
            Order order = CreateOrder(saleOrder);

            //criar as informações do cliente
            Shopper shopper = CreateShopper(saleOrder.Client);

            var checkoutRequest = new PagaLeveApi.CheckoutRequest()
            {
                order = order,
                shopper = shopper,
                webhook_url = $"{Configuration.GetString("PagaLeve:WebhookUrl")}{InstallAttributes.ClientId}",
                approve_url = InstallAttributes.Domain,
                cancel_url = InstallAttributes.Domain,
                is_pix_upfront = false
            };

            return new PagaLeveApiClient(Logger).CreateCheckout(checkoutRequest, auth.token);
        }

        private PagaLeveApi.AuthResponse Auth()
        {
            return new PagaLeveApiClient(Logger).Auth();
        }

        private Order CreateOrder(SaleOrder saleOrder)
        {
            // Only the first installment supplies the ids packed into the reference. An order with
            // no installments throws from First().
            int eventID = saleOrder.Installments.First().EventID;
            int entryTpeID = saleOrder.Installments.First().PaymentTypeID;
            int saleOrderInstallmentID = saleOrder.Installments.First().SaleOrderInstallmentID;

            return new Order()
            {
                Amount = saleOrder.Total * 100,
                Description = $"Pedido de Venda - {saleOrder.SaleOrderID}",
                Reference = $"{saleOrder.SaleOrderID}-{eventID}-{entryTpeID}-{saleOrderInstallmentID}",
                Type = "ORDINARY",
                Items = CreateOrderItemList(saleOrder.Items)
            };
        }

        /// <summary>
        /// Maps each sale item to a partner item. Price is scaled by 100, and the quantity is cast
        /// to int, which truncates a fractional amount such as 2.5 to 2. The null-conditionals
        /// leave Segment and Sku null when the item has no category or unit.
        /// </summary>
        private List<RalsaZo.Models.Partners.PagaLeve.Item> CreateOrderItemList(List<SaleOrderItem> saleOrderItemList)
        {
            List<RalsaZo.Models.Partners.PagaLeve.Item> ItemList = new List<RalsaZo.Models.Partners.PagaLeve.Item>();
            saleOrderItemList.ForEach(saleOrderItem =>
            {
                var item = new RalsaZo.Models.Partners.PagaLeve.Item()
                {
                    Commission = 0,
                    Name = saleOrderItem.Name,
                    Price = saleOrderItem.Value * 100,
                    Quantity = (int)saleOrderItem.Amount,
                    Reference = saleOrderItem.Item.ItemID.ToString(),
                    Segment = saleOrderItem.Item.Category?.Name,
                    seller_id = null,
                    Sku = saleOrderItem.Item.ItemUnit?.Name,
                    Url = null
                };
                ItemList.Add(item);
            });
            return ItemList;
        }

        /// <summary>
        /// Validation throws before any field is copied. birth_date uses the nullable DateTime's
        /// default ToString, so its format follows the current culture, and it stays null when
        /// there is no birthday.
        /// </summary>
        private Shopper CreateShopper(Client client)
        {
            ValidateClient(client);

            var shopper = new Shopper()
            {
                birth_date = client.Birthday?.ToString(),
                Cpf = client.Cpf,
                Email = client.Email,
                first_name = client.OfficialName,
                last_name = client.Name,
                Phone = client.Phone
            };
            return shopper;
        }

        /// <summary>
        /// Every missing field is collected first and then reported in one exception joined by ";
        /// ", so the caller sees all of the problems at once.
        /// </summary>
        private void ValidateClient(Client client)
        {
            List<string> errorMessage = new List<string>();
            if (String.IsNullOrEmpty(client.Cpf))
                errorMessage.Add("CPF do Cliente não informado!");

            if (String.IsNullOrEmpty(client.Email))
                errorMessage.Add("Email do Cliente não informado!");

            if (String.IsNullOrEmpty(client.Phone))
            {
                errorMessage.Add("Telefone do Cliente não informado!");
            }

            if (errorMessage.Count > 0)
                throw new Exception(String.Join("; ", errorMessage));
        }

        /// <summary>
        /// The mail settings come from the application settings, with the sender replaced and the
        /// client as the only recipient. The checkout URL is placed inline in a plain-text body.
        /// </summary>
        public void SendCheckoutUrl(string checkoutUrl, string clientEmail)
        {
            var emailConfig = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings(null);

            emailConfig.FromAddress = new System.Net.Mail.MailAddress("noreply@mailer.example");
            emailConfig.ToAddressList.Add(new System.Net.Mail.MailAddress(clientEmail));

            string subject = $"PagaLeve - QRCode";
            string content = $"Segue anexo contendo o link para o pagamento do QRCode {checkoutUrl}";

            Utils.Application.SendEmail(Logger, emailConfig, subject, content, false, null);
        }
    }
}
