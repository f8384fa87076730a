using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Partners.PaymentGateway;
using RalsaZo.Business.Person;
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using PaymentCondition = RalsaZo.Models.Financial.PaymentCondition;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using Coupon = RalsaZo.Models.PayFaster.Coupon;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Marketplace;
using RalsaZo.Models.PayFaster;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Marketplace
{
    public class MarketplaceOrderBusiness
    {
        /// <summary>
        /// Install context handed to every business and data-access object this class creates; it
        /// also supplies the client ID placed in the gateway postback address.
        /// </summary>
        RalsaZo.Models.Common.InstallAttributes installAttributes;
        /// <summary>
        /// Used directly only to log the gateway charge request and response; otherwise it is
        /// passed on to the collaborators built in each method.
        /// </summary>
        private readonly ILogger logger;

        public MarketplaceOrderBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Passes the filters straight to the data-access layer. The defaults give the first page
        /// of 20 rows, and null filters are forwarded as null.
        /// </summary>
        public PagedList<MarketplaceOrder> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string officialName = null,
            int? status = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
        {
            MarketplaceOrderDataAccess marketplaceOrderDataAccess = new MarketplaceOrderDataAccess(installAttributes, logger);

            return marketplaceOrderDataAccess.GetPagedList(page, pageSize, searchTerm, officialName, status, issueDateFrom, issueDateTo);
        }

        /// <summary>
        /// Finds the buyer by CNPJ and registers a legal-entity client from the request only when
        /// none exists. That client gets the billing address as its single address when one is
        /// given. Either way, the resolved ClientID is written back into clientOrder.
        /// SaveSaleOrderMarketplace later reads it through clientID.Value, so this method must run
        /// first for a new buyer.
        /// </summary>
        public ClientOrder SaveMarketplaceClient(ClientOrder clientOrder)
        {
            ClientBusiness clientBusiness = new ClientBusiness(installAttributes, logger);
            Client client = clientBusiness.CheckExistsByDocument(0, string.Empty, clientOrder.cnpj);

            // An existing client is used as found; its name, contacts and addresses are not
            // updated from the request.
            if (client == null)
            {
                client = new Client();
                client.ClientID = 0;
                client.ClientTypeID = 1;
                client.CreditLimit = 0;
                client.Cnpj = clientOrder.cnpj;
                client.PersonEntityType = PersonEntityTypesEnum.Legal;
                // The company name fills both the official and the display name, and the single
                // phone number fills both phone and mobile.
                client.OfficialName = clientOrder.companyName;
                client.Name = clientOrder.companyName;
                client.Phone = clientOrder.phone;
                client.Mobile = clientOrder.phone;
                client.Email = clientOrder.email;
                client.Ie = clientOrder.ie;
                client.FinalConsumer = false;
                client.ClientAddressList = new List<ClientAddress>();
                // Without a billing address the client is saved with an empty address list, and
                // the order flow creates the addresses it needs later.
                if (clientOrder.billingAddress != null)
                {
                    ClientAddress clientAddress = new ClientAddress();
                    clientAddress.AddressID = 0;
                    clientAddress.AddressTypeID = 1;
                    clientAddress.Address = clientOrder.billingAddress.street;
                    clientAddress.Number = clientOrder.billingAddress.number;
                    clientAddress.City = clientOrder.billingAddress.city;
                    clientAddress.Zipcode = clientOrder.billingAddress.zipcode;
                    clientAddress.State = clientOrder.billingAddress.state;
                    clientAddress.IsActive = true;
                    clientAddress.District = clientOrder.billingAddress.quarter;
                    clientAddress.Complement = clientOrder.billingAddress.complement;
                    client.ClientAddressList.Add(clientAddress);
                }
                // Reassigned so that the saved instance, carrying its new ClientID, is the one
                // whose ID is written back to clientOrder.
                client = clientBusiness.Save(client);
            }
            clientOrder.clientID = client.ClientID;
            return clientOrder;
        }

        /// <summary>
        /// Runs the whole checkout. Shipping, addresses, items, totals and installments are set up
        /// first, then the order is saved, and only then is the gateway charged. The charge uses
        /// the saved order ID in its postback address and the saved installment IDs in its
        /// installment list. Any exception, whether from validation or the gateway, reaches the
        /// outer catch. It is rethrown as InvalidOperationException with a fixed prefix and the
        /// original message, so callers see one exception type.
        /// </summary>
        public SaleOrder SaveSaleOrderMarketplace(ClientOrder clientOrder, List<ShoppingCartProduct> products, ShippingInformation shippingInformation,
            AddressRequestOrder address, PaymentInformationRequestOrder payment, Coupon coupon)
        {
            try
            {
                ClientBusiness clientBusiness = new ClientBusiness(installAttributes, logger);
                // The client is looked up again by CNPJ rather than by clientOrder.clientID, so it
                // must already exist, normally through SaveMarketplaceClient, before the address
                // checks below run.
                Client client = clientBusiness.CheckExistsByDocument(0, string.Empty, clientOrder.cnpj);
                SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);

                SaleOrder saleOrder = new SaleOrder();
                saleOrder.SaleOrderID = 0;
                saleOrder.Client = client;
                saleOrder.BillingDate = DateTime.Now;
                saleOrder.IssueDate = DateTime.Now;
                // Origin and Observation mark the order as imported; Observation is also what gets
                // sent to the gateway as the boleto observation.
                saleOrder.Origin = SaleOrderOriginEnum.Import;
                saleOrder.Observation = "Marketplace";

                //Calculo frete Regras de Frete
                var configurationList = new MarketplaceConfigurationShippingBusiness(installAttributes, logger).List();
                // Shipping rules are optional as a whole: if the list is null, no rule is applied
                // and Shipping keeps its default. Once a list exists, though, a matching rule is
                // required or the order is refused.
                if (configurationList != null)
                {
                    // The first rule in list order wins. A rule with no city applies to its whole
                    // state. Otherwise the city must match after both sides are upper-cased and
                    // passed through the same character-removal helper, and the state must match
                    // exactly. For example, with a state-wide rule for SP listed before a city
                    // rule for SP, the state-wide rule is used for every SP address.
                    var configuration = configurationList.FirstOrDefault(x => (string.IsNullOrEmpty(x.CityName) && x.StateName.Equals(address.state))
                    || (Text.RemoveSpecialCharacters(address.city?.ToUpper(), false, true, false, false).Equals(Text.RemoveSpecialCharacters(x.CityName?.ToUpper(), false, true, false, false)) && x.StateName.Equals(address.state)));
                    if (configuration != null)
                    {
                        // A rule with a null Value yields zero shipping. The shipping method is
                        // set to ID 1, which BuildOrderShipping later labels with the fixed
                        // own-fleet name.
                        saleOrder.Shipping = configuration.Value ?? 0;
                        saleOrder.EcommerceShippingMethodID = 1; // Frota própria pelo menos para o momento setar sempre como 1
                    }
                    else
                    {
                        throw new InvalidOperationException("Não foi encontrado opção de frete para o estado ou cidade de entrega");
                    }
                }

                // Existing client addresses are reused when every field matches the request
                // exactly; otherwise new addresses are created further down.
                if (client.ClientAddressList != null)
                {
                    // Null complements become empty strings on the request side and on the stored
                    // addresses. This keeps the Complement.Equals calls below from dereferencing
                    // null and lets a missing complement match a stored empty one.
                    if (clientOrder.billingAddress.complement == null)
                    {
                        clientOrder.billingAddress.complement = "";
                    }
                    if (address.complement == null)
                    {
                        address.complement = "";
                    }

                    client.ClientAddressList.Where(z => z.Complement == null).ToList().ForEach(x => { x.Complement = string.Empty; });
                    // Matching is exact and case-sensitive on zip code, number, street,
                    // complement, district, state and city. A single differing character, such as
                    // a zip code written with or without a hyphen, makes the search miss, and a
                    // new address is saved below.
                    saleOrder.DeliveryAddress = client.ClientAddressList.Where(x => x.Zipcode.Equals(address.zipcode) && x.Number.Equals(address.number)
                    && x.Address.Equals(address.street) && x.Complement.Equals(address.complement) && x.District.Equals(address.quarter)
                    && x.State.Equals(address.state) && x.City.Equals(address.city))
                    .FirstOrDefault();

                    saleOrder.BillingAddress = client.ClientAddressList.Where(x => x.Zipcode.Equals(clientOrder.billingAddress.zipcode) && x.Number.Equals(clientOrder.billingAddress.number)
                    && x.Address.Equals(clientOrder.billingAddress.street) && x.Complement.Equals(clientOrder.billingAddress.complement) && x.District.Equals(clientOrder.billingAddress.quarter)
                    && x.State.Equals(clientOrder.billingAddress.state) && x.City.Equals(clientOrder.billingAddress.city))
                    .FirstOrDefault();
                }

                // Missing addresses are saved under clientOrder.clientID; clientID.Value throws if
                // the caller never set it.
                if (saleOrder.DeliveryAddress == null)
                {
                    saleOrder.DeliveryAddress = SaveClientAddress(address, clientOrder.clientID.Value);
                }

                if (saleOrder.BillingAddress == null)
                {
                    saleOrder.BillingAddress = SaveClientAddress(clientOrder.billingAddress, clientOrder.clientID.Value);
                }

                // Item totals come from the unit values in the request, not from catalogue prices,
                // and the order total is subtotal plus shipping. Example: lines of 2 × 10.00 and 1
                // × 5.50 give a subtotal of 25.50, and shipping of 10.00 makes a total of 35.50.
                saleOrder.Items = CreateSaleOrderItemList(clientOrder, products);
                saleOrder.Subtotal = saleOrder.Items.Sum(x => x.Total);
                saleOrder.Total = saleOrder.Subtotal + saleOrder.Shipping;

                // The payment must equal that total exactly, as a decimal comparison with no
                // tolerance. In the example above, 35.50 passes and 35.49 throws before anything
                // is saved.
                if (payment.value != saleOrder.Total)
                {
                    throw new InvalidOperationException("Valor do pagamento difere do valor total do pedido");
                }

                saleOrder.FinancialOrigin = FinancialOriginsEnum.RalsaZo;

                // Constroi lista de parcelas para o pedido
                saleOrder.Installments = BuildSaleOrderInstallments(payment, saleOrder.Total);

                // BuildSaleOrderInstallments either returns a non-null list or throws, so this
                // branch is the path actually followed.
                if (saleOrder.Installments != null)
                {
                    // condição de pagamento
                    saleOrder.PaymentConditionId = payment.paymentConditionID;
                    // First save, before charging: the gateway call needs the stored order ID for
                    // its postback address and the stored installment IDs for its installment
                    // list.
                    saleOrder = saleOrderBusiness.Save(saleOrder);

                    // Validar pagamento via Pay Faster
                    PayFasterResponse payFasterResponse;
                    // If the charge call itself throws (missing token, missing card data, HTTP
                    // failure), the already saved order is cancelled before the exception
                    // continues outward.
                    try
                    {
                        payFasterResponse = SendPaymentPayfaster(saleOrder, payment, coupon);
                    }
                    catch
                    {
                        // Cancela o pedido pois a transação não foi concluída
                        if (saleOrder.SaleOrderID > 0)
                        {
                            saleOrderBusiness.Cancel(saleOrder.SaleOrderID);
                        }
                        throw;
                    }

                    // When the response lacks a transaction ID or a status, the status falls back
                    // to 2 and is judged by the same checks as a real one.
                    int status = payFasterResponse.transactionId != null && payFasterResponse.transactionStatusId != null ? payFasterResponse.transactionStatusId.Value : 2;

                    // Authorized, waiting-payment, paid and processing all keep the order; any
                    // other status cancels it and throws.
                    if (status == (int)PayfasterTransactionStatusEnum.Authorized || status == (int)PayfasterTransactionStatusEnum.WaitingPayment || status == (int)PayfasterTransactionStatusEnum.Paid || status == (int)PayfasterTransactionStatusEnum.Processing)
                    {
                        // Valida se transação foi aprovado ou modificado o status em processamento e salvar id da transação na venda
                        saleOrder.PaymentTransactionId = payFasterResponse.transactionId.Value.ToString();
                        // The second save stores the gateway transaction ID, which later
                        // notifications must match exactly to be accepted.
                        saleOrder = saleOrderBusiness.Save(saleOrder);

                        if (saleOrder.SaleOrderID > 0)
                        {
                            // Only authorized or paid transactions are billed now. Waiting-payment
                            // and processing orders stay unbilled until a notification maps to
                            // Approved.
                            if (status == (int)PayfasterTransactionStatusEnum.Authorized || status == (int)PayfasterTransactionStatusEnum.Paid)
                            {
                                // Faz o faturamento do pedido
                                saleOrderBusiness.Bill(saleOrder.SaleOrderID);
                            }

                            // Atualiza a transação no payfaster
                            UpdatePayfasterTransactionGuid(payFasterResponse.transactionId.Value, saleOrder.SaleOrderID);

                            // dispara email de novo pedido
                            MarketplaceConfiguration marketplaceConfiguration = new MarketplaceConfigurationBusiness(installAttributes, logger).Get();
                            // The new-order e-mail goes to the configured notification address
                            // when there is one, otherwise to the buyer's e-mail. An exception
                            // here, or in the transaction update just above, reaches the outer
                            // catch after the order was saved and possibly billed, and this path
                            // does not cancel it.
                            string email = string.Empty;

                            if (!string.IsNullOrEmpty(marketplaceConfiguration.NotificationEmail))
                            {
                                email = marketplaceConfiguration.NotificationEmail;
                            }
                            else
                            {
                                email = client.Email;
                            }

                            saleOrderBusiness.SendSaleOrderEmails(saleOrder.SaleOrderID, email, string.Empty, string.Empty);
                        }

                        // The boleto link is set on the returned object after the last save, so it
                        // reaches the caller but is not part of what this method stored.
                        saleOrder.BilletUrl = payFasterResponse.billetUrl;
                        return saleOrder;
                    }
                    else
                    {
                        // Cancela o pedido pois a transação não foi aprovada
                        if (saleOrder.SaleOrderID > 0)
                        {
                            // A transaction in any other status cancels the saved order so it does
                            // not stay open without a payment.
                            saleOrderBusiness.Cancel(saleOrder.SaleOrderID);
                        }

                        throw new InvalidOperationException("Pagamento não aprovado para criação do pedido");
                    }
                }

                return saleOrder;
            }
            catch (Exception ex)
            {
                // The wrapper keeps only the message text; the original exception is not attached
                // as an inner exception, so its type and stack do not travel with it.
                throw new InvalidOperationException("Erro ao criar pedido no ERP " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds request-shaped client data from a stored order, the reverse of what
        /// SaveMarketplaceClient reads. BillingAddress and Client must be loaded, or this throws,
        /// and an empty country defaults to Brasil.
        /// </summary>
        public ClientOrder BuildClientOrder(SaleOrder saleOrder)
        {
            ClientOrder clientOrder = new ClientOrder();

            clientOrder.billingAddress = new AddressRequestOrder();
            clientOrder.billingAddress.city = saleOrder.BillingAddress.City;
            clientOrder.billingAddress.complement = saleOrder.BillingAddress.Complement;
            clientOrder.billingAddress.country = string.IsNullOrEmpty(saleOrder.BillingAddress.Country) ? "Brasil" : saleOrder.BillingAddress.Country;
            clientOrder.billingAddress.number = saleOrder.BillingAddress.Number;
            clientOrder.billingAddress.quarter = saleOrder.BillingAddress.District;
            clientOrder.billingAddress.state = saleOrder.BillingAddress.State;
            clientOrder.billingAddress.street = saleOrder.BillingAddress.Address;
            clientOrder.billingAddress.zipcode = saleOrder.BillingAddress.Zipcode;
            clientOrder.clientID = saleOrder.ClientID;
            clientOrder.cnpj = saleOrder.Client.CNPJ;
            clientOrder.companyName = saleOrder.Client.OfficialName;
            clientOrder.contactCpf = saleOrder.Client.CPF;
            clientOrder.email = saleOrder.Client.Email;
            clientOrder.ie = saleOrder.Client.IE;
            // Only the mobile number is mapped back into phone; the landline is not used here.
            clientOrder.phone = saleOrder.Client.Mobile;

            return clientOrder;
        }

        /// <summary>
        /// Produces a shipping list with exactly one entry. Method ID 1, the value
        /// SaveSaleOrderMarketplace assigns when a shipping rule matches, gets a fixed own-fleet
        /// label. Any other ID reads the name from EcommerceShippingMethod, which must then be
        /// loaded.
        /// </summary>
        public List<OrderShippings> BuildOrderShipping(SaleOrder saleOrder)
        {
            List<OrderShippings> orderShippingsList = new List<OrderShippings>();
            OrderShippings orderShippings = new OrderShippings();

            orderShippings.deliveryDate = saleOrder.DeliveryDate.HasValue ? saleOrder.DeliveryDate : null;
            orderShippings.shippingTypeName = saleOrder.EcommerceShippingMethodID == 1 ? "Frota Própria" : saleOrder.EcommerceShippingMethod.Name;
            orderShippings.trackingNumber = saleOrder.TrackingCode;
            orderShippingsList.Add(orderShippings);

            return orderShippingsList;
        }

        /// <summary>
        /// Derives a status timeline from the order's dates rather than from a stored history.
        /// Entries are appended in a fixed order (new, billed, paid, delivered, canceled,
        /// Finalizado) and are not sorted by date. Example: an order that was issued, billed, had
        /// its first installment settled and was delivered, with at least one item in stock, yields
        /// new, billed, paid, delivered and Finalizado, the last dated at the delivery date.
        /// </summary>
        public List<OrderStatusHistory> BuildOrderHistory(SaleOrder saleOrder)
        {
            List<OrderStatusHistory> orderStatusHistoryList = new List<OrderStatusHistory>();
            OrderStatusHistory orderStatusHistory = new OrderStatusHistory();

            orderStatusHistory.date = saleOrder.IssueDate;
            orderStatusHistory.orderStatus = "new";
            orderStatusHistoryList.Add(orderStatusHistory);

            if (saleOrder.BillingDate.HasValue)
            {
                orderStatusHistory = new OrderStatusHistory();
                orderStatusHistory.date = saleOrder.BillingDate.Value;
                orderStatusHistory.orderStatus = "billed";
                orderStatusHistoryList.Add(orderStatusHistory);
            }

            // Paid means exactly one installment numbered 1 has a zero balance. It is dated with
            // BillingDate.Value, so a paid order with no billing date throws here.
            if (saleOrder.Installments.Where(x => x.InstallmentNumber == 1 && x.Balance == 0).Count() == 1)
            {
                orderStatusHistory = new OrderStatusHistory();
                orderStatusHistory.date = saleOrder.BillingDate.Value;
                orderStatusHistory.orderStatus = "paid";
                orderStatusHistoryList.Add(orderStatusHistory);
            }

            // A finished order with no delivery date is reported as delivered at the current time,
            // so repeated calls return different dates for that entry.
            if (saleOrder.DeliveryDate.HasValue || saleOrder.Status == SaleOrderStatusEnum.Finalizado)
            {
                orderStatusHistory = new OrderStatusHistory();
                orderStatusHistory.date = saleOrder.DeliveryDate.HasValue ? saleOrder.DeliveryDate.Value : DateTime.Now;
                orderStatusHistory.orderStatus = "delivered";
                orderStatusHistoryList.Add(orderStatusHistory);
            }

            if (saleOrder.CancelDate.HasValue)
            {
                orderStatusHistory = new OrderStatusHistory();
                orderStatusHistory.date = saleOrder.CancelDate.Value;
                orderStatusHistory.orderStatus = "canceled";
                orderStatusHistoryList.Add(orderStatusHistory);
            }

            // The final entry depends on stock. With any in-stock item it needs a delivery date;
            // otherwise the billing date stands in. For example, a billed order made only of
            // out-of-stock items is reported finished on its billing date.
            if (saleOrder.Items.Where(x => x.InStock).Count() > 0)
            {
                if (saleOrder.DeliveryDate.HasValue)
                {
                    orderStatusHistory = new OrderStatusHistory();
                    orderStatusHistory.date = saleOrder.DeliveryDate.Value;
                    orderStatusHistory.orderStatus = "Finalizado";
                    orderStatusHistoryList.Add(orderStatusHistory);
                }
            }
            else
            {
                if (saleOrder.BillingDate.HasValue)
                {
                    orderStatusHistory = new OrderStatusHistory();
                    orderStatusHistory.date = saleOrder.BillingDate.Value;
                    orderStatusHistory.orderStatus = "Finalizado";
                    orderStatusHistoryList.Add(orderStatusHistory);
                }
            }

            return orderStatusHistoryList;
        }

        /// <summary>
        /// Maps the stored delivery address into the request shape, using Brasil as the country
        /// when none is stored; DeliveryAddress must be loaded.
        /// </summary>
        public AddressRequestOrder BuildAddressOrderDelivery(SaleOrder saleOrder)
        {
            AddressRequestOrder addressRequestOrder = new AddressRequestOrder();

            addressRequestOrder.city = saleOrder.DeliveryAddress.City;
            addressRequestOrder.complement = saleOrder.DeliveryAddress.Complement;
            addressRequestOrder.country = string.IsNullOrEmpty(saleOrder.DeliveryAddress.Country) ? "Brasil" : saleOrder.DeliveryAddress.Country;
            addressRequestOrder.number = saleOrder.DeliveryAddress.Number;
            addressRequestOrder.quarter = saleOrder.DeliveryAddress.District;
            addressRequestOrder.state = saleOrder.DeliveryAddress.State;
            addressRequestOrder.street = saleOrder.DeliveryAddress.Address;
            addressRequestOrder.zipcode = saleOrder.DeliveryAddress.Zipcode;

            return addressRequestOrder;
        }

        /// <summary>
        /// Rebuilds cart lines from order items with only ID and quantity; unit values are not
        /// filled in. Amount is truncated by the int cast, so 2.75 becomes 2.
        /// </summary>
        public List<ShoppingCartProduct> BuildOrderProducts(SaleOrder saleOrder)
        {
            List<ShoppingCartProduct> shoppingCartProductList = new List<ShoppingCartProduct>();

            foreach (var item in saleOrder.Items)
            {
                ShoppingCartProduct shoppingCartProduct = new ShoppingCartProduct();
                shoppingCartProduct.productID = item.ItemID;
                shoppingCartProduct.quantity = (int)item.Amount;
                shoppingCartProduct.isBox = false;
                shoppingCartProductList.Add(shoppingCartProduct);
            }

            return shoppingCartProductList;
        }

        /// <summary>
        /// Reads the payment condition and installment count from the first installment, so an
        /// order without installments throws here; the value is the order total.
        /// </summary>
        public PaymentInformationRequestOrder BuildPaymentOrder(SaleOrder saleOrder)
        {
            PaymentInformationRequestOrder paymentInformation = new PaymentInformationRequestOrder();
            paymentInformation.paymentConditionID = saleOrder.Installments[0].PaymentConditionID;
            paymentInformation.installmentsQuantity = saleOrder.Installments[0].InstallmentCount;
            paymentInformation.value = saleOrder.Total;

            return paymentInformation;
        }


        #region Metodos Privados
        /// <summary>
        /// Saves a new active address for the client from request fields, mapping quarter to
        /// District. It uses the same AddressTypeID as SaveMarketplaceClient, and the returned
        /// saved address is what the order then references.
        /// </summary>
        private ClientAddress SaveClientAddress(AddressRequestOrder address, int clientID)
        {
            ClientAddress clientAddress = new ClientAddress();
            clientAddress.AddressID = 0;
            clientAddress.AddressTypeID = 1;
            clientAddress.Address = address.street;
            clientAddress.Number = address.number;
            clientAddress.City = address.city;
            clientAddress.Zipcode = address.zipcode;
            clientAddress.State = address.state;
            clientAddress.IsActive = true;
            clientAddress.District = address.quarter;
            clientAddress.Complement = address.complement;
            clientAddress.ClientID = clientID;

            return new ClientBusiness(installAttributes, logger).SaveAddress(clientAddress);
        }

        /// <summary>
        /// Turns cart lines into order items priced at the unit value sent by the caller, with zero
        /// discount, so Total equals Subtotal. Example: a unit value of 12.50 and a quantity of 4
        /// give a Subtotal and Total of 50.00. The catalogue is loaded once and searched for each
        /// line. An unknown product ID throws and aborts the order before it is saved.
        /// </summary>
        private List<SaleOrderItem> CreateSaleOrderItemList(ClientOrder clientOrder, List<ShoppingCartProduct> products)
        {
            List<SaleOrderItem> saleOrderItemList = new List<SaleOrderItem>();
            SaleOrderBusiness orderBusiness = new SaleOrderBusiness(installAttributes, logger);

            ItemBusiness itemBusiness = new ItemBusiness(installAttributes, logger);
            List<Item> itemList = itemBusiness.SimpleList(true);

            foreach (var item in products)
            {
                Item product = itemList.Where(x => x.ItemID == item.productID).FirstOrDefault();

                if (product != null)
                {
                    SaleOrderItem saleOrderItem = new SaleOrderItem();
                    saleOrderItem.SaleOrderItemID = 0;
                    saleOrderItem.Item = product;
                    saleOrderItem.SaleOrderID = 0;
                    saleOrderItem.Discount = 0;
                    saleOrderItem.Amount = item.quantity;
                    // unitValue.Value is read directly here, so a line without a unit value throws
                    // InvalidOperationException at this point.
                    saleOrderItem.Subtotal = item.unitValue.Value * item.quantity;
                    saleOrderItem.Total = saleOrderItem.Subtotal - saleOrderItem.Discount;
                    saleOrderItem.GTIN = product.BarCode;
                    // The item name and barcode come from the catalogue entry, not from the cart
                    // line.
                    saleOrderItem.Name = product.EcommerceName;
                    saleOrderItem.ItemID = product.ItemID;
                    saleOrderItem.ItemUnit = new ItemUnit();
                    saleOrderItem.ItemUnitID = product.ItemUnitID;
                    saleOrderItem.Observation = string.Empty;
                    saleOrderItem.Value = item.unitValue.HasValue ? item.unitValue.Value : 0;

                    saleOrderItemList.Add(saleOrderItem);
                }
                else
                {
                    throw new InvalidOperationException("Não foi encontrado produto cadastrado com ID enviado");
                }
            }

            return saleOrderItemList;
        }

        /// <summary>
        /// Builds installments for a gateway payment condition. The condition is searched for only
        /// among payment types whose EcfAlias is one of the two gateway aliases, and the first such
        /// type containing the requested condition ID supplies it. Every installment is dated today
        /// and carries the full amount in SaleValue.
        /// </summary>
        private List<SaleOrderInstallment> BuildSaleOrderInstallments(PaymentInformationRequestOrder payment, decimal valorTotal)
        {
            if (payment.installmentsQuantity <= 0)
            {
                throw new InvalidOperationException("É obrigatório pelo menos uma parcela de pagamento");
            }

            List<PaymentType> paymentTypeList = new PaymentTypeBusiness(installAttributes, logger).ListAll();

            List<PaymentType> paymentTypeListFiltred = paymentTypeList.Where(x => "BOLETOPAYFASTER".Equals(x.EcfAlias) || "CREDITPAYFASTER".Equals(x.EcfAlias)).ToList();

            // Starts as an empty condition rather than null, so when no type matches, its
            // PaymentTypeID stays 0 and the check below throws.
            PaymentCondition paymentCondition = new PaymentCondition();

            foreach (var paymentType in paymentTypeListFiltred)
            {
                if (paymentType.PaymentConditions.Where(p => p.PaymentConditionID == payment.paymentConditionID).Count() > 0)
                {
                    paymentCondition = paymentType.PaymentConditions.Where(z => z.PaymentConditionID == payment.paymentConditionID).FirstOrDefault();
                    break;
                }
            }
            if (paymentCondition == null || paymentCondition.PaymentTypeID == 0)
            {
                throw new InvalidOperationException("Não foi encontrado tipo de pagamento");
            }

            List<SaleOrderInstallment> saleOrderInstallmentList = new List<SaleOrderInstallment>();

            // A single installment carries the whole value and also keeps the condition object,
            // which SendPaymentPayfaster reads for its interval days.
            if (payment.installmentsQuantity == 1)
            {
                SaleOrderInstallment installment = new SaleOrderInstallment();
                installment.InstallmentCount = 1;
                installment.InstallmentNumber = 1;
                installment.Description = "marketplace";
                installment.PaymentTypeID = paymentCondition.PaymentTypeID;
                installment.PaymentConditionID = payment.paymentConditionID;
                installment.PaymentCondition = paymentCondition;
                installment.SaleOrderID = 0;
                installment.SaleOrderInstallmentID = 0;
                installment.Date = DateTime.Today;
                installment.SaleValue = payment.value;
                installment.Value = installment.SaleValue;
                installment.PaymentGuid = 0;
                saleOrderInstallmentList.Add(installment);
            }
            else
            {

                // Several installments split the value evenly without rounding. For example,
                // 300.00 over 3 gives 100.00 each, while 100.00 over 3 gives 33.3333… each, which
                // is rounded only when settled into a financial entry.
                int numeroParcelas = payment.installmentsQuantity;
                for (int i = 1; i <= numeroParcelas; i++)
                {
                    SaleOrderInstallment installment = new SaleOrderInstallment();
                    installment.InstallmentCount = numeroParcelas;
                    installment.InstallmentNumber = i;
                    installment.Description = "PARCELA " + i.ToString() + " / " + numeroParcelas.ToString();
                    installment.PaymentTypeID = paymentCondition.PaymentTypeID;
                    installment.PaymentConditionID = paymentCondition.PaymentConditionID;
                    installment.SaleOrderID = 0;
                    installment.SaleOrderInstallmentID = 0;
                    installment.Date = DateTime.Today;
                    installment.SaleValue = payment.value;
                    installment.Value = payment.value / numeroParcelas;
                    installment.PaymentGuid = 0;
                    saleOrderInstallmentList.Add(installment);
                }
            }

            return saleOrderInstallmentList;
        }

        /// <summary>
        /// Posts one charge to the gateway's transactions endpoint and returns its parsed response.
        /// The payment type, boleto or credit, is resolved from the first installment's payment
        /// type alias. Card fields are checked and sent only for credit, and a boleto due date only
        /// for boleto. The payment object is changed in place: the document number and holder name
        /// default from the client, and the billing fields are filled from the order.
        /// </summary>
        private PayFasterResponse SendPaymentPayfaster(SaleOrder saleOrder, PaymentInformationRequestOrder payment, Coupon orderCoupon)
        {
            // Without a stored token the method throws before any request is built.
            string authorization = GetMarketplacePaymentToken();

            if (string.IsNullOrEmpty(authorization))
            {
                throw new InvalidOperationException("Fornecedor não possui token cadastrado no payfaster");
            }

            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Method = Method.Post;
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("authorization", "Bearer " + authorization);

            // The payment type is reloaded by the first installment's PaymentTypeID to read its
            // alias.
            PaymentType paymentType = new PaymentTypeBusiness(installAttributes, logger).Get(saleOrder.Installments[0].PaymentTypeID);

            int payFasterPaymentType = 0;

            // Only the two gateway aliases are accepted; any other payment type throws before a
            // request is sent.
            if ("BOLETOPAYFASTER".Equals(paymentType.EcfAlias))
            {
                payFasterPaymentType = (int)PayfasterPaymentTypeEnum.Boleto;
            }
            else if ("CREDITPAYFASTER".Equals(paymentType.EcfAlias))
            {
                payFasterPaymentType = (int)PayfasterPaymentTypeEnum.Credito;
            }
            else
            {
                throw new InvalidOperationException("Tipo de pagamento inválido");
            }

            string expMonth = string.Empty;
            string expYear = string.Empty;
            // These defaults run before the credit checks. The holder-name check below therefore
            // fails only when the client has no name either, and the document check only when the
            // client has no CNPJ.
            if (string.IsNullOrEmpty(payment.DocumentNumber))
            {
                payment.DocumentNumber = saleOrder.Client.CNPJ;
            }

            if (string.IsNullOrEmpty(payment.holderName))
            {
                payment.holderName = saleOrder.Client.Name;
            }

            // Interval days set the boleto due date, with 0 treated as 1, so a zero-interval
            // condition gives a boleto due tomorrow. Installments[0].PaymentCondition must be set
            // for this line.
            int interval = saleOrder.Installments[0].PaymentCondition.IntervalDays == 0 ? 1 : saleOrder.Installments[0].PaymentCondition.IntervalDays;

            if (payFasterPaymentType == (int)PayfasterPaymentTypeEnum.Credito)
            {
                if (string.IsNullOrEmpty(payment.holderName))
                {
                    throw new InvalidOperationException("Nome do cartão é obrigatório para esta condição de pagamento");
                }
                if (string.IsNullOrEmpty(payment.dueMonth.ToString()) || string.IsNullOrEmpty(payment.dueYear.ToString()))
                {
                    throw new InvalidOperationException("Data de validade do cartão é obrigatório para esta condição de pagamento");
                }
                if (string.IsNullOrEmpty(payment.cardNumber))
                {
                    throw new InvalidOperationException("Número do cartão é obrigatório para esta condição de pagamento");
                }
                if (string.IsNullOrEmpty(payment.validationCode))
                {
                    throw new InvalidOperationException("CVV do cartão é obrigatório para esta condição de pagamento");
                }
                if (string.IsNullOrEmpty(payment.DocumentNumber))
                {
                    throw new InvalidOperationException("CPF ou CNPJ é obrigatório para esta condição de pagamento");
                }

                // The expiry is sent as MMYY: month 3 becomes 03, and the year drops its first two
                // characters, so a four-digit year keeps only its last two digits.
                expMonth = payment.dueMonth.ToString().Length < 2 ? payment.dueMonth.ToString().PadLeft(2, '0') : payment.dueMonth.ToString();
                expYear = payment.dueYear.ToString().Remove(0, 2);
            }

            // Must run before the body is built, since the body's billing address fields are read
            // back from payment.
            SetBillingPaymentInformation(saleOrder, payment); // Preenche dados de faturamento que usa como contexto do cartao e boleto
            List<object> installments = new List<object>();

            // Each installment is sent with its saved ID; SetOrderInstallmentAsPaid later matches
            // ApplicationPaymentInstallmentId from notifications against these IDs.
            foreach (var saleOrderInstallment in saleOrder.Installments)
            {
                installments.Add(new { id = saleOrderInstallment.SaleOrderInstallmentID, description = saleOrderInstallment.Description, installmentNumber = saleOrderInstallment.InstallmentNumber, value = saleOrderInstallment.Value, status = true });
            }

            // The postback address embeds the saved order ID, which is why the order is saved
            // before this call.
            string postbackUrl = GenerateUrlWebHookUpdateTransaction(saleOrder.SaleOrderID);

            // Card fields, the boleto due date (yyyy-MM-dd) and the observation are filled only
            // for their own payment type and are empty strings otherwise. isCNPJ is derived from
            // the document number, and tomorrow is sent when the order has no delivery date.
            var data = new
            {
                paymentTypeId = payFasterPaymentType, //1:cash;2:creditcard;3:boleto;4:transfer
                total = saleOrder.Total,
                description = "",
                holderName = payment.holderName,
                email = saleOrder.Client.Email,
                isCNPJ = Validation.IsCnpj(payment.DocumentNumber),
                documentNumber = payment.DocumentNumber,
                phoneNumber = saleOrder.Client.Phone,
                cellNumber = saleOrder.Client.Mobile,
                birthday = saleOrder.Client.Birthday,
                billingAddressCountry = payment.BillingAddressCountry,
                billingAddressState = payment.BillingAddressState,
                billingAddressCity = payment.BillingAddressCity,
                billingAddressQuarter = payment.BillingAddressQuarter,
                billingAddressStreet = payment.BillingAddressStreet,
                billingAddressNumber = payment.BillingAddressNumber,
                billingAddressComplement = string.IsNullOrEmpty(payment.BillingAddressComplement) ? string.Empty : payment.BillingAddressComplement,
                billingAddressZipCode = payment.BillingAddressZipCode,
                totalShipping = saleOrder.Shipping,
                deliveryDate = saleOrder.DeliveryDate.HasValue ? saleOrder.DeliveryDate.Value : DateTime.Now.AddDays(1),
                deliveryAddressCountry = "BR",
                deliveryAddressState = saleOrder.DeliveryAddress.State,
                deliveryAddressCity = saleOrder.DeliveryAddress.City,
                deliveryAddressQuarter = saleOrder.DeliveryAddress.District,
                deliveryAddressStreet = saleOrder.DeliveryAddress.Address,
                deliveryAddressNumber = saleOrder.DeliveryAddress.Number,
                deliveryAddressComplement = string.IsNullOrEmpty(saleOrder.DeliveryAddress.Complement) ? string.Empty : saleOrder.DeliveryAddress.Complement,
                deliveryAddressZipCode = saleOrder.DeliveryAddress.Zipcode,
                installmentsQuantity = saleOrder.Installments.Count,
                observation = payFasterPaymentType == (int)PayfasterPaymentTypeEnum.Boleto ? saleOrder.Observation : string.Empty,
                dateDue = payFasterPaymentType == (int)PayfasterPaymentTypeEnum.Boleto ? DateTime.Now.AddDays(interval).ToString("yyyy-MM-dd") : "",
                creditCardName = payFasterPaymentType == (int)PayfasterPaymentTypeEnum.Credito ? payment.holderName : string.Empty,
                creditCardExpDate = payFasterPaymentType == (int)PayfasterPaymentTypeEnum.Credito ? expMonth + expYear : string.Empty,
                creditCardNumber = payFasterPaymentType == (int)PayfasterPaymentTypeEnum.Credito ? payment.cardNumber : string.Empty,
                creditCardCvv = payFasterPaymentType == (int)PayfasterPaymentTypeEnum.Credito ? payment.validationCode : string.Empty,
                installments = installments,
                postbackUrl = postbackUrl,
                orderCoupon = orderCoupon
            };

            // Serialized once with the helper's options for the request body, and again separately
            // for the log copy.
            string jsonData = JsonHelper.Serialize(data, true, true, false);

            request.AddJsonBody(jsonData, "application/json");

            // In the log copy, the card number and CVV are replaced by the helper's masked forms
            // through string replacement; the body already attached to the request keeps the
            // values as sent.
            string json = JsonHelper.Serialize(data);

            // oculta dados de pagamento do log
            if (!string.IsNullOrEmpty(payment.cardNumber))
            {
                json = json.Replace(payment.cardNumber, Partners.PaymentGateway.PayfasterHelper.HideCreditCardNumber(payment.cardNumber));
            }
            if (!string.IsNullOrEmpty(payment.validationCode))
            {
                json = json.Replace(payment.validationCode, Partners.PaymentGateway.PayfasterHelper.HideCreditCardValidationCode(payment.validationCode));
            }

            // The base domain comes from the helper. The masked request, and the response status
            // and body, are logged around the call.
            RestClient client = new RestClient(Partners.PaymentGateway.PayfasterHelper.GetApiPayFasterDomain() + "v1/transactions");

            logger.WriteMessage("Payfaster -- Transação pagamento pedido Marketplace -- Request", json, System.Reflection.MethodBase.GetCurrentMethod(), null);
            var response = client.Execute(request);
            logger.WriteMessage("Payfaster -- Transação pagamento pedido Marketplace -- Response", "HttpsStatus: " + response.StatusCode + "Response: " + response.Content, System.Reflection.MethodBase.GetCurrentMethod(), null);

            // A missing response, an empty body, a transport exception or a non-success status all
            // throw, with the client's error message appended.
            if (response == null || string.IsNullOrEmpty(response.Content) || response.ErrorException != null || !response.IsSuccessful)
            {
                throw new InvalidOperationException("Erro ao transacionar no Payfaster" + response.ErrorMessage);
            }
            else
            {
                return JsonHelper.Deserialize<PayFasterResponse>(response.Content);
            }
        }

        /// <summary>
        /// Reads the gateway bearer token from the stored payment configuration; both the charge
        /// and the transaction update use it.
        /// </summary>
        public string GetMarketplacePaymentToken()
        {
            return new MarketplaceConfigurationPaymentDataAccess(installAttributes, logger).Get().Token;
        }

        /// <summary>
        /// Handles a gateway status notification for an order. The transaction ID must match the
        /// one stored at checkout. The gateway status is mapped to an order status. Waiting-payment
        /// returns false with nothing changed; any other status returns true after billing,
        /// settling installments, cancelling and saving as applicable.
        /// </summary>
        public bool UpdatePayfasterTransactionStatusViaNotification(int orderID, int transactionStatus, string transactionId, List<Payable> payables)
        {
            SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);

            SaleOrder saleOrder = saleOrderBusiness.Get(orderID);

            // A missing order and a mismatched transaction ID give the same error, so neither can
            // be told apart from the message.
            if (saleOrder == null || saleOrder.PaymentTransactionId != transactionId)
            {
                throw new InvalidOperationException("Pedido não encontrado para atualização de status");
            }

            SaleOrderStatusEnum saleOrderStatus = new Partners.PaymentGateway.PayFasterBusiness(installAttributes, logger).FindSaleOrderStatusByPayfasterStatus(transactionStatus);

            if (saleOrderStatus == SaleOrderStatusEnum.Aguardando_Pagamento)
            {
                return false; // Status 1 FAbilita a criação de um novo link para pagamento
            }
            else
            {
                if (saleOrderStatus == SaleOrderStatusEnum.Approved)
                {
                    // Billing is skipped for orders already cancelled or approved, so a repeated
                    // Approved notification does not bill twice. The check uses the stored status,
                    // which is why it runs before that status is overwritten below.
                    if (saleOrder.Status != SaleOrderStatusEnum.Cancelado && saleOrder.Status != SaleOrderStatusEnum.Approved)
                    {
                        // faturar o pedido
                        saleOrderBusiness.Bill(saleOrder.SaleOrderID);
                    }
                }

                // Settlement runs for any mapped status that comes with payables, not only
                // Approved; SetOrderInstallmentAsPaid returns early itself when nothing is left to
                // settle.
                if (payables != null)
                {
                    // dar baixa das parcelas
                    SetOrderInstallmentAsPaid(saleOrder.SaleOrderID, payables);
                }

                if (saleOrderStatus == SaleOrderStatusEnum.Cancelado)
                {
                    // The cancel runs before the status save; the save below uses the instance
                    // loaded at the top of this method.
                    saleOrderBusiness.Cancel(saleOrder.SaleOrderID, null, null, null, null, null, true); // Estornando contas a receber DRE
                }

                // The status is saved only when it changed, so a repeated notification with the
                // same status writes nothing here.
                if (saleOrderStatus != saleOrder.Status)
                {
                    saleOrder.Status = saleOrderStatus;
                    saleOrder = saleOrderBusiness.Save(saleOrder);
                }

                return true;
            }
        }

        /// <summary>
        /// Records a revenue entry for the installments named by the payables. Payable IDs are
        /// converted to int and matched against SaleOrderInstallmentID. A non-numeric ID makes
        /// Convert.ToInt32 throw. When no matched installment still has a positive balance, the
        /// method returns, which keeps a repeated notification from posting revenue twice.
        /// </summary>
        private void SetOrderInstallmentAsPaid(int saleOrderId, List<Payable> payables)
        {
            SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(installAttributes, logger);

            SaleOrder saleOrder = saleOrderBusiness.Get(saleOrderId);

            if (saleOrder == null)
            {
                throw new InvalidOperationException("Pedido não encontrado");
            }

            if (payables == null)
            {
                throw new InvalidOperationException("Lista de recebíveis não pode ser null para fazer baixa");
            }

            List<int> listPayableIDs = payables.Select(payable => Convert.ToInt32(payable.ApplicationPaymentInstallmentId)).ToList();
            List<SaleOrderInstallment> saleOrderInstallmentList = saleOrder.Installments.Where(installment => listPayableIDs.Contains(installment.SaleOrderInstallmentID)).ToList();

            // No match at all, or matches that all sit at zero balance, end the method here;
            // ToList itself never yields null.
            if (saleOrderInstallmentList == null || saleOrderInstallmentList.Where(x => x.Balance > 0).Count() == 0)
            {
                return; // Contas a receber já baixadas
            }

            FinancialAccountBusiness financialAccountBusiness = new FinancialAccountBusiness(installAttributes, logger);
            FinancialManagementAccountBusiness financialManagementAccountBusiness = new FinancialManagementAccountBusiness(installAttributes, logger);
            FinancialEntryBusiness financialEntryBusiness = new FinancialEntryBusiness(installAttributes, logger);

            // The target financial account is found by exact name and created on first use, and
            // later calls reuse it; if several share that name, the first one listed is used.
            FinancialAccount financialAccount = financialAccountBusiness.List(null).Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.Equals("Central de Compras")).FirstOrDefault();

            if (financialAccount == null)
            {
                // Criar conta fianceira
                financialAccount = new FinancialAccount();
                financialAccount.AccountID = 0;
                financialAccount.Active = true;
                financialAccount.Name = "Central de Compras";
                financialAccount = financialAccountBusiness.Save(financialAccount);
            }

            // The management account is found the same way and, when missing, created as an active
            // credit account under DRE account 1.
            FinancialManagementAccount financialManagementAccount = financialManagementAccountBusiness.List(null, null).Where(x => !string.IsNullOrEmpty(x.Name) && x.Name.Equals("Central de Compras")).FirstOrDefault();

            if (financialManagementAccount == null)
            {
                // Criar conta gerencial
                financialManagementAccount = new FinancialManagementAccount();
                financialManagementAccount.Active = true;
                financialManagementAccount.ManagementAccountID = 0;
                financialManagementAccount.DreAccountID = 1; // -- 1 Receita
                financialManagementAccount.IsCredit = true;
                financialManagementAccount.Name = "Central de Compras";
                financialManagementAccount = financialManagementAccountBusiness.Save(financialManagementAccount);
            }

            // Receber
            FinancialEntry financialEntry = new FinancialEntry();
            financialEntry.Account = financialAccount;
            financialEntry.AccountID = financialAccount.AccountID;
            financialEntry.Date = DateTime.Now;
            financialEntry.ManagementAccount = financialManagementAccount;
            financialEntry.ManagementAccountID = financialManagementAccount.ManagementAccountID;
            // The payment type of the entry comes from the order's first installment.
            financialEntry.PaymentType = saleOrder.Installments[0].PaymentType;
            financialEntry.PaymentTypeID = saleOrder.Installments[0].PaymentTypeID;
            // The entry value is the whole order total rounded to two places, not the sum of the
            // installments being settled. For a 3-installment order with one installment settled,
            // the entry carries the full total while only one event is added.
            financialEntry.Value = (double)Math.Round(saleOrder.Total, 2);
            financialEntry.EntryEvents = new List<FinancialEntryEvent>();

            // One event is added per matched installment that still has a balance. Amounts are
            // rounded to two decimals with the default midpoint-to-even rule and converted to
            // double, so 33.3333… becomes 33.33 in Amortized, Balance and Value.
            foreach (var item in saleOrderInstallmentList.Where(x => x.Balance > 0))
            {
                FinancialEntryEvent financialEntryEvent = new FinancialEntryEvent();
                financialEntryEvent.Amortized = (double)Math.Round(item.Value, 2);
                financialEntryEvent.Balance = (double)Math.Round(item.Value, 2);
                financialEntryEvent.Discount = (double)Math.Round(item.Discount, 2);
                financialEntryEvent.EntryEventID = 0;
                financialEntryEvent.Interest = (double)Math.Round(item.Interest, 2);
                financialEntryEvent.TotalValue = (double)Math.Round(item.SaleValue, 2);
                financialEntryEvent.Value = (double)Math.Round(item.Value, 2);
                financialEntryEvent.EventID = item.EventID;
                financialEntry.EntryEvents.Add(financialEntryEvent);
            }
            financialEntry = financialEntryBusiness.SaveRevenue(financialEntry);
        }

        /// <summary>
        /// Builds the gateway postback address for the current environment, ending in the install's
        /// client ID and the order ID. An environment other than development, homologation or
        /// production throws.
        /// </summary>
        private string GenerateUrlWebHookUpdateTransaction(int orderId)
        {
            switch (Application.GetEnvironment())
            {
                case ApplicationEnvironmentEnum.Development:
                    return string.Format("https://api-erp.dev.shop-erp.example/integracao-marketplace/PostbackUpdateStatus/{0}/{1}", installAttributes.ClientId.ToString(), orderId);
                case ApplicationEnvironmentEnum.Homologation:
                    return string.Format("https://api-erp.homolog.shop-erp.example/integracao-marketplace/PostbackUpdateStatus/{0}/{1}", installAttributes.ClientId.ToString(), orderId);
                case ApplicationEnvironmentEnum.Production:
                    return string.Format("https://api-erp.shop-erp.example/integracao-marketplace/PostbackUpdateStatus/{0}/{1}", installAttributes.ClientId.ToString(), orderId);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// PATCHes the gateway transaction with the order ID after checkout, sending no body. A
        /// missing response, an empty body or a transport exception throws. Unlike the charge call,
        /// an HTTP error status that still carries a body does not throw here.
        /// </summary>
        private void UpdatePayfasterTransactionGuid(int transactionId, int saleOrderId)
        {
            string authorization = GetMarketplacePaymentToken();

            RestRequest request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Method = Method.Patch;
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("authorization", "Bearer " + authorization);

            RestClient client = new RestClient(Partners.PaymentGateway.PayfasterHelper.GetApiPayFasterDomain() + "v1/transactions/" + transactionId.ToString() + "/" + saleOrderId.ToString() + "/UpdateTransactionApplicationGuid");

            var response = client.Execute(request);

            if (response == null || string.IsNullOrEmpty(response.Content) || response.ErrorException != null)
            {
                throw new InvalidOperationException(response.ErrorMessage);
            }
        }

        /// <summary>
        /// Copies the order's billing address into the payment object's billing fields, with the
        /// country fixed to BR; the charge body reads them from there.
        /// </summary>
        private void SetBillingPaymentInformation(SaleOrder saleOrder, PaymentInformationRequestOrder payment)
        {
            payment.BillingAddressCountry = "BR";
            payment.BillingAddressState = saleOrder.BillingAddress.State;
            payment.BillingAddressCity = saleOrder.BillingAddress.City;
            payment.BillingAddressQuarter = saleOrder.BillingAddress.District;
            payment.BillingAddressStreet = saleOrder.BillingAddress.Address;
            payment.BillingAddressNumber = saleOrder.BillingAddress.Number;
            payment.BillingAddressComplement = saleOrder.BillingAddress.Complement;
            payment.BillingAddressZipCode = saleOrder.BillingAddress.Zipcode;
        }

        /// <summary>
        /// Renders export rows into one sheet: a styled header row, one row per export entry across
        /// 34 fixed columns, then blank padding rows. The result is XLSX unless the requested file
        /// type is Xls. Numbers are written as text formatted with the current culture.
        /// </summary>
        public byte[] Export(DownloadFileInfo downloadFileInfo, List<MarketplaceOrderExport> list, IList<Permission> permissions, bool showErrors = false)
        {
            PermissionConfigurationBusiness permissionConfigurationBusiness = new PermissionConfigurationBusiness(installAttributes, logger);
            permissionConfigurationBusiness.GetPermissionValue(permissions, RalsaZo.Models.Security.EnumPermissions.EnablesVariablesEditExportExcelOrder);

            IWorkbook wk = new XSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xls)
            {
                // HSSFWorkbook writes the binary .xls format, replacing the XLSX workbook created
                // above.
                wk = new HSSFWorkbook();
            }

            ISheet sheet = wk.CreateSheet("Pedidos");
            int rowIndex = 0;

            IRow row = sheet.CreateRow(rowIndex);

            ICell cell;

            IFont font = wk.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            // Grey header style for optional columns and red for required ones. Every column here
            // is optional, including the error column whose IsRequired is null, so only grey is
            // used.
            ICellStyle stylePersonalized = wk.CreateCellStyle();
            stylePersonalized.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            stylePersonalized.FillPattern = FillPattern.SolidForeground;
            stylePersonalized.Alignment = HorizontalAlignment.Center;
            stylePersonalized.SetFont(font);

            ICellStyle styleRequired = wk.CreateCellStyle();
            styleRequired.FillForegroundColor = IndexedColors.Red.Index;
            styleRequired.FillPattern = FillPattern.SolidForeground;
            styleRequired.Alignment = HorizontalAlignment.Center;
            styleRequired.SetFont(font);

            List<ExportColumnInfo> columns = new List<ExportColumnInfo>();

            columns.Add(new ExportColumnInfo { Name = "Numero Pedido", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Status", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Status de Entrega", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Status de Pagamento", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Data de Emissão", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Data de Entrega", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Data de Faturamento", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Nome Cliente", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Cnpj", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Ie", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Email", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Telefone", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Total", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Faturamento Logradouro", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Faturamento Numero", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Faturamento Complemento", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Faturamento Bairro", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Faturamento Cidade", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Faturamento Estado", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Faturamento CEP", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Entrega Logradouro", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Entrega Numero", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Entrega Complemento", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Entrega Bairro", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Entrega Cidade", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Entrega Estado", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "End Entrega CEP", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Forma de Pagamento", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Cod Produto", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Cod Barras", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Nome do Produto", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Quantidade", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Valor Unitário", IsRequired = false });
            columns.Add(new ExportColumnInfo { Name = "Valor Total", IsRequired = false });

            // The error column gets a header, but the data rows below write no cell under it.
            if (showErrors)
            {
                columns.Add(new ExportColumnInfo { Name = "Erro" });
            }

            for (int i = 0; i < columns.Count; i++)
            {
                cell = row.CreateCell(i);
                cell.SetCellValue(columns[i].Name);

                // A null IsRequired counts as optional.
                if (!(columns[i].IsRequired ?? false))
                {
                    cell.CellStyle = stylePersonalized;
                }
                else
                {
                    cell.CellStyle = styleRequired;
                }
            }

            // Cell positions are hard-coded and must stay in step with the header order above;
            // adding a column means changing both.
            foreach (var item in list)
            {
                rowIndex++;

                row = sheet.CreateRow(rowIndex);

                row.CreateCell(0).SetCellValue(item.SaleOrderID);
                row.CreateCell(1).SetCellValue(item.Status);
                row.CreateCell(2).SetCellValue(item.DeliveryStatus);
                row.CreateCell(3).SetCellValue(item.PaymentStatus);
                row.CreateCell(4).SetCellValue(item.IssueDate.ToString("dd/MM/yyyy"));
                row.CreateCell(5).SetCellValue(item.DeliveryDate.HasValue ? item.DeliveryDate.Value.ToString("dd/MM/yyyy") : "");
                row.CreateCell(6).SetCellValue(item.BillingDate.HasValue ? item.BillingDate.Value.ToString("dd/MM/yyyy") : "");
                row.CreateCell(7).SetCellValue(item.OfficialName);
                row.CreateCell(8).SetCellValue(item.Cnpj);
                row.CreateCell(9).SetCellValue(item.Ie);
                row.CreateCell(10).SetCellValue(item.Email);
                row.CreateCell(11).SetCellValue(item.Phone);
                // The total and the item numbers become text with digit grouping and two decimals
                // in the current culture, so the sheet holds them as strings rather than numeric
                // cells.
                row.CreateCell(12).SetCellValue(item.Total.ToString("#,##0.00"));
                row.CreateCell(13).SetCellValue(item.BillingStreet);
                row.CreateCell(14).SetCellValue(item.BillingNumber);
                row.CreateCell(15).SetCellValue(item.BillingComplement);
                row.CreateCell(16).SetCellValue(item.BillingQuarter);
                row.CreateCell(17).SetCellValue(item.BillingCity);
                row.CreateCell(18).SetCellValue(item.BillingState);
                row.CreateCell(19).SetCellValue(item.BillingZipCode);
                row.CreateCell(20).SetCellValue(item.DeliveryStreet);
                row.CreateCell(21).SetCellValue(item.DeliveryNumber);
                row.CreateCell(22).SetCellValue(item.DeliveryComplement);
                row.CreateCell(23).SetCellValue(item.DeliveryQuarter);
                row.CreateCell(24).SetCellValue(item.DeliveryCity);
                row.CreateCell(25).SetCellValue(item.DeliveryState);
                row.CreateCell(26).SetCellValue(item.DeliveryZipCode);
                row.CreateCell(27).SetCellValue(item.PaymentType);
                row.CreateCell(28).SetCellValue(item.ItemID);
                row.CreateCell(29).SetCellValue(item.ItemBarcode);
                row.CreateCell(30).SetCellValue(item.ItemName);
                row.CreateCell(31).SetCellValue(item.QuantityItems.ToString("#,##0.00"));
                row.CreateCell(32).SetCellValue(item.UnitItem.ToString("#,##0.00"));
                row.CreateCell(33).SetCellValue(item.TotalItem.ToString("#,##0.00"));
            }

            //cria linhas em branco até a linha 20 para o usuario adicionar suas informações
            while (rowIndex < 20)
            {
                // Pads up to row index 20. With 3 data rows at indexes 1 to 3, rows 4 to 20 are
                // added, 17 in all; with 20 or more data rows nothing is added. Each blank row
                // holds a space in its first two cells.
                rowIndex++;

                row = sheet.CreateRow(rowIndex);

                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }

            // Auto-sizing runs after all rows exist, so widths take the data into account as well
            // as the headers.
            for (int i = 0; i < columns.Count; i++)
            {
                sheet.AutoSizeColumn(i);
            }

            byte[] fileBytes;

            // The workbook is written to a memory stream and returned as a byte array; nothing is
            // written to disk.
            using (var ms = new System.IO.MemoryStream())
            {
                wk.Write(ms);
                fileBytes = ms.ToArray();
            }

            return fileBytes;
        }

        /// <summary>
        /// Writes the same 34 columns as Export in semicolon-separated form and returns UTF-8 bytes
        /// prefixed with the byte-order mark. Every field, including the last, is followed by a
        /// semicolon. The file-info, permission and error-flag parameters are not read here.
        /// </summary>
        public byte[] ExportCSV(DownloadFileInfo downloadFileInfo, List<MarketplaceOrderExport> list, IList<Permission> permissions, bool showErrors = false)
        {
            StringBuilder csv = new StringBuilder();

            string[] headers = new string[]
            {
                "ID", "status", "status_de_entrega", "status_de_pagamento", "data_de_emissao", "data_de_entrega", "data_de_faturamento",
                "nome_cliente", "cnpj", "ie", "email", "telefone", "total",
                "end_faturamento_logradouro", "end_faturamento_numero", "end_faturamento_complemento", "end_faturamento_bairro",
                "end_faturamento_cidade", "end_faturamento_estado", "end_faturamento_cep",
                "end_entrega_logradouro", "end_entrega_numero", "end_entrega_complemento", "end_entrega_bairro",
                "end_entrega_cidade", "end_entrega_estado", "end_entrega_cep",
                "forma_de_pagamento", "cod_produto", "cod_barras", "nome_do_produto", "quantidade", "valor_unitario", "valor_total"
            };

            // Each header is followed by a semicolon, matching the trailing semicolon that
            // ExportItemCSV leaves on every row.
            foreach (var header in headers)
            {
                csv.Append(header);
                csv.Append(";");
            }
            csv.AppendLine();

            foreach (var item in list)
            {
                csv.AppendLine(ExportItemCSV(item));
            }

            byte[] fileBytes = Encoding.UTF8.GetBytes(csv.ToString());

            return Encoding.UTF8.GetPreamble().Concat(fileBytes).ToArray();
        }

        /// <summary>
        /// Writes a workbook with three sheets: header, item and client layouts. Each sheet gets
        /// one row per export entry, so an order with several items appears on several header-sheet
        /// rows. Order numbers are MKP plus the sequential sale number left-padded to 10 digits, so
        /// 42 becomes MKP0000000042. Dates are written as yyyyMMdd.
        /// </summary>
        public byte[] ExportExcelSAP(DownloadFileInfo downloadFileInfo, List<MarketplaceOrderExport> list, IList<Permission> permissions, bool showErrors = false)
        {
            PermissionConfigurationBusiness permissionConfigurationBusiness = new PermissionConfigurationBusiness(installAttributes, logger);
            permissionConfigurationBusiness.GetPermissionValue(permissions, RalsaZo.Models.Security.EnumPermissions.EnablesVariablesEditExportExcelOrder);

            IWorkbook wk = new XSSFWorkbook();

            if (downloadFileInfo.FileType == DownloadFileTypesEnum.Xls)
            {
                wk = new HSSFWorkbook();
            }

            // Sheets are held by index and fetched through GetExportSheet, which throws if an
            // index is missing.
            Dictionary<int, ISheet> sheets = new Dictionary<int, ISheet>();
            sheets.Add(0, wk.CreateSheet("Layout Cabecalho"));
            sheets.Add(1, wk.CreateSheet("Layout de Item"));
            sheets.Add(2, wk.CreateSheet("Layout Cliente"));

            IFont font = wk.CreateFont();
            font.FontHeightInPoints = 12;
            font.FontName = "Arial";
            font.IsBold = true;

            ICellStyle stylePersonalized = wk.CreateCellStyle();
            stylePersonalized.FillForegroundColor = IndexedColors.Grey25Percent.Index;
            stylePersonalized.FillPattern = FillPattern.SolidForeground;
            stylePersonalized.Alignment = HorizontalAlignment.Center;
            stylePersonalized.SetFont(font);

            ICellStyle styleRequired = wk.CreateCellStyle();
            styleRequired.FillForegroundColor = IndexedColors.Red.Index;
            styleRequired.FillPattern = FillPattern.SolidForeground;
            styleRequired.Alignment = HorizontalAlignment.Center;
            styleRequired.SetFont(font);

            // Aba de cabeçalho do pedido
            List<ExportColumnInfo> headerColumns = new List<ExportColumnInfo>();
            headerColumns.Add(new ExportColumnInfo { Name = "NUMERO CNPJ", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "N° pedido do recebor da mercadoria", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "Data do pedido", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "ID User", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "Tipo doc.vendas", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "ID User2", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "Nº do pedido", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "Tipo de pedido", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "Total NF", IsRequired = false });
            headerColumns.Add(new ExportColumnInfo { Name = "Total Liquido", IsRequired = false });

            if (showErrors)
            {
                headerColumns.Add(new ExportColumnInfo { Name = "Erro" });
            }

            ISheet sheet = GetExportSheet(sheets, 0);
            WriteExportHeaderRow(sheet, headerColumns, styleRequired, stylePersonalized);

            int rowIndex = 0;
            IRow row;

            foreach (var item in list)
            {
                rowIndex++;

                row = sheet.CreateRow(rowIndex);

                row.CreateCell(0).SetCellValue(item.Cnpj);
                row.CreateCell(1).SetCellValue("MKP" + item.SequencialSale.ToString().PadLeft(10, '0'));
                row.CreateCell(2).SetCellValue(item.IssueDate.ToString("yyyyMMdd"));
                row.CreateCell(3).SetCellValue("MKUP");
                // Column 4 of the header sheet is left without a cell, and the user and type
                // columns get a fixed code.
                row.CreateCell(5).SetCellValue("MKUP");
                row.CreateCell(6).SetCellValue(item.SaleOrderID);
                row.CreateCell(7).SetCellValue("MKUP");
                // Totals are written as numeric cells here, unlike the text-formatted numbers in
                // Export.
                row.CreateCell(8).SetCellValue(Convert.ToDouble(item.Total));
                row.CreateCell(9).SetCellValue(Convert.ToDouble(item.TotalItem));
            }

            FillExportBlankRows(sheet, rowIndex);
            AutoSizeExportColumns(sheet, headerColumns.Count);

            // Aba de itens do pedido
            List<ExportColumnInfo> itemColumns = new List<ExportColumnInfo>();
            itemColumns.Add(new ExportColumnInfo { Name = "N° Pedido", IsRequired = false });
            itemColumns.Add(new ExportColumnInfo { Name = "Data Pedido", IsRequired = false });
            itemColumns.Add(new ExportColumnInfo { Name = "Item", IsRequired = false });
            itemColumns.Add(new ExportColumnInfo { Name = "Material", IsRequired = false });
            itemColumns.Add(new ExportColumnInfo { Name = "Qtd", IsRequired = false });
            itemColumns.Add(new ExportColumnInfo { Name = "Preço liquido", IsRequired = false });
            itemColumns.Add(new ExportColumnInfo { Name = "Preço Bruto", IsRequired = false });

            if (showErrors)
            {
                itemColumns.Add(new ExportColumnInfo { Name = "Erro" });
            }

            sheet = GetExportSheet(sheets, 1);
            WriteExportHeaderRow(sheet, itemColumns, styleRequired, stylePersonalized);

            rowIndex = 0;

            foreach (var item in list)
            {
                rowIndex++;

                row = sheet.CreateRow(rowIndex);

                row.CreateCell(0).SetCellValue("MKP" + item.SequencialSale.ToString().PadLeft(10, '0'));
                row.CreateCell(1).SetCellValue(item.IssueDate.ToString("yyyyMMdd"));
                // The item position counts across all rows of the sheet rather than restarting per
                // order, so the third row gets 003 even when it starts a new order.
                row.CreateCell(2).SetCellValue(rowIndex.ToString().PadLeft(3, '0'));
                row.CreateCell(3).SetCellValue(item.ItemID);
                row.CreateCell(4).SetCellValue(Convert.ToDouble(item.QuantityItems));
                row.CreateCell(5).SetCellValue(Convert.ToDouble(item.UnitItem));
                row.CreateCell(6).SetCellValue(Convert.ToDouble(item.TotalItem));
            }

            FillExportBlankRows(sheet, rowIndex);
            AutoSizeExportColumns(sheet, headerColumns.Count);

            // Aba de clientes
            List<ExportColumnInfo> clientColumns = new List<ExportColumnInfo>();
            clientColumns.Add(new ExportColumnInfo { Name = "Codigo da Solicitacao de Cliente", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Codigo Cliente", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Tipo de Solicitacao", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Data", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Hora", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "ID User", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Grupo de contas", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Número CNPJ", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Nome", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Termo de pesquisa 1", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Rua", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Nº", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Suplemento", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Bairro", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Código postal", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Cidade", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Região", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Chave do país", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Telefone", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Fax", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Num. Inscr.Est.", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Endereço de e-mail", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Endereço de e-mail2", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Equipe de vendas", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "Grupo de clientes", IsRequired = false });
            clientColumns.Add(new ExportColumnInfo { Name = "DATA FUNDAÇÃO", IsRequired = false });

            if (showErrors)
            {
                clientColumns.Add(new ExportColumnInfo { Name = "Erro" });
            }

            sheet = GetExportSheet(sheets, 2);
            WriteExportHeaderRow(sheet, clientColumns, styleRequired, stylePersonalized);

            rowIndex = 0;

            foreach (var item in list)
            {
                rowIndex++;

                row = sheet.CreateRow(rowIndex);

                // Columns 0, 2 and 9 are left without cells, and the address columns take the
                // delivery address rather than the billing address.
                row.CreateCell(1).SetCellValue(item.ClientID);
                row.CreateCell(3).SetCellValue(item.IssueDate.ToString("dd/MM/yyyy"));
                row.CreateCell(4).SetCellValue(item.IssueDate.ToString("HH:mm"));
                row.CreateCell(5).SetCellValue("MKUP");
                row.CreateCell(6).SetCellValue("Z001");
                row.CreateCell(7).SetCellValue(item.Cnpj);
                row.CreateCell(8).SetCellValue(item.OfficialName);
                row.CreateCell(10).SetCellValue(item.DeliveryStreet);
                row.CreateCell(11).SetCellValue(item.DeliveryNumber);
                row.CreateCell(12).SetCellValue(item.DeliveryComplement);
                row.CreateCell(13).SetCellValue(item.DeliveryQuarter);
                row.CreateCell(14).SetCellValue(item.DeliveryZipCode);
                row.CreateCell(15).SetCellValue(item.DeliveryCity);
                row.CreateCell(16).SetCellValue(item.DeliveryState);
                row.CreateCell(17).SetCellValue(item.DeliveryCountry);
                row.CreateCell(18).SetCellValue(item.Phone);
                row.CreateCell(19).SetCellValue(string.Empty);
                row.CreateCell(20).SetCellValue(item.Ie);
                row.CreateCell(21).SetCellValue(item.Email);
                row.CreateCell(22).SetCellValue(string.Empty);
                // Fixed codes fill the sales team and customer group columns for every row.
                row.CreateCell(23).SetCellValue("009");
                row.CreateCell(24).SetCellValue("13");
            }

            FillExportBlankRows(sheet, rowIndex);
            AutoSizeExportColumns(sheet, headerColumns.Count);

            byte[] fileBytes;

            using (var ms = new System.IO.MemoryStream())
            {
                wk.Write(ms);
                fileBytes = ms.ToArray();
            }

            return fileBytes;
        }

        /// <summary>
        /// Returns the sheet stored under the index, and throws a plain Exception when there is
        /// none.
        /// </summary>
        private ISheet GetExportSheet(Dictionary<int, ISheet> sheets, int index)
        {
            ISheet sheet;

            if (!sheets.TryGetValue(index, out sheet))
            {
                throw new Exception("Erro na busca de aba no dicionario!");
            }

            return sheet;
        }

        /// <summary>
        /// Writes the header into row 0 of the sheet. A null IsRequired counts as optional and gets
        /// the grey style.
        /// </summary>
        private void WriteExportHeaderRow(ISheet sheet, List<ExportColumnInfo> columns, ICellStyle styleRequired, ICellStyle stylePersonalized)
        {
            IRow row = sheet.CreateRow(0);

            for (int i = 0; i < columns.Count; i++)
            {
                ICell cell = row.CreateCell(i);
                cell.SetCellValue(columns[i].Name);

                if (!(columns[i].IsRequired ?? false))
                {
                    cell.CellStyle = stylePersonalized;
                }
                else
                {
                    cell.CellStyle = styleRequired;
                }
            }
        }

        /// <summary>
        /// rowIndex is the last data row written. Blank rows are added up to index 20, each with a
        /// space in its first two cells, so with 5 data rows, rows 6 to 20 are created.
        /// </summary>
        private void FillExportBlankRows(ISheet sheet, int rowIndex)
        {
            while (rowIndex < 20)
            {
                rowIndex++;

                IRow row = sheet.CreateRow(rowIndex);

                row.CreateCell(0).SetCellValue(" ");
                row.CreateCell(1).SetCellValue(" ");
            }
        }

        /// <summary>
        /// Auto-sizes columns 0 through columnCount minus one, so it should run after the sheet's
        /// rows are written.
        /// </summary>
        private void AutoSizeExportColumns(ISheet sheet, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                sheet.AutoSizeColumn(i);
            }
        }

        /// <summary>
        /// Builds one CSV line in header order. Every value is wrapped in double quotes except the
        /// total, which is written bare. IssueDate uses the default DateTime conversion, while the
        /// delivery and billing dates use dd/MM/yyyy and are empty when missing.
        /// </summary>
        private string ExportItemCSV(MarketplaceOrderExport item)
        {
            StringBuilder line = new StringBuilder();

            object[] valuesBeforeTotal = new object[]
            {
                item.SaleOrderID, item.Status, item.DeliveryStatus, item.PaymentStatus, item.IssueDate,
                item.DeliveryDate.HasValue ? item.DeliveryDate.Value.ToString("dd/MM/yyyy") : "",
                item.BillingDate.HasValue ? item.BillingDate.Value.ToString("dd/MM/yyyy") : "",
                item.OfficialName, item.Cnpj, item.Ie, item.Email, item.Phone
            };

            foreach (var value in valuesBeforeTotal)
            {
                line.AppendFormat("\"{0}\"", value);
                line.Append(";");
            }

            // total sai sem aspas
            line.AppendFormat("{0}", item.Total.ToString("#,##0.00"));
            line.Append(";");

            // The numbers after the total are formatted with grouping and two decimals in the
            // current culture and then quoted like the other values.
            object[] valuesAfterTotal = new object[]
            {
                item.BillingStreet, item.BillingNumber, item.BillingComplement, item.BillingQuarter, item.BillingCity, item.BillingState, item.BillingZipCode,
                item.DeliveryStreet, item.DeliveryNumber, item.DeliveryComplement, item.DeliveryQuarter, item.DeliveryCity, item.DeliveryState, item.DeliveryZipCode,
                item.PaymentType, item.ItemID, item.ItemBarcode, item.ItemName,
                item.QuantityItems.ToString("#,##0.00"), item.UnitItem.ToString("#,##0.00"), item.TotalItem.ToString("#,##0.00")
            };

            foreach (var value in valuesAfterTotal)
            {
                line.AppendFormat("\"{0}\"", value);
                line.Append(";");
            }

            // No line break is added here; ExportCSV appends it.
            return line.ToString();
        }

        #endregion
    }

}
