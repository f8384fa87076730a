/*
 * Turns orders fetched from a remote e-commerce API into ERP SaleOrder objects, complete with
 * client, delivery address, items and installments, and returns them without saving them.
 * SaleOrderListFromECommerceAndPrepare fetches one page of orders, using a page index and size
 * stored as JSON in the B2C configuration. It advances and saves that index when a full page comes
 * back. SaleOrderFromECommerceAndPrepare reprocesses a single JSON order instead. Both send each
 * order through SaleOrderPrepare, which validates it, builds address, client, items and
 * installments in that order, and checks the totals. Errors for an order are caught and returned
 * as a B2cSaleOrder with Error and Message set, so one bad order does not stop a batch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using RalsaZo.Business.B2cIntegration;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Location;
using RalsaZo.Business.Person;
using RalsaZo.Business.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.B2cIntegration.Calindra.DALVONEX;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Location;
using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Dapper;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Queue;
using Newtonsoft.Json.Linq;

namespace RalsaZo.Business.B2cIntegration
{
    /// <summary>
    /// Integration for one order source, built on CalindraBusiness. Its overrides read orders and
    /// map them into ERP sale orders. Sending status back to the platform is reduced to an
    /// immediate success.
    /// </summary>
    public class CalindraDALVONEXBusiness : CalindraBusiness
    {
        // Attributes

        private readonly Models.Common.InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        /// <summary>
        /// Supplies the endpoint, credentials, platform ID, and the JSON page state that
        /// UpdatePageIndex rewrites and saves.
        /// </summary>
        private readonly B2cConfiguration _b2cConfiguration;
        private readonly B2cIntegrationBusiness _b2cIntegrationBusiness;
        private readonly LocationBusiness _locationBusiness;
        /// <summary>
        /// Set only when EndpointURL is non-empty. APIGetFullSaleOrderCXCP uses it without a check,
        /// so listing orders needs a configured endpoint.
        /// </summary>
        private readonly RestClient _restClient;

        public CalindraDALVONEXBusiness(Models.Common.InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger, B2cConfiguration b2cConfiguration) : base(installAttributes, logger, b2cConfiguration)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this._b2cConfiguration = b2cConfiguration;
            // Shared by ClientDeliveryAddressPrepare to look up city data by zip code.
            this._locationBusiness = new LocationBusiness(this.installAttributes, logger);
            this._b2cIntegrationBusiness = new B2cIntegrationBusiness(this.installAttributes, logger, this._b2cConfiguration, this);

            if (!string.IsNullOrEmpty(_b2cConfiguration.EndpointURL)) 
            {
                // Every request sends the configured username and password as HTTP Basic
                // authentication, and carries a default JSON content type header.
                this._restClient            = new RestClient(new RestClientOptions(_b2cConfiguration.EndpointURL)
                {
                    Authenticator           = new HttpBasicAuthenticator(_b2cConfiguration.Username, _b2cConfiguration.Password)
                });

                _restClient.AddDefaultHeader("Content-Type", "application/json");
            }
             
        }

        /// <summary>
        /// Validates one incoming order and maps it into an unsaved SaleOrder. Any failure is
        /// thrown as an exception, which the public callers turn into an error entry. The
        /// serialized request is kept in B2cSaleOrder.JsonRequest so the order can be reprocessed
        /// later.
        /// </summary>
        internal SaleOrder SaleOrderPrepare(CalindraOrderDALVONEX orderRequest)
        {
            var jsonOrderRequest = JsonConvert.SerializeObject(orderRequest);

            var methodBase = MethodInfo.GetCurrentMethod();

            logger.WriteMessage(String.Format("Integração e-Commerce (B2C) [{0}] - Pedido - Request", this._b2cConfiguration.B2cPlatformID), jsonOrderRequest, methodBase);

            // These checks only reject null or zero. Empty address strings get past them but are
            // rejected later by ClientDeliveryAddressPrepare. The BillInstallments check also
            // keeps InstallmentPrepare from dividing by zero.
            if (orderRequest == null) throw new Exception("Request null ou inválido");
            if (orderRequest.OrderId == 0) throw new Exception("OrderId inválido");
            if (orderRequest.CostumerFullName == null) throw new Exception("CostumerFullName null ou inválido");
            if (orderRequest.CostumerDocument == null) throw new Exception("CostumerDocument null ou inválido");
            if (orderRequest.CostumerEmail == null) throw new Exception("CostumerEmail null ou inválido");
            if (orderRequest.AddressZipCode == null) throw new Exception("AddressZipCode null ou inválido");
            if (orderRequest.AddressState == null) throw new Exception("AddressState null ou inválido");
            if (orderRequest.AddressCity == null) throw new Exception("AddressCity null ou inválido");
            if (orderRequest.AddressNeighborhood == null) throw new Exception("AddressNeighborhood null ou inválido");
            if (orderRequest.AddressStreet == null) throw new Exception("AddressStreet null ou inválido");
            if (orderRequest.AddressNumber == null) throw new Exception("AddressNumber null ou inválido");
            if (orderRequest.OrderDate == null) throw new Exception("OrderDate null ou inválido");
            if (orderRequest.BillPaymentType == null) throw new Exception("BillPaymentType null ou inválido");
            if (orderRequest.BillInstallments == 0) throw new Exception("BillInstallments null ou inválido");
            if (orderRequest.SendDate == null) throw new Exception("SendDate null ou inválido");
            if (orderRequest.Products == null) throw new Exception("Products null ou inválido");
            if (orderRequest.Products.Count == 0) throw new Exception("Products null ou inválido");

            string preLogString = string.Format("Importação do pedido [{0}] [{1}]", _b2cConfiguration.B2cPlatformID, orderRequest.OrderId);

            logger.WriteMessage(preLogString + " - Pedido", string.Format("Validar se pedido [{0}] já existe na tabela B2CSaleOrder", orderRequest.OrderId), methodBase);
            // An existing B2C record only blocks the import when it is already linked to an ERP
            // order (OrderAppID > 0). A record with OrderAppID 0 can be prepared again.
            var chkSaleOrder = _b2cIntegrationBusiness.B2cSaleOrderGetByB2cID(orderRequest.OrderId);
            if (chkSaleOrder != null && chkSaleOrder.OrderAppID > 0) throw new Exception(string.Format("Pedido [{0}] já criado anteriormente no ERP [{1}]", orderRequest.OrderId, chkSaleOrder.OrderAppID));

            logger.WriteMessage(preLogString + " - Cliente [" + orderRequest.CostumerEmail + "]", "Preparando dados dos endereços", methodBase);
            // The address must be built before the client, because ClientPrepare uses it to match
            // or append the client's addresses.
            var clientDeliveryAddress = this.ClientDeliveryAddressPrepare(orderRequest);

            logger.WriteMessage(preLogString + " - Cliente [" + orderRequest.CostumerEmail + "]", "Preparando dados do cliente", methodBase);
            var client = this.ClientPrepare(orderRequest, clientDeliveryAddress);

            logger.WriteMessage(preLogString + " - Produtos", "Preparando dados dos produtos", methodBase);
            decimal generalDiscount = 0;
            // generalDiscount comes back as the sum of the mapped ERP line totals minus the sum of
            // the platform's ProductPrice values. It can be negative when the platform prices are
            // above catalog prices.
            var lstItems = ItemPrepare(orderRequest, ref generalDiscount);

            // This happens when no product name has a gift mapping valid on the order date.
            if (lstItems.Count == 0) throw new Exception("Nenhum produto mapeado no pedido");

            logger.WriteMessage(preLogString + " - Pagamentos", "Preparando dados dos pagamentos", methodBase);
            List<SaleOrderInstallment> lstSaleOrderInstallment = this.InstallmentPrepare(orderRequest);

            logger.WriteMessage(preLogString + " - Pedido", "Preparando dados do pedido", methodBase);

            // Finds the delivery address again among the client's addresses by formatted zip,
            // number and complement. For a new client it is the prepared address itself. If the
            // client has no address list, nothing is found and the order's address IDs fall back
            // to 0.
            var clientAddress = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientDeliveryAddress.Zipcode && aa.Number == clientDeliveryAddress.Number && aa.Complement == clientDeliveryAddress.Complement);

            // total stays 0 unless the platform sends TotalPriceWithFreight. With 0 it can only
            // pass the checks below if payments and prices are also 0.
            decimal total = 0;
            if (orderRequest.TotalPriceWithFreight != 0) total = orderRequest.TotalPriceWithFreight;

            decimal subtotal = lstItems.Sum(aa => aa.Subtotal);
            decimal totalPayment = lstSaleOrderInstallment.Sum(aa => aa.Value);

            // Both checks use exact decimal equality. Because subtotal minus generalDiscount
            // equals the sum of ProductPrice, the second check means product prices plus freight
            // must equal the total. For example, prices of 120 plus freight of 10 require a total
            // of 130.
            if (total != totalPayment) throw new Exception(string.Format("O valor total do pagamento [R$ {0}] é diferente do valor total do pedido [R$ {1}]", totalPayment, total));
            if (subtotal - generalDiscount + orderRequest.AddressFreightValue != total) throw new Exception(string.Format("O valor total do pedido [R$ {0}] é diferente do subtotal - desconto + frete [R$ {1}]", total, subtotal - generalDiscount + orderRequest.AddressFreightValue));

            // The first product whose name ends in "_XP", in any case, labels the order in
            // Observation and OrderNumber. Without one, the label is "DALVONEX".
            var productHubSite = orderRequest.Products.FirstOrDefault(x => x.ProductName.ToUpper().EndsWith("_XP"))?.ProductName ?? "DALVONEX";

            // Billing and delivery both use the matched address. Delivery is dated one day after
            // the order. A shipping method is attached only when freight is positive.
            var saleOrderMapped = new SaleOrder
            {
                ClientID                        = client?.ClientID ?? 0,
                BillingAddressID                = clientAddress?.ClientAddressID ?? 0,
                DeliveryAddressID               = clientAddress?.ClientAddressID ?? 0,
                IssueDate                       = orderRequest.OrderDate,
                DeliveryDate                    = orderRequest.OrderDate.AddDays(1),
                Subtotal                        = subtotal,
                Shipping                        = orderRequest.AddressFreightValue,
                Discount                        = generalDiscount,
                GeneralTaxes                    = 0,
                Total                           = total,
                GeneralDiscount                 = generalDiscount,
                TotalDiscountValue              = generalDiscount,
                Status                          = SaleOrderStatusEnum.Processing,
                Origin                          = SaleOrderOriginEnum.ECommerce,
                FinancialOrigin                 = FinancialOriginsEnum.Ecommerce,
                Observation                     = string.Format("Pedido efetuado no e-Commerce {0} [{1}] [{2}]", this._b2cConfiguration.B2cPlatformID, productHubSite, orderRequest.OrderId),
                RecipientName                   = orderRequest.CostumerFullName,
                Client                          = client,
                BillingAddress                  = clientAddress,
                DeliveryAddress                 = clientAddress,
                EcommerceShippingMethod         = orderRequest.AddressFreightValue > 0 ? new EcommerceShippingMethod() { Name = "flash_courier" } : default(EcommerceShippingMethod),
                Items                           = lstItems,
                Installments                    = lstSaleOrderInstallment,
                B2cSaleOrder                    = new B2cSaleOrder() { OrderEcommerceID = orderRequest.OrderId, OrderNumber = productHubSite, JsonRequest = jsonOrderRequest }
            };
            
            // Links the B2C record back to its order, so either object reaches the other.
            saleOrderMapped.B2cSaleOrder.SaleOrder = saleOrderMapped;

            return saleOrderMapped;
        }

        /// <summary>
        /// Finds an existing client by formatted CPF, falls back to the e-mail address, and
        /// otherwise builds a new unsaved client. Every exception is logged and rethrown as a new
        /// Exception with a prefixed message, so the original exception type and stack trace do not
        /// travel upward.
        /// </summary>
        private Client ClientPrepare(CalindraOrderDALVONEX orderRequest, ClientAddress clientDeliveryAddress)
        {
            var methodBase = MethodInfo.GetCurrentMethod();

            string preLogString = String.Format("Importação do pedido [{0}] [{1}] - Cliente [{2} - {3}]", this._b2cConfiguration.B2cPlatformID, orderRequest.OrderId, orderRequest.CostumerEmail, orderRequest.CostumerDocument);

            logger.WriteMessage(preLogString, "Preparando validações", methodBase);

            try
            {
                var clientBusiness = new ClientBusiness(this.installAttributes, logger);
                var locationBusiness = new LocationBusiness(this.installAttributes, logger);

                string cpf = null;
                Client client = null;

                if (!string.IsNullOrEmpty(orderRequest.CostumerDocument))
                {
                    // Keeps only the digits and formats them as a CPF with leading zeros. For
                    // example, "123.456.789-09" becomes "123.456.789-09", and "1234567890" becomes
                    // "012.345.678-90".
                    cpf = Convert.ToUInt64(orderRequest.CostumerDocument.OnlyNumbers()).ToString(@"000\.000\.000\-00");
                    client = clientBusiness.CheckExistsByDocument(1, cpf, string.Empty);
                }

                if (client == null)
                {
                    // Falls back to the first client of the first page of up to 20 results,
                    // searching by the customer's e-mail.
                    client = clientBusiness.GetPagedList(1, 20, default, default, default, default, orderRequest.CostumerEmail)?.Items?.FirstOrDefault();
                }

                logger.WriteMessage(preLogString, "Verificar se o documento [" + cpf + "] do cliente existe", methodBase);

                if (client == null)
                {
                    logger.WriteMessage(preLogString, "Preparando dados do cliente para inclusão", methodBase);

                    // The new client's credit limit comes from the company configuration, or 0
                    // when none is found.
                    var companyConfiguration = new CompanyConfigurationBusiness(this.installAttributes, logger).Get(1);

                    var clientCreditLimit = companyConfiguration?.ClientCreditLimit ?? 0;

                    // A new client starts with the delivery address as its only address, which
                    // SaleOrderPrepare later matches back.
                    var clientAddressList = new List<ClientAddress>() { clientDeliveryAddress };

                    client = new Client()
                    {
                        ClientTypeID            = 1, //Pessoa física
                        Observation             = string.Format("Cliente via e-Commerce {0}", _b2cConfiguration.B2cPlatformID),
                        FinalConsumer           = true,
                        CreditLimit             = clientCreditLimit,
                        ClientAddressList       = clientAddressList,
                        ClientDocumentList      = new List<ClientDocument>(),
                        OfficialName            = orderRequest.CostumerFullName,
                        Name                    = orderRequest.CostumerFullName,
                        PersonEntityType        = PersonEntityTypesEnum.Individual,
                        Cpf                     = cpf,
                        Email                   = orderRequest.CostumerEmail,
                    };
                }
                else
                {
                    logger.WriteMessage(preLogString, string.Format("Preparando dados dos endereços do cliente [{0}] para atualização", client.ClientID), methodBase);
                    
                    // An existing client's name is overwritten with the name sent in the order.
                    client.OfficialName = orderRequest.CostumerFullName;
                    client.Name = orderRequest.CostumerFullName;
                    
                    // The same zip, number and complement key as in SaleOrderPrepare decides
                    // whether the delivery address is new. Without a match, the address is
                    // appended, but only when the client already has an address list.
                    var clientAddress = client.ClientAddressList?.Where(aa => aa.Zipcode == clientDeliveryAddress.Zipcode && aa.Number == clientDeliveryAddress.Number && aa.Complement == clientDeliveryAddress.Complement)?.FirstOrDefault();
                    if (clientAddress == null && client.ClientAddressList != null)
                    {
                        client.ClientAddressList?.Add(clientDeliveryAddress);

                    }
                    // A matched address that has no B2C address record takes the one from the
                    // prepared address, so the link to the order is kept.
                    if (clientAddress != null && clientAddress.B2cSaleOrderAddress == null)
                    {
                        clientAddress.B2cSaleOrderAddress = clientDeliveryAddress.B2cSaleOrderAddress;
                    }

                    logger.WriteMessage(preLogString, string.Format("Preparando dados dos contatos do cliente [{0}] para atualização", client.ClientID), methodBase);
                    this.ClientContactPrepare(orderRequest.CostumerEmail, client);
                }

                return client;
            }
            catch (Exception ex)
            {
                string erroMessage = string.Concat("Erro ao preparar o cliente - [", ex.Message, "]");
                logger.WriteError(ex, erroMessage, preLogString, methodBase);
                throw new Exception(erroMessage);
            }
        }

        /// <summary>
        /// Builds an unsaved delivery address from the order. Any empty street, number, district,
        /// city, state or zip is rejected with InvalidOperationException.
        /// </summary>
        private ClientAddress ClientDeliveryAddressPrepare(CalindraOrderDALVONEX shippingAddress)
        {
            if (string.IsNullOrEmpty(shippingAddress.AddressStreet))
                throw new InvalidOperationException("É obrigatório o endereço de entrega para inclusão do pedido");

            if (string.IsNullOrEmpty(shippingAddress.AddressNumber))
                throw new InvalidOperationException("É obrigatório o número de entrega para inclusão do pedido");

            if (string.IsNullOrEmpty(shippingAddress.AddressNeighborhood))
                throw new InvalidOperationException("É obrigatório o bairro de entrega para inclusão do pedido");

            if (string.IsNullOrEmpty(shippingAddress.AddressCity))
                throw new InvalidOperationException("É obrigatória a cidade de entrega para inclusão do pedido");

            if (string.IsNullOrEmpty(shippingAddress.AddressState))
                throw new InvalidOperationException("É obrigatório o estado de entrega para inclusão do pedido");

            if (string.IsNullOrEmpty(shippingAddress.AddressZipCode))
                throw new InvalidOperationException("É obrigatório o CEP de entrega para inclusão do pedido");

            // The zip code lookup supplies the IBGE city code, which falls back to 0 when the
            // lookup returns nothing.
            var uf = this._locationBusiness.GetZipcodeAddressInfo(shippingAddress.AddressZipCode);
            var zipDigits = shippingAddress.AddressZipCode.OnlyNumbers() ?? string.Empty;

            // The address is always marked as the active, default delivery address, with the
            // country fixed to "Brasil".
            return new ClientAddress()
            {
                B2cSaleOrderAddress     = new B2cSaleOrderAddress(),
                AddressTypeID           = (int)ClientAddressTypesEnum.Delivery,
                Address                 = shippingAddress.AddressStreet,
                Number                  = shippingAddress.AddressNumber,
                Complement              = shippingAddress.AddressComplement,
                District                = shippingAddress.AddressNeighborhood,
                City                    = shippingAddress.AddressCity,
                State                   = shippingAddress.AddressState,
                Country                 = "Brasil",
                Zipcode                 = zipDigits.Length > 0 && zipDigits.Length <= 8 ? zipDigits.PadLeft(8, '0').Insert(5, "-") : zipDigits,
                CityIbgeCode            = uf?.Ibgecode ?? 0,
                IsActive                = true,
                IsDefault               = true
            };
        }

        /// <summary>
        /// Replaces the client's e-mail with the order's e-mail only when it is non-empty, differs
        /// from the current one, and is not already on one of the client's contacts.
        /// </summary>
        private void ClientContactPrepare(string email, Client client)
        {
            var clientContact = new ClientContact();

            if (!string.IsNullOrEmpty(email) && client.Email != email && client.ClientContactList?.Where(aa => aa.Email == email)?.FirstOrDefault() == null)
            {
                client.Email = email;
            }

        }

        /// <summary>
        /// Maps each platform product name, through gift mappings valid on the order date, to zero
        /// or more ERP items. Each mapping becomes one line priced at the ERP sale value times the
        /// mapping quantity. The platform's own product price is used only in the discount.
        /// </summary>
        private List<Models.Sale.SaleOrderItem> ItemPrepare(CalindraOrderDALVONEX orderRequest, ref decimal generalDiscount)
        {
            var methodBase              = MethodInfo.GetCurrentMethod();

            string preLogString         = string.Format("Importação do pedido [{0}] [{1}] - Produto", this._b2cConfiguration.B2cPlatformID, orderRequest.OrderId);

            var lstItemB2c              = this._b2cIntegrationBusiness.B2cItemList();
            var lstItemGridB2c          = this._b2cIntegrationBusiness.B2cItemGridList();

            var itemBusiness            = new ItemBusiness(this.installAttributes, logger);
            var itemUnitBusiness        = new ItemUnitBusiness(this.installAttributes, logger);
            var lstItemUnit             = itemUnitBusiness.List();

            var lstSaleOrderItem        = new List<Models.Sale.SaleOrderItem>();

            try
            {
                if (orderRequest.Products != null)
                {
                    var itemCount           = 0;

                    logger.WriteMessage(preLogString, "Preparando dados dos produtos do pedido", methodBase);

                    foreach (CalindraProductDALVONEX product in orderRequest.Products)
                    {
                        var itemDescription = string.Format("{0} - {1} - {2}", product.ProductName, product.ProductPrice, product.ClothesSize);

                        logger.WriteMessage(string.Format("{0} B2C [{1}]", preLogString, orderRequest.OrderId), "Validando o produto B2C [" + itemDescription + "]", methodBase);

                        if (!string.IsNullOrWhiteSpace(product.ProductName))
                        {
                            // A product name without a valid mapping adds no lines, but its
                            // ProductPrice is still subtracted when the discount is calculated.
                            var lstItemB2cGift = this._b2cIntegrationBusiness.B2cItemGiftList(product.ProductName, orderRequest.OrderDate);

                            foreach (var productMapping in lstItemB2cGift)
                            {
                                Item item = default;
                                ItemGrid itemGrid = default;

                                itemCount++;

                                item = itemBusiness.Get(productMapping.ItemID);
                                if (item == null) throw new Exception(string.Format("Produto id [{0}] não encontrado", productMapping.ItemID));

                                if (productMapping.HasGrid)
                                { 
                                    // For grid items, the variation is the one whose size name
                                    // matches ClothesSize, ignoring case. No match aborts the
                                    // whole order.
                                    itemGrid = item?.ItemGridList.FirstOrDefault(x => x.Size?.Name?.Equals(product.ClothesSize, StringComparison.CurrentCultureIgnoreCase) == true);
                                    if (itemGrid == null) throw new Exception(string.Format("Variação [{0}] não encontrada ou não está ativa", productMapping.ItemID));
                                }

                                var itemUnit = lstItemUnit.Where(aa => aa.ItemUnitID == item.ItemUnitID)?.FirstOrDefault();
                                if (itemUnit == null) throw new Exception(string.Format("Unidade de medida [{0}] não encontrada", item.ItemUnitID));

                                var saleOrderItem = new Models.Sale.SaleOrderItem
                                {
                                    ItemID                      = item.ItemID,
                                    ItemGridID                  = itemGrid?.ItemGridID ?? 0,
                                    ItemUnitID                  = itemUnit.ItemUnitID,
                                    Name                        = item.Name,
                                    Amount                      = productMapping.Quantity,
                                    Value                       = item.SaleValue, 
                                    Discount                    = 0,
                                    Subtotal                    = productMapping.Quantity * item.SaleValue,
                                    Total                       = productMapping.Quantity * item.SaleValue,
                                    GTIN                        = item.BarCode,
                                    Item                        = item,
                                    ItemGrid                    = itemGrid,
                                    ItemUnit                    = itemUnit,
                                    Observation                 = string.Format("Produto de pedido efetuado no e-Commerce {0} [{1}]", this._b2cConfiguration.B2cPlatformID, product.ProductName),
                                    Order                       = itemCount,
                                    saleOrderItemEccomerceID    = orderRequest.OrderId
                                };

                                lstSaleOrderItem.Add(saleOrderItem);

                                // Accumulates the catalog totals first. For example, product price
                                // 120 mapped to lines of 2×50 and 1×50 gives 150 here and a
                                // discount of 150 − 120 = 30.
                                generalDiscount = generalDiscount + (saleOrderItem.Total);
                            }
                        }
                    }

                    // Subtracts every product's price, including products that produced no lines.
                    generalDiscount = generalDiscount - orderRequest.Products.Sum(x => x.ProductPrice);
                }
            }
            catch (Exception ex)
            {
                string erroMessage = string.Concat("Erro ao mapear dados do produto do pedido - [", ex.Message, "]");
                logger.WriteError(ex, erroMessage, preLogString, methodBase);
                throw new Exception(erroMessage);
            }

            return lstSaleOrderItem;
        }

        /// <summary>
        /// Splits TotalPriceWithFreight into BillInstallments equal parts truncated to cents, then
        /// adds the leftover cents to the last part so that the parts add up exactly to the total.
        /// </summary>
        private List<SaleOrderInstallment> InstallmentPrepare(CalindraOrderDALVONEX orderRequest)
        {
            var methodBase              = MethodInfo.GetCurrentMethod();

            string preLogString         = string.Format("Importação do pedido [{0}] [{1}] - Pagamento", this._b2cConfiguration.B2cPlatformID, orderRequest.OrderId);

            SaleOrderInstallment saleOrderInstallment               = null;
            List<SaleOrderInstallment> lstSaleOrderInstallment      = new List<SaleOrderInstallment>();

            try
            {
                logger.WriteMessage(preLogString, "Preparando dados do pagamento do pedido", methodBase);

                var lstPaymentCondition     = new PaymentTypeBusiness(this.installAttributes, logger).PaymentConditionList();

                var paymentTypeID           = (int)GetB2cPaymentType(orderRequest.BillPaymentType);

                // Example: 100.00 over 3 installments gives 33.33 per part. The remainder is 10000
                // % 3 = 1 cent, so the last part becomes 33.34, and the parts sum to 100.00.
                decimal totalPriceDivided   = (Math.Truncate((orderRequest.TotalPriceWithFreight / orderRequest.BillInstallments) * 100) / 100);
                decimal mod                 = ((orderRequest.TotalPriceWithFreight * 100) % orderRequest.BillInstallments);
                for (var i = 1; i <= orderRequest.BillInstallments; i++)
                {
                    if (mod > 0 && i == orderRequest.BillInstallments)
                    {
                        totalPriceDivided += mod / 100;
                    }
                    saleOrderInstallment = new SaleOrderInstallment
                    {
                        Date                    = DateTime.Today,
                        SaleValue               = totalPriceDivided,
                        Value                   = totalPriceDivided,
                        InstallmentNumber       = i,
                        InstallmentCount        = orderRequest.BillInstallments,
                        Description             = string.Format("Pagamento do pedido efetuado no e-Commerce {0} [{1}]", this._b2cConfiguration.B2cPlatformID, orderRequest.OrderId),
                        Balance                 = totalPriceDivided,
                        PaymentTypeID           = paymentTypeID,
                        PaymentConditionID      = lstPaymentCondition?.Where(aa => aa.PaymentTypeID == paymentTypeID)?.FirstOrDefault()?.PaymentConditionID ?? 0,
                        B2cSaleOrderPayment     = new B2cSaleOrderPayment()
                        {
                            B2cEcommerceSaleOrderPaymentID  = 0
                        }
                    };

                    lstSaleOrderInstallment.Add(saleOrderInstallment);
                }
                
            }
            catch (Exception ex)
            {
                string erroMessage = "Erro ao mapear dados do pagamento do pedido - [" + ex.Message + "]";
                logger.WriteError(ex, erroMessage, preLogString, methodBase);
                throw new Exception(erroMessage);
            }

            return lstSaleOrderInstallment;
        }

        /// <summary>
        /// Matches the payment type after trimming, ignoring case. Anything other than CREDIT or
        /// BILL maps to None. SaleOrderPrepare rejects a null type before this is reached.
        /// </summary>
        private B2cPaymentTypesEnum GetB2cPaymentType(string paymentType)
        {
            switch (paymentType.Trim().ToUpper())
            {
                case "CREDIT":
                    return B2cPaymentTypesEnum.PaymentWithCreditCard;
                case "BILL":
                    return B2cPaymentTypesEnum.PaymenInInvoice;
                default:
                    return B2cPaymentTypesEnum.None;
            }
        }

        /// <summary>
        /// Fetches one page of orders using the page index and size stored in the configuration
        /// JSON, and prepares each order on its own. A null response or an empty page returns an
        /// empty list.
        /// </summary>
        public override List<B2cSaleOrder> SaleOrderListFromECommerceAndPrepare(string stringRequest = null)
        {
            List<B2cSaleOrder> lstB2cSaleOrder = new List<B2cSaleOrder>();

            //Get Params for request from B2CConfiguration.JsonObject

            var jsonInfoDeserialized    = JsonConvert.DeserializeObject<CalindraOrdersInfoDALVONEXResponse>(this._b2cConfiguration.JsonObject);
            var response                = this.APIGetFullSaleOrderCXCP(jsonInfoDeserialized.pageIndex, jsonInfoDeserialized.pageSize);
            
            if (response != null)
            {
                if ((response.Orders?.Count ?? 0) > 0)
                {
                    // Only a full page moves the stored index forward, so a partial page is
                    // fetched again on the next call. The index is saved before the orders are
                    // prepared, so failures in this page do not move it back.
                    if (jsonInfoDeserialized.pageSize == (response.Orders?.Count ?? 0))
                    {
                        this.UpdatePageIndex(jsonInfoDeserialized);
                    }

                    //Cada pedido
                    foreach (var orderResult in response.Orders)
                    {
                        var b2cSaleOrder = new B2cSaleOrder();

                        try
                        {
                            // Each order is isolated: a failure becomes an error entry, and the
                            // loop goes on with the next order.
                            var saleOrderMapped = this.SaleOrderPrepare(orderResult);
                            b2cSaleOrder.SaleOrder = saleOrderMapped;
                        }
                        catch (Exception ex)
                        {
                            string erroMessage = string.Format("Erro ao importar pedido B2C - [{0}] [{1}] [{2}]", this._b2cConfiguration.B2cPlatformID, orderResult.OrderId, ex.Message);
                            logger.WriteError(ex, "Importação de pedido B2C", erroMessage, MethodInfo.GetCurrentMethod());

                            b2cSaleOrder.Error = true;
                            b2cSaleOrder.Message = erroMessage;
                        }

                        lstB2cSaleOrder.Add(b2cSaleOrder);
                    }
                }


            }

            return lstB2cSaleOrder;
        }

        /// <summary>
        /// Prepares one order from raw JSON, for example when reprocessing an order. If
        /// deserialization throws, request is still the empty placeholder, so the error message
        /// carries its default OrderId.
        /// </summary>
        public override B2cSaleOrder SaleOrderFromECommerceAndPrepare(string jsonRequest)
        {
            var b2cSaleOrder = new B2cSaleOrder();

            var request = new CalindraOrderDALVONEX();

            try
            {
                request = JsonConvert.DeserializeObject<CalindraOrderDALVONEX>(jsonRequest);
                var saleOrderMapped = this.SaleOrderPrepare(request);
                b2cSaleOrder.SaleOrder = saleOrderMapped;
            }
            catch (Exception ex)
            {
                string erroMessage = string.Format("Erro ao reprocessar pedido B2C - [{0}] [{1}] [{2}]", this._b2cConfiguration.B2cPlatformID, request.OrderId, ex.Message);
                logger.WriteError(ex, "Reprocessamento de pedido B2C", erroMessage, MethodInfo.GetCurrentMethod());

                b2cSaleOrder.Error = true;
                b2cSaleOrder.Message = erroMessage;
            }

            return b2cSaleOrder;
        }
        
        /// <summary>
        /// Always reports success without sending anything to the platform.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderStatusSendToECommerce(B2cSaleOrderStatus b2cSaleOrderStatus = null)
        {
            var result = new UserQueueDataIntegration() { IsSuccess = true };

            return result;
        }

        /// <summary>
        /// Increments pageIndex by one and writes the whole configuration back through
        /// B2cConfigurationBusiness. When called without an argument, it reloads the page state
        /// from the stored JSON first.
        /// </summary>
        private void UpdatePageIndex(CalindraOrdersInfoDALVONEXResponse lastInfoResponse = null)
        {
            if (lastInfoResponse == null) lastInfoResponse = JsonConvert.DeserializeObject<CalindraOrdersInfoDALVONEXResponse>(this._b2cConfiguration.JsonObject);
            lastInfoResponse.pageIndex += 1;
            this._b2cConfiguration.JsonObject = JsonConvert.SerializeObject(lastInfoResponse);
            new B2cConfigurationBusiness(this.installAttributes, logger).Save(this._b2cConfiguration);
        }

        /// <summary>
        /// Performs a single authenticated GET of one page of orders, logs the raw response body,
        /// and deserializes that body. The HTTP status code is not checked here.
        /// </summary>
        internal CalindraOrdersDALVONEXResponse APIGetFullSaleOrderCXCP(int pageIndex = 1, int pageSize = 100)
        {
            var methodBase = MethodInfo.GetCurrentMethod();

            var endpoint    = "/epics/64";
            logger.WriteMessage("GET " + _restClient.Options.BaseUrl.OriginalString + endpoint, string.Format("Request param: pageIndex={0}; pageSize={1}", pageIndex, pageSize), methodBase);

            var request     = new RestRequest(endpoint, Method.Get);

            // pageIndex and pageSize are sent as query string parameters, using the values read
            // from the configuration JSON.
            request.AddParameter("pageIndex", pageIndex, ParameterType.QueryString);
            request.AddParameter("pageSize", pageSize, ParameterType.QueryString);

            var response = _restClient.Execute(request);

            logger.WriteMessage("GET " + _restClient.Options.BaseUrl.OriginalString + endpoint, "Response content: " + response.Content, methodBase);

            var json = response.Content;

            return JsonConvert.DeserializeObject<CalindraOrdersDALVONEXResponse>(json);
        }
    }
}
