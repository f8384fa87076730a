/*
 * Turns one OpenCart order JSON into the ERP's SaleOrder graph and pushes received purchase
 * quantities to the OpenCart REST API as stock updates. The graph holds the client with addresses,
 * the items, the installments and the B2C link records. SaleOrderListFromECommerceAndPrepare hands
 * the JSON to SaleOrderPrepare. That method validates it and builds the addresses, then the
 * client, items and installments in that order. It then moves any gap between the installment sum
 * and the order total onto the first installment, and reuses the app order ID of an earlier
 * import. Stock pushes open a session, log in with it, then POST the quantities, with every
 * request's headers built by GetOpenCartRestRequest. Further public methods change a local order's
 * status (cancelling an issued invoice first) and register a carrier collection built from an
 * invoice.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.B2cIntegration.OpenCart;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Location;
using RalsaZo.Models.Person;
using RalsaZo.Models.Purchase;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.B2cIntegration
{
    /// <summary>
    /// Platform handler that plugs into PlatformBusiness; only order import is implemented among
    /// the overrides, while the other sync hooks answer with fixed results.
    /// </summary>
    public class OpenCartBusiness : PlatformBusiness
    {
        private readonly InstallAttributes _installAttributes;
        private readonly ILogger _logger;
        private readonly B2cConfiguration _b2cConfiguration;
        private readonly B2cIntegrationBusiness _b2cIntegrationBusiness;
        private readonly Location.LocationBusiness _locationBusiness;
        /// <summary>
        /// Platform-specific settings parsed from the configuration's JsonObject;
        /// GetOpenCartRestRequest reads MerchantId from it for every outgoing REST call.
        /// </summary>
        private readonly Models.B2cIntegration.OpenCart.OpenCartB2cConfiguration _openCartApiConfig;

        public OpenCartBusiness(InstallAttributes installAttributes, ILogger logger, B2cConfiguration b2cConfiguration)
        {
            _installAttributes = installAttributes;
            _logger = logger;
            _b2cConfiguration = b2cConfiguration;
            // The integration helper receives this instance, so it can call back into these
            // overrides; here it supplies the B2C item list, item saving and the lookup of earlier
            // imported orders.
            _b2cIntegrationBusiness = new B2cIntegrationBusiness(installAttributes, logger, _b2cConfiguration, this);
            _locationBusiness = new Location.LocationBusiness(installAttributes, logger);
            // A null configuration leaves the parsed settings null instead of failing here, but
            // logging titles, endpoints and credentials all read _b2cConfiguration later.
            _openCartApiConfig = b2cConfiguration == null ? null : JsonHelper.Deserialize<OpenCartB2cConfiguration>(_b2cConfiguration.JsonObject);
        }

        #region Override Functions

        /// <summary>
        /// An order arrives as a single JSON payload; null or empty input yields an empty list
        /// instead of an error, and any other input yields exactly one entry or an exception from
        /// SaleOrderPrepare.
        /// </summary>
        public override List<B2cSaleOrder> SaleOrderListFromECommerceAndPrepare(string stringRequest = null)
        {
            if (string.IsNullOrEmpty(stringRequest))
            {
                // Returning an empty list lets a caller with no payload finish without importing
                // anything.
                return new List<B2cSaleOrder>();
            }

            var saleOrder = SaleOrderPrepare(stringRequest);

            return new List<B2cSaleOrder>()
            {
                saleOrder.B2cSaleOrder
            };
        }
        /// <summary>
        /// The status push, item push and stock push report success without contacting OpenCart,
        /// and the pull methods return empty objects, so queue work for these operations completes
        /// with no effect.
        /// </summary>
        public override UserQueueDataIntegration SaleOrderStatusSendToECommerce(B2cSaleOrderStatus b2cSaleOrderStatus)
        {
            return new UserQueueDataIntegration() { IsSuccess = true };
        }
        public override B2cSaleOrderStatus SaleOrderStatusFromECommerceAndPrepare(string b2cOrderNumber)
        {
            return new B2cSaleOrderStatus();
        }

        public override List<B2cItemStock> ItemStockListFromECommerceAndPrepare(string itemRefId = null)
        {
            return new List<B2cItemStock>();
        }

        public override UserQueueDataIntegration ItemSendToECommerce(B2cItem b2cItem)
        {
            return new UserQueueDataIntegration() { IsSuccess = true };
        }

        public override List<B2cItem> ItemListFromECommerceAndPrepare(string itemRefId = null)
        {
            return new List<B2cItem>();
        }

        public override UserQueueDataIntegration ItemStockSendToECommerce(B2cItemStock b2cItemStock)
        {
            return new UserQueueDataIntegration() { IsSuccess = true };
        }
        #endregion

        /// <summary>
        /// Builds the full SaleOrder for one OpenCart order; validation failures and errors from
        /// the helper methods propagate to the caller as exceptions, and nothing is persisted here
        /// apart from new B2C item mappings saved during ItemPrepare.
        /// </summary>
        internal SaleOrder SaleOrderPrepare(string stringRequest)
        {
            MethodBase med = MethodBase.GetCurrentMethod();
            _logger.WriteMessage($"Integração e-Commerce (B2C) [{_b2cConfiguration.B2cPlatformID}] - Pedido - Request", stringRequest, med);

            // The raw JSON is logged before parsing, so even a payload that fails to deserialize
            // is recorded.
            var orderRequest = JsonHelper.Deserialize<OpenCartSaleOrderRequest>(stringRequest);
            if (orderRequest == null)
            {
                throw new Exception("Request null ou inválido");
            }

            // Each nested object is checked in turn so the first missing one produces a specific
            // message; the later steps dereference these objects without further null checks.
            if (orderRequest.customer == null)
            {
                throw new Exception("Customer null ou inválido");
            }

            if (orderRequest.customer.telephones == null)
            {
                throw new Exception("Customer.Telephones null ou inválido");
            }

            if (orderRequest.customer.telephones.main == null)
            {
                throw new Exception("Customer.Telephones.Main null ou inválido");
            }

            if (orderRequest.addresses == null)
            {
                throw new Exception("Addresses null ou inválido");
            }

            if (orderRequest.addresses.shipping == null)
            {
                throw new Exception("Addresses.Shipping null ou inválido");
            }

            if (orderRequest.addresses.billing == null)
            {
                throw new Exception("Addresses.Billing null ou inválido");
            }

            if (orderRequest.paymentForm == null)
            {
                throw new Exception("PaymentForm null ou inválido");
            }

            if (orderRequest.choosenFreightOption == null)
            {
                throw new Exception("ChoosenFreightOption null ou inválido");
            }

            // An order passes with loose items, kits or both; it fails only when both lists are
            // null or empty.
            if ((orderRequest.items == null || orderRequest.items.Count == 0) && (orderRequest.kit == null || orderRequest.kit.Count == 0))
            {
                throw new Exception("Items ou Kits null ou inválido");
            }

            // The installment count must be positive because InstallmentPrepare divides the
            // payment value by it and loops that many times.
            if (orderRequest.paymentForm.installment <= 0)
            {
                throw new Exception("PaymentForm.Installment inválido. O valor deve ser maior do que zero");
            }

            string title = $"Importação do pedido [{_b2cConfiguration.B2cPlatformID}] [{orderRequest.openCartOrderid}]";

            // A non-numeric customer code leaves clientCode at 0; it is used only in log titles
            // and as the client's e-commerce ID.
            int.TryParse(orderRequest.customer.customerCode, out int clientCode);

            //Preparando dados do endereço de entrega
            _logger.WriteMessage($"{title} - Cliente [{clientCode}]", $"Preparando dados dos endereços", med);
            // Addresses are prepared before the client because ClientPrepare compares them and
            // attaches them to the new or existing client.
            var clientDeliveryAddress = ClientDeliveryAddressPrepare(orderRequest.addresses.shipping);
            var clientBillingAddress = ClientBillingAddressPrepare(orderRequest.addresses.billing);

            //Preparando dados do cliente
            _logger.WriteMessage($"{title} - Cliente [{clientCode}]", $"Preparando dados do cliente", med);
            var client = ClientPrepare(orderRequest, clientDeliveryAddress, clientBillingAddress);

            //Preparando os dados dos produtos
            _logger.WriteMessage($"{title} - Produtos", $"Preparando dados dos produtos", med);
            var saleOrderItems = ItemPrepare(orderRequest);
            // ItemPrepare throws on any product it cannot map, so an empty list here only arises
            // when the kits present carry no items.
            if (saleOrderItems.Count == 0)
            {
                throw new Exception("Nenhum produto mapeado no pedido");
            }

            //Preparando dados do pagamento
            _logger.WriteMessage($"{title} - Pagamentos", $"Preparando dados dos pagamentos", med);
            var installments = InstallmentPrepare(orderRequest);

            //Preparando dados do pedido
            _logger.WriteMessage($"{title} - Pedido", $"Preparando dados do pedido", med);

            // Both addresses are found again in the client's list using the same key as
            // ClientPrepare: zipcode, number and complement. When delivery and billing share that
            // key on a new client, both lookups return the one delivery-type entry. An address
            // added during this import has no stored ID yet, so its ID field resolves to 0 below.
            var clientBillingAddressAux = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientBillingAddress.Zipcode && aa.Number == clientBillingAddress.Number && aa.Complement == clientBillingAddress.Complement);
            var clientDeliveryAddressAux = client.ClientAddressList?.FirstOrDefault(aa => aa.Zipcode == clientDeliveryAddress.Zipcode && aa.Number == clientDeliveryAddress.Number && aa.Complement == clientDeliveryAddress.Complement);
            
            //Validar as parcelas com o montante de valor do pedido
            decimal total = 0;
            if (orderRequest.totalAmount != 0)
            {
                total = orderRequest.totalAmount;
            }

            if (orderRequest.total != 0)
            {
                total = orderRequest.total;
            }

            // Without a subtotal in the request, the sum of item subtotals is used, and each of
            // those equals the line's totalPrice.
            decimal subtotal = 0;
            if (orderRequest.subTotal != 0)
            {
                subtotal = orderRequest.subTotal;
            }
            else
            {
                subtotal = saleOrderItems.Sum(aa => aa.Subtotal);
            }

            decimal discount = orderRequest.discount;

            // Installments are each rounded to cents, so their sum can drift from the total. For
            // example 100 split into 3 gives 33.33 each, summing to 99.99. The 0.01 difference is
            // added to the first installment, giving 33.34. The same step absorbs any gap between
            // paymentForm.value and the order total.
            var sumInstallment = installments.Sum(aa => aa.Value);
            if (total != sumInstallment)
            {
                _logger.WriteMessage($"O valor total do pagamento [R$ {sumInstallment}] é diferente do valor total do pedido [R$ {total}]", $"Pedido OpenCart - {orderRequest.openCartOrderid}", MethodBase.GetCurrentMethod());
                decimal difPrice = total - sumInstallment;
                if (installments.Count > 0)
                {
                    // Value, Balance and SaleValue are adjusted together so the first installment
                    // stays internally consistent.
                    installments[0].Value += difPrice;
                    installments[0].Balance += difPrice;
                    installments[0].SaleValue += difPrice;
                }
            }

            // Issue and delivery dates both take the order date, the discount fills three discount
            // fields, and the order is created already Confirmed. Address IDs fall back to 0 for
            // addresses not yet stored.
            SaleOrder saleOrder = new SaleOrder()
            {
                ClientID = client.ClientID ?? 0,
                BillingAddressID = clientBillingAddressAux?.ClientAddressID ?? 0,
                DeliveryAddressID = clientDeliveryAddressAux?.ClientAddressID ?? 0,
                IssueDate = orderRequest.orderDate,
                DeliveryDate = orderRequest.orderDate,
                Subtotal = subtotal,
                Shipping = orderRequest.freightTotal,
                Discount = discount,
                GeneralTaxes = orderRequest.totalInterestAmount,
                Total = total,
                GeneralDiscount = discount,
                TotalDiscountValue = discount,
                Status = SaleOrderStatusEnum.Confirmed,
                Origin = SaleOrderOriginEnum.ECommerce,
                FinancialOrigin = FinancialOriginsEnum.Ecommerce,
                Observation = $"Pedido efetuado no e-Commerce {_b2cConfiguration.B2cPlatformID} [{orderRequest.openCartOrderid}]",
                RecipientName = orderRequest.addresses.shipping.contactName,
                Client = client,
                BillingAddress = clientBillingAddressAux,
                DeliveryAddress = clientDeliveryAddressAux,
                EcommerceShippingMethod = new Models.Sale.EcommerceShippingMethod()
                {
                    Name = orderRequest.choosenFreightOption.name
                },
                Items = saleOrderItems,
                Installments = installments,
                B2cSaleOrder = new B2cSaleOrder()
                {
                    OrderEcommerceID = int.Parse(orderRequest.openCartOrderid),
                    OrderNumber = orderRequest.saleOrderId.ToString(),
                    JsonRequest = stringRequest
                }
            };

            // A re-sent order with the same OpenCart ID that already links to an app order takes
            // over that order's SaleOrderID instead of carrying 0.
            int ecommerceOrderId = int.Parse(orderRequest.openCartOrderid);
            _logger.WriteMessage($"{title} - Pedido", $"Validar se pedido [{ecommerceOrderId}] já existe na tabela B2CSaleOrder", med);
            var b2cSaleOrder = _b2cIntegrationBusiness.B2cSaleOrderGetByB2cID(ecommerceOrderId);
            if (b2cSaleOrder != null && b2cSaleOrder.OrderAppID > 0)
            {
                saleOrder.SaleOrderID = b2cSaleOrder.OrderAppID;
            }

            // Back-reference so the B2cSaleOrder returned by SaleOrderListFromECommerceAndPrepare
            // reaches the full order.
            saleOrder.B2cSaleOrder.SaleOrder = saleOrder;
            return saleOrder;
        }

        /// <summary>
        /// Parses the stored order JSON again and copies the chosen freight option into invoice
        /// carrier data. No checks are made here, so the JSON must contain choosenFreightOption.
        /// </summary>
        public Models.Fiscal.InvoiceCarrier GetinvoiceCarrierData(string stringRequest)
        {
            var orderRequest = JsonHelper.Deserialize<OpenCartSaleOrderRequest>(stringRequest);
            return new Models.Fiscal.InvoiceCarrier
            {
                Name = orderRequest.choosenFreightOption.name,
                CnpjCpf = orderRequest.choosenFreightOption.cnpj,
                Address = orderRequest.choosenFreightOption.address,
                City = orderRequest.choosenFreightOption.city,
                State = orderRequest.choosenFreightOption.state,
                Ie = orderRequest.choosenFreightOption.ie,
                ShippingTypeID = orderRequest.choosenFreightOption.type
            };
        }

        /// <summary>
        /// Every field except complement is required. The zipcode is reduced to digits and then
        /// formatted, and this formatted value serves as the matching key elsewhere. The IBGE city
        /// code comes from a zipcode lookup on the raw value and falls back to 0. This delivery
        /// address is the client's default and carries the recipient name.
        /// </summary>
        private ClientAddress ClientDeliveryAddressPrepare(OpenCartOrderAddressRequest shippingAddress)
        {
            if (string.IsNullOrEmpty(shippingAddress.address))
            {
                throw new InvalidOperationException("É obrigatório o endereço de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.number))
            {
                throw new InvalidOperationException("É obrigatório o número de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.province))
            {
                throw new InvalidOperationException("É obrigatório o bairro de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.city))
            {
                throw new InvalidOperationException("É obrigatória a cidade de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.state))
            {
                throw new InvalidOperationException("É obrigatório o estado de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(shippingAddress.zipCode))
            {
                throw new InvalidOperationException("É obrigatório o CEP de entrega para inclusão do pedido");
            }

            // The lookup result is optional: a zipcode unknown to the location service still
            // produces an address, only with IBGE code 0.
            var zipcodeAddressInfo = _locationBusiness.GetZipcodeAddressInfo(shippingAddress.zipCode);

            return new ClientAddress()
            {
                B2cSaleOrderAddress = new B2cSaleOrderAddress(),
                AddressTypeID = (int)ClientAddressTypesEnum.Delivery,
                Address = shippingAddress.address,
                Number = shippingAddress.number,
                Complement = shippingAddress.complement,
                District = shippingAddress.province,
                City = shippingAddress.city,
                State = shippingAddress.state,
                Country = "Brasil",
                Zipcode = RalsaZo.Library.Validation.FormatZipcode(Application.OnlyNumbers(shippingAddress.zipCode)),
                CityIbgeCode = zipcodeAddressInfo?.Ibgecode ?? 0,
                IsActive = true,
                IsDefault = true,
                RecipientName = shippingAddress.contactName
            };
        }

        /// <summary>
        /// Runs the same checks and shaping as the delivery address, but marks the result Billing
        /// and non-default and sets no recipient name.
        /// </summary>
        private ClientAddress ClientBillingAddressPrepare(OpenCartOrderAddressRequest billingAddress)
        {
            if (string.IsNullOrEmpty(billingAddress.address))
            {
                throw new InvalidOperationException("É obrigatório o endereço de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.number))
            {
                throw new InvalidOperationException("É obrigatório o número de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.province))
            {
                throw new InvalidOperationException("É obrigatório o bairro de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.city))
            {
                throw new InvalidOperationException("É obrigatória a cidade de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.state))
            {
                throw new InvalidOperationException("É obrigatório o estado de entrega para inclusão do pedido");
            }
            if (string.IsNullOrEmpty(billingAddress.zipCode))
            {
                throw new InvalidOperationException("É obrigatório o CEP de entrega para inclusão do pedido");
            }

            var zipcodeAddressInfo = _locationBusiness.GetZipcodeAddressInfo(billingAddress.zipCode);

            return new ClientAddress()
            {
                B2cSaleOrderAddress = new B2cSaleOrderAddress(),
                AddressTypeID = (int)ClientAddressTypesEnum.Billing,
                Address = billingAddress.address,
                Number = billingAddress.number,
                Complement = billingAddress.complement,
                District = billingAddress.province,
                City = billingAddress.city,
                State = billingAddress.state,
                Country = "Brasil",
                Zipcode = RalsaZo.Library.Validation.FormatZipcode(Application.OnlyNumbers(billingAddress.zipCode)),
                CityIbgeCode = zipcodeAddressInfo?.Ibgecode ?? 0,
                IsActive = true,
                IsDefault = false
            };
        }

        /// <summary>
        /// Validates CPF, name and email, then finds the client by formatted CPF or builds a new
        /// one. A found client gets its name, addresses and contacts merged from the order. Any
        /// failure is logged and rethrown as a plain Exception whose message wraps the original.
        /// </summary>
        private Client ClientPrepare(OpenCartSaleOrderRequest orderRequest, ClientAddress clientDeliveryAddress, ClientAddress clientBillingAddress)
        {
            MethodBase med = MethodBase.GetCurrentMethod();
            int.TryParse(orderRequest.customer.customerCode, out int clientCode);

            string title = $"Importação do pedido [{_b2cConfiguration.B2cPlatformID}] [{orderRequest.openCartOrderid}] - Cliente [{clientCode}]";
            _logger.WriteMessage($"{title}", $"Preparando validações", med);
            try
            {
                if (orderRequest.customer != null)
                {
                    if (string.IsNullOrEmpty(orderRequest.customer.cpf))
                    {
                        throw new InvalidOperationException("É obrigatório o CPF do cliente para inclusão do pedido");
                    }

                    if (string.IsNullOrEmpty(orderRequest.customer.fullName))
                    {
                        throw new InvalidOperationException("É obrigatório o nome do cliente para inclusão do pedido");
                    }
                }

                if (string.IsNullOrEmpty(orderRequest.customer.email))
                {
                    throw new InvalidOperationException("É obrigatório e-mail do cliente para inclusão do pedido");
                }

                // The client service is created only after the required-field checks have passed.
                var clientBusiness = new RalsaZo.Business.Person.ClientBusiness(_installAttributes, _logger);

                string phone = null;
                // A phone is built only when both area code and number are present, for example
                // "11" and "99999-0000" give "11 99999-0000"; otherwise it stays null.
                if (!string.IsNullOrEmpty(orderRequest.customer.telephones?.main?.ddd))
                {
                    if (!string.IsNullOrEmpty(orderRequest.customer.telephones?.main?.number))
                    {
                        phone = orderRequest.customer.telephones.main.ddd + " " + orderRequest.customer.telephones.main.number;
                    }
                }

                string document = null;
                Client client = null;
                if (orderRequest.customer != null)
                {
                    // Non-digits are stripped and the value is formatted with a zero-padded mask.
                    // "123.456.789-01" stays "123.456.789-01", and "01234567890" parses as
                    // 1234567890 and becomes "012.345.678-90". Convert.ToUInt64 throws if no
                    // digits remain.
                    document = Convert.ToUInt64(Application.OnlyNumbers(orderRequest.customer.cpf)).ToString(@"000\.000\.000\-00");
                    // The lookup is by individual person type and the masked CPF, so stored
                    // documents must use the same mask to match.
                    client = clientBusiness.CheckExistsByDocument((int)PersonEntityTypesEnum.Individual, document, string.Empty);
                }

                _logger.WriteMessage($"{title}", $"Verificar se o documento [{document}] do cliente existe", med);
                if (client == null)
                {
                    _logger.WriteMessage($"{title}", $"Preparando dados do cliente para inclusão", med);
                    // Default credit limit for new clients from the company configuration, 0 when
                    // none is returned.
                    var creditLimitStandard = new Configuration.CompanyConfigurationBusiness(_installAttributes, _logger).Get(1, false)?.ClientCreditLimit ?? 0;

                    List<ClientAddress> clientAddresses = null;
                    // When delivery and billing share zipcode, number and complement, only the
                    // delivery address (the default) is stored; otherwise both are stored.
                    if (clientDeliveryAddress.Zipcode == clientBillingAddress.Zipcode && clientDeliveryAddress.Number == clientBillingAddress.Number && clientDeliveryAddress.Complement == clientBillingAddress.Complement)
                    {
                        clientAddresses = new List<ClientAddress>()
                        {
                           clientDeliveryAddress
                        };
                    }
                    else
                    {
                       clientAddresses = new List<ClientAddress>()
                        {
                           clientDeliveryAddress, clientBillingAddress
                        };
                    }

                    // New clients are marked as final consumers, and their B2C link records the
                    // OpenCart customer code (0 when it was not numeric).
                    client = new Client()
                    {
                        ClientTypeID = (int)ClientTypesEnum.Client,
                        Observation = $"Cliente via e-Commerce {_b2cConfiguration.B2cPlatformID}",
                        FinalConsumer = true,
                        CreditLimit = creditLimitStandard,
                        ClientAddressList = clientAddresses,
                        ClientDocumentList = new List<ClientDocument>(),
                        B2cClient = new B2cClient()
                        {
                            ClientEcommerceID = clientCode
                        }
                    };

                    if (orderRequest.customer != null)
                    {
                        client.OfficialName = orderRequest.customer.fullName;
                        client.Name = orderRequest.customer.fullName;
                        client.PersonEntityType = PersonEntityTypesEnum.Individual;
                        client.Cpf = document;
                        // Only a case-insensitive "FEMALE" gives Female; a missing or any other
                        // gender value gives Male.
                        client.PersonGender = orderRequest.customer.gender?.ToUpper() == "FEMALE" ? PersonGendersEnum.Female : PersonGendersEnum.Male;
                        client.Phone = phone;
                        // The single order phone fills both Phone and Mobile.
                        client.Mobile = phone;
                        client.Email = orderRequest.customer.email;
                    }
                }
                else
                {
                    // For an existing client, the stored name is overwritten with the order's full
                    // name, and each order address is matched by zipcode, number and complement.
                    _logger.WriteMessage($"{title}", $"Preparando dados dos endereços do cliente [{client.ClientID}] para atualização", med);
                    //Corrigindo dados do endereço
                    client.OfficialName = orderRequest.customer.fullName;
                    client.Name = orderRequest.customer.fullName;

                    var auxDeliveryAddress = client.ClientAddressList?.Where(aa => aa.Zipcode == clientDeliveryAddress.Zipcode && aa.Number == clientDeliveryAddress.Number && aa.Complement == clientDeliveryAddress.Complement)?.FirstOrDefault();
                    if (auxDeliveryAddress == null)
                    {
                        // An address not yet on file is appended as a new entry, which carries no
                        // ClientAddressID until saved.
                        client.ClientAddressList.Add(clientDeliveryAddress);
                    }

                    if (auxDeliveryAddress != null && auxDeliveryAddress.B2cSaleOrderAddress == null)
                    {
                        // A matched stored address lacking a B2C link receives the empty one
                        // created for this order's address; a link already present is kept.
                        auxDeliveryAddress.B2cSaleOrderAddress = clientDeliveryAddress.B2cSaleOrderAddress;
                    }

                    var auxBillingAddress = client.ClientAddressList?.Where(aa => aa.Zipcode == clientBillingAddress.Zipcode && aa.Number == clientBillingAddress.Number && aa.Complement == clientBillingAddress.Complement)?.FirstOrDefault();
                    if (auxBillingAddress == null)
                    {
                        client.ClientAddressList.Add(clientBillingAddress);
                    }

                    if (auxBillingAddress != null && auxBillingAddress.B2cSaleOrderAddress == null)
                    {
                        auxBillingAddress.B2cSaleOrderAddress = clientBillingAddress.B2cSaleOrderAddress;
                    }


                    _logger.WriteMessage($"{title}", $"Preparando dados dos contatos do cliente [{client.ClientID}] para atualização", med);
                    // Contact merging runs only for existing clients; new clients received phone
                    // and email directly above.
                    ClientContactPrepare(phone, orderRequest.customer.email, client);
                }

                return client;
            }
            catch (Exception ex)
            {
                string msg = $"Erro ao preparar o cliente - [{ex.Message}]";
                _logger.WriteError(ex, msg, title, med);
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Replaces Phone, Mobile and Email only when the incoming value is non-empty, differs from
        /// the current one and is not already on any entry in ClientContactList. For example, Phone
        /// "11 1111-1111" with incoming "11 2222-2222" and no contact holding it becomes "11
        /// 2222-2222". If a contact already holds the number, Phone is left as it was.
        /// </summary>
        private void ClientContactPrepare(string phone, string email, Client client)
        {
            if (!string.IsNullOrEmpty(phone) && client.Phone != phone)
            {
                var verifyContact = client.ClientContactList?.Where(aa => aa.Phone == phone)?.FirstOrDefault();
                if (verifyContact == null)
                {
                    client.Phone = phone;
                }
            }

            if (!string.IsNullOrEmpty(phone) && client.Mobile != phone)
            {
                var verifyContact = client.ClientContactList?.Where(aa => aa.Phone == phone)?.FirstOrDefault();
                if (verifyContact == null)
                {
                    client.Mobile = phone;
                }
            }

            if (!string.IsNullOrEmpty(email) && client.Email != email)
            {
                var verifyContact = client.ClientContactList?.Where(aa => aa.Email == email)?.FirstOrDefault();
                if (verifyContact == null)
                {
                    client.Email = email;
                }
            }
        }

        /// <summary>
        /// Maps kit lines first, then loose lines, into SaleOrderItems. The B2C item list and unit
        /// list are loaded once per call. Numbering restarts at 1 for each kit and for the loose
        /// list, so Order values can repeat within one order. Any failure is logged and rethrown
        /// with a prefixed message.
        /// </summary>
        private List<SaleOrderItem> ItemPrepare(OpenCartSaleOrderRequest orderRequest)
        {
            MethodBase med = MethodBase.GetCurrentMethod();
            string title = $"Importação do pedido [{_b2cConfiguration.B2cPlatformID}] [{orderRequest.openCartOrderid}] - Produto";
            var itemListB2c = _b2cIntegrationBusiness.B2cItemList();

            var itemBusiness = new RalsaZo.Business.Catalog.ItemBusiness(_installAttributes, _logger);
            var itemUnitList = new Catalog.ItemUnitBusiness(_installAttributes, _logger).List();

            List<SaleOrderItem> result = new List<SaleOrderItem>();
            try
            {
                if (orderRequest.kit != null)
                {
                    if (orderRequest.kit?.Count > 0)
                    {
                        foreach (var kit in orderRequest.kit)
                        {
                            if (kit.items != null)
                            {
                                int orderItemKitNumber = 0;
                                foreach (var orderItem in kit.items)
                                {
                                    orderItemKitNumber++;
                                    _logger.WriteMessage($"{title} B2C [{orderItem.itemCode}]", $"Validando o produto B2C [{orderItem.itemCode}]", med);

                                    B2cItem b2cItem = null;
                                    Item item = null;
                                    ItemGrid itemGrid = null;

                                    // An item code resolves first through an existing B2C mapping;
                                    // otherwise it is treated as a local barcode, and a found item
                                    // gets a new mapping saved. The in-memory itemListB2c is not
                                    // reloaded after such a save.
                                    b2cItem = itemListB2c.Where(aa => aa.B2cItemRefId == orderItem.itemCode)?.FirstOrDefault();

                                    if (b2cItem == null)
                                    {
                                        item = itemBusiness.GetByBarcode(orderItem.itemCode);

                                        if (item == null)
                                        {
                                            throw new Exception($"Produto B2C [{orderItem.itemCode}] não integrado com o e-Commerce");
                                        }

                                        b2cItem = new B2cItem()
                                        {
                                            B2cItemID = item.ItemID,
                                            HasGrid = false,
                                            ItemB2cBarCode = orderItem.itemCode,
                                            ItemB2cName = kit.name + " - " + item.Name,
                                            B2cItemRefId = orderItem.itemCode,
                                            ItemB2cCurrentStock = 0,
                                            ItemB2cValue = orderItem.price,
                                            Item = item
                                        };

                                        _b2cIntegrationBusiness.ItemSave(b2cItem);
                                    }

                                    // Whichever path produced the mapping, the item is reloaded
                                    // from the catalog by the mapping's ItemID before use.
                                    item = itemBusiness.Get(b2cItem.ItemID.Value);
                                    if (item == null)
                                    {
                                        throw new Exception($"Produto id [{b2cItem.ItemID}] não encontrado");
                                    }

                                    // The loaded item's name gets the kit name appended, and the
                                    // line name prefixes it again: kit "Combo" and item "Caneca"
                                    // give item name "Caneca - Combo" and line name "Combo -
                                    // Caneca - Combo".
                                    item.Name = item.Name + " - " + kit.name;
                                    var itemUnit = itemUnitList.Where(aa => aa.ItemUnitID == item.ItemUnitID)?.FirstOrDefault();
                                    if (itemUnit == null)
                                    {
                                        throw new Exception($"Unidade de medida [{item.ItemUnitID}] não encontrada");
                                    }

                                    _logger.WriteMessage($"{title} B2C [{orderItem.itemCode}]", $"Preparando dados do produto B2C [{orderItem.itemCode}]", med);

                                    // Line values come straight from the request: Value is the
                                    // unit price, Subtotal and Total are totalPrice, and discount
                                    // is 0. No grid is resolved, so ItemGridID is 0, and
                                    // saleOrderItemEccomerceID holds the order ID, not a line ID.
                                    SaleOrderItem saleItem = new SaleOrderItem()
                                    {
                                        ItemID = item.ItemID,
                                        ItemGridID = itemGrid?.ItemGridID ?? 0,
                                        ItemUnitID = itemUnit.ItemUnitID,
                                        Name = kit.name + " - " + item.Name,
                                        Amount = orderItem.quantity,
                                        Value = orderItem.price,
                                        Discount = 0M,
                                        Subtotal = orderItem.totalPrice,
                                        Total = orderItem.totalPrice,
                                        GTIN = item.BarCode,
                                        Item = item,
                                        ItemGrid = itemGrid,
                                        ItemUnit = itemUnit,
                                        Observation = $"Produto de pedido efetuado no e-Commerce {_b2cConfiguration.B2cPlatformID} [{orderRequest.openCartOrderid}]",
                                        Order = orderItemKitNumber,
                                        saleOrderItemEccomerceID = int.Parse(orderRequest.openCartOrderid),
                                        B2cSaleOrderItem = new B2cSaleOrderItem()
                                        {
                                            B2cItemRefId = orderItem.itemCode
                                        }
                                    };

                                    result.Add(saleItem);
                                }
                            }
                        }
                    }
                }

                if (orderRequest.items != null)
                {
                    int orderItemNumber = 0;
                    _logger.WriteMessage(title, $"Preparando dados dos produtos do pedido", med);
                    foreach (var orderItem in orderRequest.items)
                    {
                        orderItemNumber++;

                        _logger.WriteMessage($"{title} B2C [{orderItem.itemCode}]", $"Validando o produto B2C [{orderItem.itemCode}]", med);

                        B2cItem b2cItem = null;
                        Item item = null;
                        ItemGrid itemGrid = null;

                        b2cItem = itemListB2c.Where(aa => aa.B2cItemRefId == orderItem.itemCode)?.FirstOrDefault();

                        if (b2cItem == null)
                        {
                            item = itemBusiness.GetByBarcode(orderItem.itemCode);

                            if (item == null)
                            {
                                throw new Exception($"Produto B2C [{orderItem.itemCode}] não integrado com o e-Commerce");
                            }

                            b2cItem = new B2cItem()
                            {
                                B2cItemID = item.ItemID,
                                HasGrid = false,
                                ItemB2cBarCode = orderItem.itemCode,
                                ItemB2cName = item.Name,
                                B2cItemRefId = orderItem.itemCode,
                                ItemB2cCurrentStock = 0,
                                ItemB2cValue = orderItem.price,
                                Item = item
                            };

                            _b2cIntegrationBusiness.ItemSave(b2cItem);
                        }

                        item = itemBusiness.Get(b2cItem.ItemID.Value);
                        if (item == null)
                        {
                            throw new Exception($"Produto id [{b2cItem.ItemID}] não encontrado");
                        }

                        // Loose lines are tagged " - Avulso" to tell them apart from kit
                        // components, and the line name equals the tagged item name.
                        item.Name = item.Name + " - Avulso";
                        var itemUnit = itemUnitList.Where(aa => aa.ItemUnitID == item.ItemUnitID)?.FirstOrDefault();
                        if (itemUnit == null)
                        {
                            throw new Exception($"Unidade de medida [{item.ItemUnitID}] não encontrada");
                        }

                        _logger.WriteMessage($"{title} B2C [{orderItem.itemCode}]", $"Preparando dados do produto B2C [{orderItem.itemCode}]", med);

                        SaleOrderItem saleItem = new SaleOrderItem()
                        {
                            ItemID = item.ItemID,
                            ItemGridID = itemGrid?.ItemGridID ?? 0,
                            ItemUnitID = itemUnit.ItemUnitID,
                            Name = item.Name,
                            Amount = orderItem.quantity,
                            Value = orderItem.price,
                            Discount = 0M,
                            Subtotal = orderItem.totalPrice,
                            Total = orderItem.totalPrice,
                            GTIN = item.BarCode,
                            Item = item,
                            ItemGrid = itemGrid,
                            ItemUnit = itemUnit,
                            Observation = $"Produto de pedido efetuado no e-Commerce {_b2cConfiguration.B2cPlatformID} [{orderRequest.openCartOrderid}]",
                            Order = orderItemNumber,
                            saleOrderItemEccomerceID = int.Parse(orderRequest.openCartOrderid),
                            B2cSaleOrderItem = new B2cSaleOrderItem()
                            {
                                B2cItemRefId = orderItem.itemCode
                            }
                        };

                        result.Add(saleItem);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = $"Erro ao mapear dados do produto do pedido - [{ex.Message}]";
                _logger.WriteError(ex, msg, title, med);
                throw new Exception(msg);
            }

            return result;
        }

        /// <summary>
        /// Splits paymentForm.value into equal installments rounded to cents, all dated today and
        /// sharing one payment type. The payment condition is the first one with that type, or 0
        /// when none matches. SaleOrderPrepare later reconciles the sum with the order total.
        /// </summary>
        private List<SaleOrderInstallment> InstallmentPrepare(OpenCartSaleOrderRequest orderRequest)
        {
            MethodBase med = MethodBase.GetCurrentMethod();
            string title = $"Importação do pedido [{_b2cConfiguration.B2cPlatformID}] - [{orderRequest.openCartOrderid}] - Pagamento";

            SaleOrderInstallment installment = null;
            List<SaleOrderInstallment> result = new List<SaleOrderInstallment>();
            try
            {

                _logger.WriteMessage(title, $"Preparando dados do pagamento do pedido", med);
                var paymentConditionList = new Business.Financial.PaymentTypeBusiness(_installAttributes, _logger).PaymentConditionList();

                var paymentTypeId = (int)GetB2cPaymentType(orderRequest.paymentForm.type);
                double power = Math.Pow(10, 2);
                // The value is rounded to two decimals with midpoints away from zero. For example
                // 100 over 3 gives 33.33, and 10.01 over 2 gives 5.005, which rounds to 5.01 and
                // sums to 10.02.
                double newValueInstallment = (double)(Math.Round((orderRequest.paymentForm.value / orderRequest.paymentForm.installment) * (decimal)power, MidpointRounding.AwayFromZero) / (decimal)power);
                for (int i = 1; i <= orderRequest.paymentForm.installment; i++)
                {
                    installment = new SaleOrderInstallment()
                    {
                        Date = DateTime.Today,
                        SaleValue = (decimal)newValueInstallment,
                        Value = (decimal)newValueInstallment,
                        InstallmentNumber = i,
                        InstallmentCount = orderRequest.paymentForm.installment,
                        Description = $"Pagamento do pedido efetuado no e-Commerce {_b2cConfiguration.B2cPlatformID} [{orderRequest.openCartOrderid}]",
                        Balance = (decimal)newValueInstallment,
                        PaymentTypeID = paymentTypeId,
                        PaymentConditionID = paymentConditionList.Where(aa => aa.PaymentTypeID == paymentTypeId)?.FirstOrDefault()?.PaymentConditionID ?? 0,
                        B2cSaleOrderPayment = new B2cSaleOrderPayment()
                        {
                            B2cEcommerceSaleOrderPaymentID = 0
                        }
                    };

                    result.Add(installment);
                }

            }
            catch (Exception ex)
            {
                string msg = $"Erro ao mapear dados do pagamento do pedido - [{ex.Message}]";
                _logger.WriteError(ex, msg, title, med);
                throw new Exception(msg);
            }

            return result;
        }

        /// <summary>
        /// Trims and upper-cases the OpenCart payment type: "CREDIT", "BILL" and "DEBIT" map to
        /// their enum values, and anything else falls back to credit card. A null type throws at
        /// Trim.
        /// </summary>
        private B2cPaymentTypesEnum GetB2cPaymentType(string paymentType)
        {
            switch (paymentType.Trim().ToUpper())
            {
                case "CREDIT": return B2cPaymentTypesEnum.CartaoCredito;
                case "BILL": return B2cPaymentTypesEnum.Boleto;
                case "DEBIT": return B2cPaymentTypesEnum.CartaoDebito;
                default: return B2cPaymentTypesEnum.CartaoCredito;
            }
        }

        /// <summary>
        /// Does nothing when no OpenCart configuration is stored; that stored configuration only
        /// gates the call, while the endpoint, credentials and merchant ID come from the
        /// constructor's configuration.
        /// </summary>
        public void UpdateStockOpenCart(List<PurchaseOrderReceiveItem> purchaseOrderReceiveItemList)
        {
            var configB2cBusiness = new B2cConfigurationBusiness(_installAttributes, _logger);
            var configOpenCart = configB2cBusiness.Get(B2cPlatformEnum.OpenCart);

            //Montar o objeto de atualização
            if (configOpenCart != null)
            {
                List<OpenCartStockItemUpdateRequest> stockUpdateRequestList = new List<OpenCartStockItemUpdateRequest>();
                foreach (var item in purchaseOrderReceiveItemList)
                {
                    // One request entry per received line, keyed by the item's barcode; the amount
                    // is truncated to int, so 2.9 becomes 2.
                    stockUpdateRequestList.Add(new OpenCartStockItemUpdateRequest()
                    {
                        Sku = item.PurchaseOrderItem.Item.BarCode,
                        Quantity = (int)item.Amount
                    });
                }

                //Enviar a requisição para o e-Commerce
                SendStockUpdate(stockUpdateRequestList);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: open a session, authorize that session with the login, then
        /// post stock using the same session ID. A failed login throws before anything is sent.
        /// </summary>
        private void SendStockUpdate(List<OpenCartStockItemUpdateRequest> openCartStockItemUpdates)
        {
            string apiSessionId = GetOpenCartApiSessionId();

            if (AuthorizeOpenCartApiSession(apiSessionId))
            {
                SendStockUpdateToOpenCart(openCartStockItemUpdates, apiSessionId);
            }
            else
            {
                throw new Exception("Erro ao efetuar autorização na API do parceiro OpenCart");
            }
        }

        /// <summary>
        /// Opens a session with a GET to {EndpointURL}/session, sent without a session header
        /// because none exists yet; an unsuccessful response throws.
        /// </summary>
        private string GetOpenCartApiSessionId()
        {
            var client = new RestClient(_b2cConfiguration.EndpointURL + "/session");
            var request = GetOpenCartRestRequest(string.Empty, Method.Get);

            RestResponse response = client.Execute(request);
            OpenCartResponse apiCheckResponse = JsonHelper.Deserialize<OpenCartResponse>(response.Content);
            if (apiCheckResponse.success)
            {
                return apiCheckResponse.data.session;
            }
            else
            {
                throw new Exception("Erro ao abrir sessão com o Open Cart");
            }
        }

        /// <summary>
        /// Logs in with the configured username and password under the given session and returns
        /// the success flag without throwing, leaving the decision to SendStockUpdate.
        /// </summary>
        private bool AuthorizeOpenCartApiSession(string sessionId)
        {
            OpenCartLoginRequest openCartLoginRequest = new OpenCartLoginRequest()
            {
                email = _b2cConfiguration.Username,
                password = _b2cConfiguration.Password
            };

            var client = new RestClient(_b2cConfiguration.EndpointURL + "/login");
            var request = GetOpenCartRestRequest(sessionId, Method.Post);
            request.AddJsonBody(JsonHelper.Serialize(openCartLoginRequest), "application/json");

            RestResponse response = client.Execute(request);
            OpenCartResponse apiCheckResponse = JsonHelper.Deserialize<OpenCartResponse>(response.Content);
            return apiCheckResponse.success;
        }

        /// <summary>
        /// An empty resource means the URL given to each RestClient is the full target. The session
        /// header is added only when an ID exists, while the merchant header goes on every request.
        /// </summary>
        private RestRequest GetOpenCartRestRequest(string apiSessionId, Method method)
        {
            RestRequest restRequest = new RestRequest("", method);
            if (!string.IsNullOrEmpty(apiSessionId))
            {
                restRequest.AddHeader("X-Oc-Session", apiSessionId);
            }

            restRequest.AddHeader("X-Oc-Merchant-Id", _openCartApiConfig.MerchantId);
            restRequest.AddHeader("Content-Type", "application/json");
            return restRequest;
        }

        /// <summary>
        /// Posts the whole list in one call; on failure every error entry is joined with " | "
        /// separators into the exception message, for example ["a","b"] give " | a | b".
        /// </summary>
        private void SendStockUpdateToOpenCart(List<OpenCartStockItemUpdateRequest> openCartStockItemUpdates, string apiSessionId)
        {
            var client = new RestClient(_b2cConfiguration.EndpointURL + "/integration/products/stock");
            var request = GetOpenCartRestRequest(apiSessionId, Method.Post);
            request.AddJsonBody(JsonHelper.Serialize(openCartStockItemUpdates), "application/json");

            RestResponse response = client.Execute(request);
            OpenCartResponse apiCheckResponse = JsonHelper.Deserialize<OpenCartResponse>(response.Content);
            if (!apiCheckResponse.success)
            {
                string strErrors = string.Empty;
                foreach (var error in apiCheckResponse.error)
                {
                    strErrors += " | " + error;
                }

                throw new Exception("Erro ao atualizar o estoque via API OpenCart - Retorno do erro - " + strErrors);
            }
        }

        /// <summary>
        /// Requires a stored OpenCart configuration, then loads the local order named by OrderAppID
        /// into the passed B2cSaleOrder, which is changed in place. Any failure is rethrown with
        /// the B2C order ID and the original message.
        /// </summary>
        public void OpenCartSaleOrderStatusUpdate(B2cSaleOrder b2cSaleOrder, SaleOrderStatusEnum statusId)
        {
            var configB2cBusiness = new B2cConfigurationBusiness(_installAttributes, _logger);
            var config = configB2cBusiness.Get(B2cPlatformEnum.OpenCart);

            if (config == null)
            {
                throw new Exception("Integração OpenCart não configurada.");
            }

            try
            {
                var saleOrderBusiness = new Business.Sale.SaleOrderBusiness(_installAttributes, _logger);

                b2cSaleOrder.SaleOrder = saleOrderBusiness.Get(b2cSaleOrder.OrderAppID);

                if (b2cSaleOrder.SaleOrder == null)
                {
                    throw new Exception($"Não foi possível carregar o pedido - {b2cSaleOrder.B2cSaleOrderID}");
                }

                // For cancellation, an issued invoice is cancelled first, and a failed invoice
                // cancellation aborts before the order itself is cancelled.
                if (statusId == SaleOrderStatusEnum.Cancelado)
                {
                    //Carregar se tem nota fiscal para o pedido e se houver, cancelar.
                    var invoiceIssuerBusiness = new Business.Fiscal.InvoiceIssuerBusiness(_installAttributes, _logger);

                    List<Models.Fiscal.InvoiceIssueSummary> invoiceIssueSummaryList = invoiceIssuerBusiness.GetInvoiceIssueSummaryList(Models.Fiscal.InvoiceSourceEnum.SaleOrder, b2cSaleOrder.SaleOrder.SaleOrderID);

                    if (invoiceIssueSummaryList.Count > 0)
                    {
                        // Only the first summary marked Issued is cancelled; when summaries exist
                        // but none is issued, the order is cancelled directly.
                        var invoiceIssueSummary = invoiceIssueSummaryList.FirstOrDefault(a => a.Issued);
                        if (invoiceIssueSummary != null)
                        {
                            var invoice = new Business.Fiscal.InvoiceBusiness(_installAttributes, _logger).Get(invoiceIssueSummary.InvoiceID);
                            var result = invoiceIssuerBusiness.CancelAndInquireInvoiceIssuer(invoice);

                            if (!result.success)
                            {
                                throw new Exception($"Erro ao cancelar a nota fiscal do pedido - {b2cSaleOrder.B2cSaleOrderID}");
                            }
                        }
                    }

                    saleOrderBusiness.Cancel(b2cSaleOrder.SaleOrder.SaleOrderID);
                }
                else
                {
                    // Any status other than cancellation is written straight to the order, with no
                    // invoice handling.
                    saleOrderBusiness.UpdateStatus(b2cSaleOrder.SaleOrder.SaleOrderID, statusId);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao atualizar o status do pedido {b2cSaleOrder.B2cSaleOrderID} - {ex.Message}");
            }
        }

        /// <summary>
        /// Builds a carrier collection request from the invoice's delivery address, recipient and
        /// fiscal data, and returns the carrier service's success flag.
        /// </summary>
        public bool SendTotalExpressCollect(Models.Fiscal.Invoice invoice, B2cSaleOrder saleOrder = null)
        {
            var totalExpressBusiness = new Business.Carrier.TotalExpress.TotalExpressBusiness(_installAttributes, _logger);
            var collect = new Models.Carrier.SaleOrderShipment
            {
                B2cSaleOrderID = (int?)(saleOrder != null ? saleOrder.OrderEcommerceID : invoice.InvoiceNumber),
                Carrier = "Total Express",
                DestinationAddress = new Models.Carrier.ReceiverAddress()
                {
                    City = invoice.DeliveryAddress.City,
                    Complement = invoice.DeliveryAddress.Complement,
                    Country = invoice.DeliveryAddress.Country,
                    Email = invoice.PersonInvoice.Email,
                    Ie = invoice.Company.Ie,
                    Neighborhood = invoice.DeliveryAddress.District,
                    Number = invoice.DeliveryAddress.Number,
                    PostalCode = Application.OnlyNumbers(invoice.DeliveryAddress.Zipcode).PadLeft(8, '0'),
                    State = invoice.DeliveryAddress.State,
                    ReceiverName = invoice.PersonInvoice.Name,
                    Street = invoice.DeliveryAddress.Address,
                    ReceiverDocument = invoice.DeliveryCnpjCpf
                },
                Invoice = new Models.Carrier.Invoice
                {
                    Date = invoice.IssueDate,
                    Key = invoice.Danfe,
                    Number = (long)invoice.InvoiceNumber,
                    Serie = invoice.InvoiceSerie,
                    TotalProductsValue = invoice.ProductTotal,
                    TotalValue = invoice.Total,
                },
                SaleOrderId = (int)(saleOrder != null ? saleOrder.SaleOrder.SaleOrderID : invoice.InvoiceNumber)
            };

            return totalExpressBusiness.RegisterCollect(collect).Success;
        }

    }
}
