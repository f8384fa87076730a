/*
 * Runs a card and billet payment-gateway integration for sale orders. SaveAccount registers a
 * merchant through the API client, stores the resulting account as JSON in the company partner
 * config and writes an e-commerce payment provider record. The account is cached in a field that
 * the constructor loads through GetAccount and SaveAccount replaces. Transaction and cancel calls
 * read merchantUUID and gatewayUuid from that cached account. The two Validate methods take
 * gateway status responses and bill or cancel the sale order whose ID is the second dash-separated
 * segment of a reference string.
 */
using RalsaZo.Business.Ecommerce;
using RalsaZo.Business.Partners.Onipay;
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Onipay;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System;
using System.Linq;

namespace RalsaZo.Business.Partners
{
    public class OnipayBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly OnipayApiClient apiClient;
        /// <summary>
        /// Cached account, not readonly because SaveAccount replaces it; every later API call on
        /// this instance uses whichever account was loaded or saved last.
        /// </summary>
        private OnipayAccount onipayAccount;
        private readonly PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;

        /// <summary>
        /// Helpers are built before the account is loaded, because GetAccount reads the stored
        /// config through partnersBusiness.
        /// </summary>
        public OnipayBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.apiClient = new OnipayApiClient(this.logger);
            this.partnersDataAccess = new PartnersDataAccess(installAttributes: installAttributes, logger: logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.onipayAccount = GetAccount();
        }

        /// <summary>
        /// If the remote merchant registration returns null, the account still has empty IDs but is
        /// marked active and saved to both the provider record and the partner config.
        /// </summary>
        public OnipayAccount SaveAccount(MerchantInfo onipayMerchantAccount)
        {
            this.onipayAccount = new OnipayAccount();
            this.onipayAccount = CreateMerchantUUID(onipayMerchantAccount);
            onipayAccount.IsActive = true;

            this.CreateProviderEcommerce(onipayAccount);
            // The serialized account is the JSON that GetAccount deserializes on a later instance.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Onipay, configJson: JsonHelper.Serialize(onipayAccount));

            return onipayAccount;
        }

        /// <summary>
        /// Returns the cached account when one exists. Otherwise it reads the stored config, and a
        /// missing or blank config produces an empty account that is cached, so this instance never
        /// queries the store again.
        /// </summary>
        public OnipayAccount GetAccount()
        {
            if (this.onipayAccount != null)
                return onipayAccount;

            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Onipay);
            if (config == null || string.IsNullOrWhiteSpace(config.ConfigJson))
                return this.onipayAccount = new OnipayAccount();

            this.onipayAccount = JsonHelper.Deserialize<OnipayAccount>(config.ConfigJson);
            return this.onipayAccount;

        }

        /// <summary>
        /// Only the token and merchant UUID come from the account; the provider ID, minimum
        /// installment value and interest rate are fixed values.
        /// </summary>
        public void CreateProviderEcommerce(OnipayAccount onipayAccount)
        {
            var ecoProvider = new EcommercePaymentProvider
            {
                PaymentProviderID = 12,
                IsActive = true,
                Token = onipayAccount.OnipayToken,
                InquireKey = onipayAccount.merchantUUID,
                MinimumInstallmentValue = 9.9,
                InterestRate = 2.99
            };

            var ecommercePaymentProviderDataAccess = new EcommercePaymentProviderDataAccess(installAttributes: installAttributes, logger:logger );
            ecommercePaymentProviderDataAccess.Save(ecoProvider);
        }

        /// <summary>
        /// Loads the sale order and converts it to the gateway order shape. PaymentTypeID 1 goes to
        /// card authorization, 2 to billet creation, and any other value throws.
        /// </summary>
        public EcommerceTransactionResult CreateEcommerceTransaction(PaymentInformation paymentInformation, int orderID)
        {
            var saleOrderBusiness = new SaleOrderBusiness(installAttributes: installAttributes, logger: logger);
            var saleOrder = CastForOnipayOrder(saleOrderBusiness.Get(saleOrderID: orderID));
            var result = new EcommerceTransactionResult();

            switch (paymentInformation.PaymentTypeID)
            {
                case 1:
                    var payentCardResponse = apiClient.CardAuthorize(onipayAccount.merchantUUID,
                                                                     onipayAccount.gatewayUuid,
                                                                     installAttributes.ClientId, saleOrder,
                                                                     paymentInformation);
                    // Only the exact message "REFUSED" counts as refused; any other message,
                    // including null or empty, is reported as approved.
                    if (payentCardResponse.responseMessage == "REFUSED")
                    {
                        result.Status = EcommerceTransactionStatusEnum.Refused;
                    }
                    else
                    {
                        result.Status = EcommerceTransactionStatusEnum.Approved;
                    }

                    result.PaymentLink = "";
                    // For cards the merchant order ID becomes the transaction ID and the payment
                    // token is returned as Token, with no payment link.
                    result.TransactionID = payentCardResponse.merchantOrderId;
                    result.Token = payentCardResponse.paymentToken;
                    break;
                case 2:
                    var payentBilletResponse = apiClient.CreateBillet(onipayAccount.merchantUUID, installAttributes.ClientId, saleOrder);
                    // A billet is reported approved as soon as it is created; the payer uses the
                    // returned URL, and ValidatePaymentBillet later bills or cancels the order
                    // from the invoice status.
                    result.Status = EcommerceTransactionStatusEnum.Approved;
                    result.PaymentLink = payentBilletResponse.url;
                    result.TransactionID = payentBilletResponse.invoiceUUID;
                    result.Token = "";
                    break;
                default:
                    throw new Exception(" NotImplementedException");
            }

            return result;
        }

        /// <summary>
        /// Converts by a JSON round trip, so only values whose serialized names match OnipayOrder
        /// properties are carried over; the rest are left at their defaults.
        /// </summary>
        public OnipayOrder CastForOnipayOrder(SaleOrder saleOrder)
        {
            return JsonHelper.Deserialize<OnipayOrder>(
                JsonHelper.Serialize(saleOrder));
        }

        /// <summary>
        /// Returns an empty result when there is no stored transaction or it has no token.
        /// Otherwise it reverses the full order total, marks the transaction canceled and saves it
        /// only when responseCode is "0", and returns the stored transaction in either case.
        /// </summary>
        public EcommerceTransactionResult CancelTransaction(SaleOrder saleOrder)
        {
            var ecommerceTransactionBusiness = new EcommerceTransactionBusiness(installAttributes: installAttributes, logger: logger);
            var ecommerceTransaction = ecommerceTransactionBusiness.GetTransaction(saleOrderID: saleOrder.SaleOrderID);
            if (ecommerceTransaction == null || string.IsNullOrWhiteSpace(ecommerceTransaction.Token))
            {
                return new EcommerceTransactionResult();
            }
            var status = apiClient.CardReverse(onipayAccount.merchantUUID,
                                                onipayAccount.gatewayUuid,
                                                transactionUUID: ecommerceTransaction.Token,
                                                amount: saleOrder.Total);
            if (status.responseCode == "0")
            {
                ecommerceTransaction.Status = EcommerceTransactionStatusEnum.Canceled;
                ecommerceTransactionBusiness.UpdateTransaction(ecommerceTransaction);
            }

            return ecommerceTransaction;
        }

        /// <summary>
        /// For status 1, a capture with status_code 1 bills the order and takes precedence over one
        /// with code 9, which cancels it. Status 3 cancels only when a capture has code 15, and any
        /// other status does nothing.
        /// </summary>
        public void ValidatePaymentCard(CardGetResponse cardPayment)
        {
            switch (cardPayment.status)
            {
                case 1:
                    if (cardPayment.captures != null && cardPayment.captures.Any(x => Convert.ToInt32(x.status_code) == 1))
                    {
                        // The order ID is the second dash-separated part, so "ab-123-x" gives 123.
                        // A reference without a dash throws IndexOutOfRangeException, and a
                        // non-numeric part throws FormatException.
                        var merchantOrderId = cardPayment.merchantOrderId.Split('-');
                        //Capturado
                        var saleOrderBusiness = new SaleOrderBusiness(installAttributes: installAttributes, logger: logger);
                        saleOrderBusiness.Bill(saleOrderID: Convert.ToInt32(merchantOrderId[1]));
                    }
                    else if (cardPayment.captures != null && cardPayment.captures.Any(x => Convert.ToInt32(x.status_code) == 9))
                    {
                        var merchantOrderId = cardPayment.merchantOrderId.Split('-');
                        var saleOrderBusiness = new SaleOrderBusiness(installAttributes: installAttributes, logger: logger);
                        saleOrderBusiness.Cancel(saleOrder: Convert.ToInt32(merchantOrderId[1]));
                    }
                    break;
                case 3:
                    if (cardPayment.captures != null && cardPayment.captures.Any(x => Convert.ToInt32(x.status_code) == 15))
                    {
                        var merchantOrderId = cardPayment.merchantOrderId.Split('-');
                        //Denied
                        var saleOrderBusiness = new SaleOrderBusiness(installAttributes: installAttributes, logger: logger);
                        saleOrderBusiness.Cancel(saleOrder: Convert.ToInt32(merchantOrderId[1]));
                    }
                    break;
            }
        }

        public void ValidatePaymentBillet(BilletGetResponse billetPayment)
        {
            // A response without an invoice is left unhandled and the method returns at once.
            if (billetPayment.invoice == null)
            {
                return;
                //Cancelado
                var merchantOrderId = billetPayment.invoice.invoiceExternalReference.Split('-');
                var saleOrderBusiness = new SaleOrderBusiness(installAttributes: installAttributes, logger: logger);
                saleOrderBusiness.Cancel(saleOrder: Convert.ToInt32(merchantOrderId[1]));

            }
            // Invoice status 1 bills the order, statuses 2 through 6 cancel it, and any other
            // value is ignored. The order ID is the second dash-separated segment of
            // invoiceExternalReference.
            switch (billetPayment.invoice.invoiceStatus)
            {
                case 1:
                    var merchantOrderId = billetPayment.invoice.invoiceExternalReference.Split('-');
                    //Pago
                    var saleOrderBusiness = new SaleOrderBusiness(installAttributes: installAttributes, logger: logger);
                    saleOrderBusiness.Bill(saleOrderID: Convert.ToInt32(merchantOrderId[1]));
                    break;
                case 2: //Vencido
                case 3: //Enviada
                case 4: //Cancelada
                case 5: //nao enviada
                case 6: //Erro
                    var merchantOrderId2 = billetPayment.invoice.invoiceExternalReference.Split('-');
                    //Cancelado
                    var saleOrderBusiness2 = new SaleOrderBusiness(installAttributes: installAttributes, logger: logger);
                    saleOrderBusiness2.Cancel(saleOrder: Convert.ToInt32(merchantOrderId2[1]));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends a merchant-add request with fixed portal settings. A null response yields an empty
        /// account; otherwise the account takes the merchant UUID and uses the first
        /// product-acquire UUID as the gateway UUID.
        /// </summary>
        private OnipayAccount CreateMerchantUUID(MerchantInfo onipayMerchantAccount)
        {
            var merchantAdd = new MerchantAddRequest()
            {
                merchantInfo = onipayMerchantAccount,
                merchantPortalInfo = new MerchantPortalInfo()
                {
                    tokenStepTwoCreationMode = false,
                    sendCreationNotification = false,
                    serverPath = "",
                    extraParameters = "",
                    comunicationChannel = 1
                }
            };
            var result = this.apiClient.CreateEC(merchantAdd);
            var account = new OnipayAccount();
            if (result == null)
                return account;
            account.merchantUUID = result.merchantUUID;

            account.gatewayUuid = result.productAcquires.FirstOrDefault().productAcquireUUID;
            return account;
        }
    }
}
