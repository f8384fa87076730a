/*
 * Connects store orders with the payment gateway's REST API. At checkout, CreateUpStoreTransaction
 * normalizes the payment input and routes subscription orders through the subscription flow. That
 * flow finds or creates the gateway customer for this install, registers a card profile when the
 * method is credit card, sends one product item per order line and maps the reply to an
 * UpStoreTransactionResult. Webhook handlers for subscriptions, periods and bills find the stored
 * payment transaction by gateway id, re-read current state from the API and update stored
 * transactions and order status through UpStoreDataAccess. Other entry points cancel or reactivate
 * subscriptions, import subscriptions and customers, batch-update item prices, issue vouchers and
 * sync subscriber phones.
 */
namespace RalsaZo.Business.Partners.PaymentGateway
{
    using RalsaZo.Business.Partners.Vindi;
    using RalsaZo.Business.Person;
    using RalsaZo.DataAccess;
    using RalsaZo.Library;
    using RalsaZo.Library.Models;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Partners.Vindi;
    using RalsaZo.Models.Partners.Vindi.ViewModels;
    using RalsaZo.Models.Person;
    using RalsaZo.Models.UpStore;
    using RalsaZo.Utils;
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Mail;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Threading;
    using ILogger = RalsaZo.Erp.Interfaces.Logging.ILogger;

    /// <summary>
    /// Keeps only the install context, the logger and one gateway client as fields. Data-access
    /// objects and company lookups are built fresh inside each method that needs them, so no call
    /// depends on state left by an earlier call.
    /// </summary>
    public class VindiBusiness
    {
        /// <summary>
        /// Supplies the install's ClientId (used as the gateway customer code), its Domain (written
        /// into customer notes) and GetNow, the clock used for transaction dates and voucher
        /// fallbacks.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Shared by every gateway call in this class except SubscriptionsPriceUpdate, which builds
        /// its own client.
        /// </summary>
        private readonly VindiApiClient apiClient;

        public VindiBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // The client gets the same logger as this class, so gateway traffic and business
            // errors go to one log.
            this.apiClient = new VindiApiClient(this.logger);
        }

        /// <summary>
        /// Checkout entry point. It changes both arguments in place: the payment method,
        /// installments, digits-only card and document fields, and an empty transaction list. It
        /// then picks the subscription or non-subscription path. Any exception raised inside the
        /// try is logged with the elapsed time and returned as an Error result that carries the
        /// order id and the message, so callers get a result object instead of an exception.
        /// </summary>
        public UpStoreTransactionResult CreateUpStoreTransaction(UpStoreOrder upstoreOrder, UpStorePaymentInformation paymentInformation)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                // A cash order keeps its method. Any other order takes the method id sent with the
                // payment information, cast directly to the enum, so an id outside the four cases
                // below ends in the default throw and comes back as an Error result.
                if (upstoreOrder.Payment.PaymentMethod != UpStorePaymentMethodsEnum.RalsaZoPaymentCash)
                {
                    upstoreOrder.Payment.PaymentMethod = (UpStorePaymentMethodsEnum)paymentInformation.PaymentMethodID;
                }

                switch(upstoreOrder.Payment.PaymentMethod)
                {
                    case UpStorePaymentMethodsEnum.Boleto:
                    case UpStorePaymentMethodsEnum.Pix:
                    case UpStorePaymentMethodsEnum.CreditCard:
                    case UpStorePaymentMethodsEnum.RalsaZoPaymentCash: break;
                    default: throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
                }

                // Zero or negative installments become 1 (for example 0 -> 1 and -3 -> 1). Values
                // of 1 or more pass through unchanged.
                if (paymentInformation.Installments < 1)
                {
                    paymentInformation.Installments = 1;
                }
                // Card number and holder documents are normalized only when present, so null or
                // empty values stay as they are. The brand patterns and the first-six/last-four
                // substrings used later work on the normalized number.
                if (!string.IsNullOrEmpty(paymentInformation.CreditCardNumber))
                {
                    paymentInformation.CreditCardNumber = Application.OnlyNumbers(paymentInformation.CreditCardNumber);
                }
                if (!string.IsNullOrEmpty(paymentInformation.CreditCardHolderCPF))
                {
                    paymentInformation.CreditCardHolderCPF = Application.OnlyNumbers(paymentInformation.CreditCardHolderCPF);
                }
                if (!string.IsNullOrEmpty(paymentInformation.CreditCardHolderCNPJ))
                {
                    paymentInformation.CreditCardHolderCNPJ = Application.OnlyNumbers(paymentInformation.CreditCardHolderCNPJ);
                }
                // From this point the order always has a non-null transaction list, even if the
                // gateway call below fails.
                if (upstoreOrder.Payment.Transactions == null)
                {
                    upstoreOrder.Payment.Transactions = new List<UpStorePaymentTransaction>();
                }

                // IsSignature orders go through the gateway subscription flow. All other orders
                // are mapped by GetBillTransactionResult.
                if (upstoreOrder.IsSignature)
                {
                    UpStoreTransactionResult upStoreTransactionResult = this.GetSubscriptionTransactionResult(upstoreOrder, paymentInformation);

                    // The stopwatch is read only by the catch block, so stopping it here does not
                    // change the returned result.
                    stopwatch.Stop();

                    return upStoreTransactionResult;
                }
                else
                {
                    UpStoreTransactionResult upStoreTransactionResult = this.GetBillTransactionResult(upstoreOrder, paymentInformation);

                    stopwatch.Stop();

                    return upStoreTransactionResult;
                }
            }
            catch (Exception ex)
            {
                // Because of the null argument and the elapsed milliseconds, the log entry records
                // the exception together with how long the whole checkout ran before it failed.
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.CreateUpStoreTransaction)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                return new UpStoreTransactionResult
                {
                    OrderID = upstoreOrder.OrderID,
                    ErrorMessage = $"Erro ao enviar transação para Vindi: {ex.Message}",
                    Status = UpStoreTransactionStatusEnum.Error
                };
            }
        }

        /// <summary>
        /// Creates the subscription and maps the reply into a checkout result. Exceptions thrown by
        /// SubscriptionCreate, including those from its own hasErrors check, propagate to the catch
        /// in CreateUpStoreTransaction. The failure branch below handles a reply that carries
        /// errors or has no subscription object. It first removes any subscription the gateway did
        /// create, then returns an Error result whose message includes the gateway text.
        /// </summary>
        private UpStoreTransactionResult GetSubscriptionTransactionResult(UpStoreOrder upstoreOrder, UpStorePaymentInformation paymentInformation)
        {
            SubscriptionCreateResponse subscriptionCreateResponse = this.SubscriptionCreate(upstoreOrder, paymentInformation);

            if (subscriptionCreateResponse.hasErrors || subscriptionCreateResponse.subscription == null)
            {
                string errorMessage = subscriptionCreateResponse.getErrorMessage;

                if (subscriptionCreateResponse.subscription != null)
                {
                    // Deletes a subscription that came back together with errors. If the delete
                    // fails, its message is only appended to the error text and nothing is thrown,
                    // so the caller still gets one Error result.
                    SubscriptionResponse subscriptionResponse = this.apiClient.SubscriptionDelete(subscriptionCreateResponse.subscription.id.Value);

                    if (subscriptionResponse.hasErrors)
                    {
                        errorMessage += subscriptionResponse.getErrorMessage;
                    }
                }

                Exception exception = new Exception($"Não foi possivel realizar a transação, verifique os dados informados e tente novamente. -- {errorMessage}");

                this.logger.WriteError(exception, $"Vindi -- {nameof(this.GetSubscriptionTransactionResult)}", errorMessage, MethodBase.GetCurrentMethod());

                return new UpStoreTransactionResult
                {
                    OrderID = upstoreOrder.OrderID,
                    ErrorMessage = $"Erro ao realizar a transação Vindi: {exception.Message}",
                    Status = UpStoreTransactionStatusEnum.Error
                };
            }

            // The defaults assume the first charge is not yet confirmed: the order is
            // AuthorizationPending, the transaction is New and there is no expiry. Only the paid
            // check below raises the status.
            UpStoreTransactionResult upStoreTransactionResult = new UpStoreTransactionResult
            {
                PaymentProvider = UpStorePaymentProvidersEnum.Vindi,
                OrderID = upstoreOrder.OrderID,
                PaymentMethod = upstoreOrder.Payment.PaymentMethod,
                Installments = paymentInformation.Installments,

                SignatureID = subscriptionCreateResponse.subscription.id.Value,
                SignatureStatus = subscriptionCreateResponse.subscription.status,
                SignatureExpire = null,

                OrderStatus = UpStoreOrderStatusEnum.AuthorizationPending,
                Status = UpStoreTransactionStatusEnum.New
            };

            // Only when the first bill is already "paid" is the order set to Released and the
            // transaction to Paid. The expiry is then set to the end of the subscription's current
            // period. A pending bill, or a reply without a bill, keeps the defaults from above.
            if (subscriptionCreateResponse.bill != null && subscriptionCreateResponse.bill.status == "paid")
            {
                upStoreTransactionResult.OrderStatus = UpStoreOrderStatusEnum.Released;
                upStoreTransactionResult.Status = UpStoreTransactionStatusEnum.Paid;
                upStoreTransactionResult.SignatureExpire = DateTime.Parse(subscriptionCreateResponse.subscription.current_period.end_at);
            }

            // Boleto and Pix results need the payment artefact taken from the first charge's last
            // transaction. Card and cash results need nothing more. An exception thrown here
            // leaves this method and is turned into an Error result by CreateUpStoreTransaction.
            switch (upstoreOrder.Payment.PaymentMethod)
            {
                case UpStorePaymentMethodsEnum.Boleto:
                    // Takes the printable slip URL from the gateway response fields of the first
                    // charge's last transaction.
                    upStoreTransactionResult.PaymentBilletUrl = subscriptionCreateResponse.bill.charges.First().last_transaction.gateway_response_fields.print_url;
                    break;

                case UpStorePaymentMethodsEnum.Pix:
                    // If the QR code path cannot be read, the gateway's own message on the last
                    // transaction becomes the error text when it is non-empty. Otherwise the
                    // original exception message is used. Either way an exception is thrown, so
                    // the Pix result is never returned without a QR code.
                    try
                    {
                        upStoreTransactionResult.PaymentQrCode = subscriptionCreateResponse.bill.charges.First().last_transaction.gateway_response_fields.qrcode_original_path;
                        break;
                    }
                    catch (Exception exception)
                    {
                        if (!string.IsNullOrEmpty(subscriptionCreateResponse.bill.charges.First().last_transaction.gateway_message))
                        {
                            throw new Exception(subscriptionCreateResponse.bill.charges.First().last_transaction.gateway_message);
                        }
                        else
                        {
                            throw new Exception(exception.Message);
                        }
                    }

                case UpStorePaymentMethodsEnum.CreditCard:
                case UpStorePaymentMethodsEnum.RalsaZoPaymentCash:
                    break;

                default: throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
            }

            return upStoreTransactionResult;
        }

        /// <summary>
        /// Builds a result from a subscription and one of its bills, as fetched by the bill
        /// webhooks. OrderID is parsed from subscription.code, which SubscriptionCreate and
        /// SubscriptionImport fill with the store order id, so a non-numeric code throws
        /// FormatException. The single transaction reuses the identifier of existTransaction when
        /// that is set and non-empty, so a re-mapped bill keeps the identifier already stored for
        /// it. Otherwise a new GUID is issued.
        /// </summary>
        private UpStoreTransactionResult CreateSubscriptionTransactionResult(Subscription subscription, Bill bill, UpStorePaymentTransaction existTransaction = null)
        {
            UpStoreTransactionResult upStoreTransactionResult = new UpStoreTransactionResult();

            upStoreTransactionResult.PaymentProvider = UpStorePaymentProvidersEnum.Vindi;
            upStoreTransactionResult.OrderID = int.Parse(subscription.code);
            // GetPaymentMethodID maps "bank_slip", "pix" and "credit_card" to 10, 20 and 99. Any
            // other code, such as "cash", throws here.
            upStoreTransactionResult.PaymentMethod = (UpStorePaymentMethodsEnum)this.GetPaymentMethodID(subscription.payment_method.code);
            // bill.installments must be set, because Value on a null nullable throws
            // InvalidOperationException.
            upStoreTransactionResult.Installments = bill.installments.Value;

            upStoreTransactionResult.SignatureID = subscription.id.Value;
            upStoreTransactionResult.SignatureStatus = subscription.status;
            // The expiry on the result is the end of the current period, while the transaction's
            // PaymentExpirationDate below is taken from the start of that period.
            upStoreTransactionResult.SignatureExpire = DateTime.Parse(subscription.current_period.end_at);

            upStoreTransactionResult.TransactionID = bill.id.ToString();
            upStoreTransactionResult.OrderStatus = this.ConvertBillStatusToUpStoreOrderStatus(bill.status);
            upStoreTransactionResult.Status = this.ConvertBillStatusToUpStoreTransactionStatus(bill.status);
            upStoreTransactionResult.PaymentLink = bill.url;

            UpStorePaymentTransaction upStorePaymentTransaction = new UpStorePaymentTransaction();

            upStorePaymentTransaction.Transaction = existTransaction != null && !string.IsNullOrEmpty(existTransaction.Transaction) ? existTransaction.Transaction : Guid.NewGuid().ToString();
            upStorePaymentTransaction.SignaturePlanID = subscription.plan.id.Value.ToString();
            upStorePaymentTransaction.Date = this.installAttributes.GetNow();
            // The transaction status is derived from the same bill status as the result status, so
            // the two always agree.
            upStorePaymentTransaction.Status = this.ConvertBillStatusToUpStoreTransactionStatus(bill.status);

            upStorePaymentTransaction.OrderID = upStoreTransactionResult.OrderID;
            upStorePaymentTransaction.PaymentMethod = this.GetPaymentMethodID(subscription.payment_method.code);
            upStorePaymentTransaction.Installments = bill.installments.Value;
            upStorePaymentTransaction.PaymentLink = bill.url;
            upStorePaymentTransaction.PaymentExpirationDate = DateTime.Parse(subscription.current_period.start_at);
            upStorePaymentTransaction.PaymentValue = bill.amount.Value;

            // 99 is the value GetPaymentMethodID returns for "credit_card", so card brand, token,
            // last four digits and expiration are copied only for card subscriptions. For those,
            // the subscription must carry a payment profile with a payment company.
            if (upStorePaymentTransaction.PaymentMethod == 99)
            {
                upStorePaymentTransaction.CardBrand = subscription.payment_profile.payment_company.code;
                upStorePaymentTransaction.CreditdCardHash = subscription.payment_profile.token;
                upStorePaymentTransaction.CardLastFour = subscription.payment_profile.card_number_last_four;
                upStorePaymentTransaction.CardExpiration = subscription.payment_profile.card_expiration;
            }

            upStorePaymentTransaction.GatewayTransactionID = bill.id.ToString();
            // Uses updated_at when the gateway sent one and falls back to created_at.
            // BillNotification compares this date with the stored one to decide whether the newer
            // mapping wins.
            upStorePaymentTransaction.GatewayTransactionDate = DateTime.Parse(!string.IsNullOrEmpty(bill.updated_at) ? bill.updated_at : bill.created_at);
            upStorePaymentTransaction.GatewayTransactionStatusID = bill.status;

            // The subscription id, current period and status are stored on the transaction, so
            // SubscriptionNotification can later find it by GatewaySignatureID and
            // BillCreateNotification can read the period end back.
            upStorePaymentTransaction.GatewaySignatureID = subscription.id.ToString();
            upStorePaymentTransaction.GatewaySignatureCurrentPeriodStart = DateTime.Parse(subscription.current_period.start_at);
            upStorePaymentTransaction.GatewaySignatureCurrentPeriodEnd = DateTime.Parse(subscription.current_period.end_at);
            upStorePaymentTransaction.GatewaySignatureStatusID = subscription.status;

            // The result always holds exactly one transaction, which BillNotification reads with
            // First().
            upStoreTransactionResult.Transactions = new List<UpStorePaymentTransaction>() { upStorePaymentTransaction };

            return upStoreTransactionResult;
        }

        /// <summary>
        /// Builds and sends the create-subscription request. It logs the order, and from the
        /// payment information only the method id and installments. It then finds or creates the
        /// gateway customer, chooses method-specific settings, adds one product item per order line
        /// and calls the API. Any failure, including a reply with errors, is logged with the
        /// elapsed time and rethrown as an InvalidOperationException that names this method and
        /// wraps the cause.
        /// </summary>
        private SubscriptionCreateResponse SubscriptionCreate(UpStoreOrder upstoreOrder, UpStorePaymentInformation paymentInformation)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                this.logger.WriteMessage("UpStoreOrder - Create - SubscriptionCreate - UPStoreOrder - Debug", JsonHelper.Serialize(upstoreOrder), MethodBase.GetCurrentMethod());
                this.logger.WriteMessage("UpStoreOrder - Create - SubscriptionCreate - PaymentInformation - Debug", JsonHelper.Serialize(new { paymentInformation.PaymentMethodID, paymentInformation.Installments }), MethodBase.GetCurrentMethod());

                SubscriptionCreateRequest subscriptionCreateRequest = null;
                // The customer lookup and the address update run before the method switch, so they
                // also happen for a method that then fails the null check below.
                Customer customer = this.CustomerGet(upstoreOrder);

                switch (upstoreOrder.Payment.PaymentMethod)
                {
                    // Only card subscriptions attach a payment profile and send the requested
                    // installments. The method code sent is the one the new profile reports.
                    case UpStorePaymentMethodsEnum.CreditCard:
                        PaymentProfile paymentProfile = this.PaymentProfileGet(customer, paymentInformation);

                        subscriptionCreateRequest = new SubscriptionCreateRequest
                        {
                            code = upstoreOrder.OrderID.ToString(),
                            plan_id = upstoreOrder.SignaturePlanID.Value,
                            customer_id = customer.id.Value,
                            payment_method_code = paymentProfile.payment_method.code,
                            payment_profile = new PaymentProfileCreateRequest { id = paymentProfile.id },
                            invoice_split = null,
                            start_at = null,
                            billing_trigger_type = null,
                            installments = paymentInformation.Installments
                        };
                        break;

                    // Pix, boleto and cash subscriptions send fixed gateway method codes and
                    // always use one installment, whatever the payment information asked for.
                    case UpStorePaymentMethodsEnum.Pix:
                        subscriptionCreateRequest = new SubscriptionCreateRequest
                        {
                            code = upstoreOrder.OrderID.ToString(),
                            plan_id = upstoreOrder.SignaturePlanID.Value,
                            customer_id = customer.id.Value,
                            payment_method_code = "pix",
                            invoice_split = null,
                            start_at = null,
                            billing_trigger_type = null,
                            installments = 1
                        };
                        break;

                    case UpStorePaymentMethodsEnum.Boleto:
                        subscriptionCreateRequest = new SubscriptionCreateRequest
                        {
                            code = upstoreOrder.OrderID.ToString(),
                            plan_id = upstoreOrder.SignaturePlanID.Value,
                            customer_id = customer.id.Value,
                            payment_method_code = "bank_slip",
                            invoice_split = null,
                            start_at = null,
                            billing_trigger_type = null,
                            installments = 1
                        };
                        break;

                    case UpStorePaymentMethodsEnum.RalsaZoPaymentCash:
                        subscriptionCreateRequest = new SubscriptionCreateRequest
                        {
                            code = upstoreOrder.OrderID.ToString(),
                            plan_id = upstoreOrder.SignaturePlanID.Value,
                            customer_id = customer.id.Value,
                            payment_method_code = "cash",
                            invoice_split = null,
                            start_at = null,
                            billing_trigger_type = null,
                            installments = 1
                        };
                        break;
                }

                // Reached when the method matches none of the four cases above, for example when
                // this method is called with another enum value.
                if (subscriptionCreateRequest == null)
                {
                    throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
                }

                subscriptionCreateRequest.product_items = new List<ProductItemCreateRequest>();

                // Each order line becomes one subscription product item. An empty Items list sends
                // an empty product_items list.
                foreach (UpStoreOrderItem upstoreOrderItem in upstoreOrder.Items)
                {
                    var productItemRequest = new ProductItemCreateRequest()
                    {
                        product_id = upstoreOrderItem.Product.SignaturePlanID,
                        quantity = Convert.ToInt32(upstoreOrderItem.Quantity),
                    };

                    // A line whose unit value is below the catalogue price gets a one-cycle amount
                    // discount equal to the catalogue total minus the line total. Example: price
                    // 100, quantity 2 and TotalValue 150 give a discount of 200 - 150 = 50 on the
                    // first cycle only. Later cycles bill the full price.
                    if (upstoreOrderItem.UnitValue < (decimal)upstoreOrderItem.Product.Price)
                    {
                        productItemRequest.discounts = new List<Discount>();
                        productItemRequest.discounts.Add(new Discount
                        {
                            discount_type = "amount",
                            amount = 1m * ((decimal)(upstoreOrderItem.Product.Price * upstoreOrderItem.Quantity) - upstoreOrderItem.TotalValue),
                            cycles = 1
                        });
                    }

                    // Each item is priced with a flat schema at the current catalogue price, not
                    // at the order's unit value. Any difference between the two is carried only by
                    // the discount above.
                    productItemRequest.pricing_schema = new PricingSchemaCreateRequest();

                    productItemRequest.pricing_schema.price = (double)upstoreOrderItem.Product.Price;
                    productItemRequest.pricing_schema.schema_type = "flat";

                    subscriptionCreateRequest.product_items.Add(productItemRequest);
                }

                // This is the only gateway write in this method. The customer update or create and
                // the card profile association have already been sent by this point.
                SubscriptionCreateResponse subscriptionCreateResponse = this.apiClient.SubscriptionCreate(subscriptionCreateRequest);

                stopwatch.Stop();

                // A reply with errors is turned into an exception here, so callers only receive
                // responses without gateway errors.
                if (subscriptionCreateResponse.hasErrors)
                {
                    throw new Exception(subscriptionCreateResponse.getErrorMessage);
                }

                return subscriptionCreateResponse;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.SubscriptionCreate)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.SubscriptionCreate)} -- erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Removes the order's subscription on the gateway. A positive SignatureID is required for
        /// any call to happen. A null SignatureID does not return early, because the lifted
        /// comparison with null is false, and it reaches Value below, which throws
        /// InvalidOperationException. A gateway error is thrown as a plain Exception carrying the
        /// gateway's message.
        /// </summary>
        public void CancelUpStoreSubscription(UpStoreOrder order)
        {
            if (order.SignatureID <= 0)
            {
                return;
            }

            SubscriptionResponse response = this.apiClient.SubscriptionDelete(order.SignatureID.Value);

            if (response.hasErrors)
            {
                throw new Exception(response.getErrorMessage);
            }
        }
        /// <summary>
        /// Has no id guard: a null SignatureID throws on Value, and gateway errors surface as a
        /// plain Exception carrying the gateway's message.
        /// </summary>
        public void ReactivateUpStoreSubscription(UpStoreOrder order)
        {
            SubscriptionResponse response = this.apiClient.SubscriptionReactivate(order.SignatureID.Value);

            if (response.hasErrors)
            {
                throw new Exception(response.getErrorMessage);
            }
        }

        /// <summary>
        /// No gateway call is made here. Every bill-derived field is read from a newly constructed
        /// Bill instance, while the order id, payment method and installments are copied from the
        /// order and the payment information as given.
        /// </summary>
        private UpStoreTransactionResult GetBillTransactionResult(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            Bill bill = new Bill();

            return new UpStoreTransactionResult
            {
                PaymentProvider = UpStorePaymentProvidersEnum.Vindi,
                OrderID = order.OrderID,
                PaymentMethod = order.Payment.PaymentMethod,
                Installments = paymentInformation.Installments,
                TransactionID = bill.id.ToString(),
                OrderStatus = this.ConvertBillStatusToUpStoreOrderStatus(bill.status),
                Status = this.ConvertBillStatusToUpStoreTransactionStatus(bill.status),
                PaymentLink = bill.url,
                Transactions = new List<UpStorePaymentTransaction>() {
                    new UpStorePaymentTransaction() {
                        Transaction = Guid.NewGuid().ToString(),
                        Date = this.installAttributes.GetNow(),
                        Description = "",
                        Status = this.ConvertBillStatusToUpStoreTransactionStatus(bill.status),
                        OrderID = order.OrderID,
                        PaymentMethod = paymentInformation.PaymentMethodID,
                        Installments = paymentInformation.Installments,
                        PaymentLink = bill.url,
                        PaymentExpirationDate = DateTime.Parse(bill.due_at),
                        PaymentValue = bill.amount.Value,
                        CardBrand = bill.payment_profile.payment_company.code,
                        CreditdCardHash = bill.payment_profile.token,
                        GatewayTransactionID = bill.id.ToString(),
                        GatewayTransactionDate = DateTime.Parse(bill.created_at),
                        GatewayTransactionStatusID = bill.status
                    }
                }
            };
        }

        /// <summary>
        /// Maps a bill that has no subscription, for the two bill webhooks. OrderID is parsed from
        /// bill.code and the payment method from the last charge, so a bill without a numeric code
        /// or without any charge throws. Every call issues a new GUID for the single transaction,
        /// and the card brand and token are read from the bill's payment profile, which must
        /// therefore be present.
        /// </summary>
        private UpStoreTransactionResult CreateBillTransactionResult(Bill bill)
        {
            return new UpStoreTransactionResult
            {
                PaymentProvider = UpStorePaymentProvidersEnum.Vindi,
                OrderID = int.Parse(bill.code),
                PaymentMethod = (UpStorePaymentMethodsEnum)this.GetPaymentMethodID(bill.charges.Last().payment_method.code),
                Installments = bill.installments.Value,
                OrderStatus = this.ConvertBillStatusToUpStoreOrderStatus(bill.status),
                TransactionID = bill.id.ToString(),
                Status = this.ConvertBillStatusToUpStoreTransactionStatus(bill.status),
                PaymentLink = bill.url,
                Transactions = new List<UpStorePaymentTransaction>() {
                    new UpStorePaymentTransaction() {
                        Transaction = Guid.NewGuid().ToString(),
                        Date = this.installAttributes.GetNow(),
                        Description = "",
                        Status = this.ConvertBillStatusToUpStoreTransactionStatus(bill.status),
                        OrderID = int.Parse(bill.code),
                        PaymentMethod = this.GetPaymentMethodID(bill.charges.Last().payment_method.code),
                        Installments = bill.installments.Value,
                        PaymentLink = bill.url,
                        PaymentExpirationDate = DateTime.Parse(bill.due_at),
                        PaymentValue = bill.amount.Value,
                        CardBrand = bill.payment_profile.payment_company.code,
                        CreditdCardHash = bill.payment_profile.token,
                        GatewayTransactionID = bill.id.ToString(),
                        GatewayTransactionDate = DateTime.Parse(bill.created_at),
                        GatewayTransactionStatusID = bill.status
                    }
                }
            };
        }
        
        /// <summary>
        /// Creates a one-off bill for a card payment. It finds or creates the customer, registers
        /// the card token as a payment profile and adds one bill item per order line. Each item
        /// uses the line total as amount and the quantity truncated by the int cast (2.9 -&gt; 2).
        /// Failures are logged and rethrown wrapped in InvalidOperationException.
        /// </summary>
        private Bill BillCreate(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                Customer customer = this.CustomerGet(order);
                var paymentProfile = this.PaymentProfileGet(customer, paymentInformation);

                Bill myBill = new Bill
                {
                    customer_id = customer.id.Value,
                    payment_method_code = paymentProfile.payment_method.code,
                    payment_profile = new PaymentProfile
                    {
                        id = paymentProfile.id
                    },
                    installments = paymentInformation.Installments,
                    bill_items = new List<BillItem>()
                };
                
                foreach (UpStoreOrderItem item in order.Items)
                {
                    myBill.bill_items.Add(
                        new BillItem
                        {
                            product_code = item.ProductID.ToString(),
                            amount = item.TotalValue,
                            quantity = (int)item.Quantity,
                            description = item.Product.Name
                        }
                    );
                }

                BillResponse billCreateResponse = this.apiClient.BillCreate(myBill);

                stopwatch.Stop();

                if (billCreateResponse.hasErrors)
                {
                    throw new InvalidOperationException(billCreateResponse.getErrorMessage);
                }

                return billCreateResponse.bill;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.SubscriptionCreate)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.SubscriptionCreate)} -- erro: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// Deletes the gateway bill whose id is stored in the transaction's GatewayTransactionID. A
        /// non-numeric value there makes int.Parse throw FormatException, and a gateway error is
        /// thrown as InvalidOperationException.
        /// </summary>
        public void CancelUpStoreTransacion(UpStoreOrder order, UpStorePaymentTransaction transaction)
        {
            BillResponse billDeleteResponse = this.apiClient.BillDelete(int.Parse(transaction.GatewayTransactionID));

            if (billDeleteResponse.hasErrors)
            {
                throw new InvalidOperationException(billDeleteResponse.getErrorMessage);
            }
        }

        /// <summary>
        /// Searches gateway customers whose code equals this install's ClientId. The customer is
        /// returned only when exactly one matches. No match, or several matches, returns null,
        /// which makes CustomerGet create a new customer. Gateway errors are logged and rethrown
        /// wrapped.
        /// </summary>
        private Customer CustomerGetByInstallID()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                CustomerListResponse customerListResponse = this.apiClient.CustomerList(new CustomerListRequest
                {
                    query = $"code={this.installAttributes.ClientId}"
                });

                stopwatch.Stop();

                if (customerListResponse.hasErrors)
                {
                    throw new Exception(customerListResponse.getErrorMessage);
                }

                return customerListResponse != null && customerListResponse.customers != null && customerListResponse.customers.Count == 1 ? customerListResponse.customers.First() : null;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.CustomerGetByInstallID)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.CustomerGetByInstallID)} -- erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Creates the gateway customer for this install. The document is chosen in this order: the
        /// company's configured CNPJ if it validates, then the user's CNPJ, then the user's CPF. An
        /// invalid company CNPJ is skipped without error, but an invalid user document, or no
        /// document at all, throws. The customer code is the install's ClientId, which is what
        /// CustomerGetByInstallID searches by later.
        /// </summary>
        private Customer CustomerCreate(UpStoreOrder upstoreOrder)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                // Name and email come from the install's company settings, not from the ordering
                // user.
                Company installConfigCompany = new CompanyBusiness(this.installAttributes, this.logger).GetFull();

                string companyDocument = string.Empty;

                if (string.IsNullOrEmpty(companyDocument) && !string.IsNullOrEmpty(installConfigCompany.CNPJ))
                {
                    companyDocument = installConfigCompany.CNPJ;

                    if (!Validation.IsCnpj(companyDocument.GetNumericCharacters()))
                    {
                        companyDocument = string.Empty;
                    }
                }

                if (string.IsNullOrEmpty(companyDocument) && !string.IsNullOrEmpty(upstoreOrder.User.CNPJ))
                {
                    companyDocument = upstoreOrder.User.CNPJ;

                    if (!Validation.IsCnpj(companyDocument.GetNumericCharacters()))
                    {
                        throw new Exception("CNPJ Inválido para contratação de serviços. Verifique suas Configurações >> Empresa >> Dados Gerais");
                    }
                }

                if (string.IsNullOrEmpty(companyDocument) && !string.IsNullOrEmpty(upstoreOrder.User.CPF))
                {
                    companyDocument = upstoreOrder.User.CPF;

                    if (!Validation.IsCpf(companyDocument.GetNumericCharacters()))
                    {
                        throw new Exception("CNPJ Inválido para contratação de serviços. Verifique suas Configurações >> Empresa >> Dados Gerais");
                    }
                }

                if (string.IsNullOrEmpty(companyDocument))
                {
                    throw new Exception("CNPJ Inválido para contratação de serviços. Verifique suas Configurações >> Empresa >> Dados Gerais");
                }

                // Only digits are sent as the registry code, whatever formatting the stored
                // document had.
                companyDocument = companyDocument.GetNumericCharacters();

                Customer customer = new Customer
                {
                    name = installConfigCompany.Name,
                    email = installConfigCompany.Email,
                    registry_code = companyDocument,
                    code = this.installAttributes.ClientId.ToString(),
                    notes = $"fennovio-domain:{this.installAttributes.Domain}",
                    address = new Address
                    {
                        street = upstoreOrder.Address.Street,
                        number = upstoreOrder.Address.Number,
                        additional_details = upstoreOrder.Address.Complement,
                        zipcode = upstoreOrder.Address.ZipCode.GetNumericCharacters(),
                        neighborhood = upstoreOrder.Address.District,
                        city = upstoreOrder.Address.City,
                        state = upstoreOrder.Address.State,
                        country = "BR"
                    }
                };

                CustomerResponse customerCreateResponse = this.apiClient.CustomerCreate(customer);

                stopwatch.Stop();

                if (customerCreateResponse.hasErrors)
                {
                    throw new Exception(customerCreateResponse.getErrorMessage);
                }

                return customerCreateResponse.customer;

            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.CustomerCreate)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.CustomerCreate)} -- erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Returns the gateway customer for this install and creates it when the lookup finds none.
        /// An existing customer always has its address replaced with the order's address and is
        /// saved, so each checkout sends the latest address. Name, email and document stay as the
        /// gateway has them. A failed update throws a plain Exception carrying the gateway message.
        /// </summary>
        private Customer CustomerGet(UpStoreOrder upstoreOrder)
        {
            Customer customer = this.CustomerGetByInstallID();

            if (customer == null)
            {
                return this.CustomerCreate(upstoreOrder);
            }

            customer.address = new Address
            {
                street = upstoreOrder.Address.Street,
                number = upstoreOrder.Address.Number,
                additional_details = upstoreOrder.Address.Complement,
                zipcode = upstoreOrder.Address.ZipCode.GetNumericCharacters(),
                neighborhood = upstoreOrder.Address.District,
                city = upstoreOrder.Address.City,
                state = upstoreOrder.Address.State,
                country = "BR"
            };
            CustomerResponse customerUpdateResponse = this.apiClient.CustomerUpdate(customer);

            if (customerUpdateResponse.hasErrors)
            {
                throw new Exception(customerUpdateResponse.getErrorMessage);
            }

            return customerUpdateResponse.customer;
        }

        /// <summary>
        /// Searches the customer's active card profiles by first six digits, last four digits and
        /// brand id. The card number needs at least six characters, because a shorter number makes
        /// Substring throw, which is then logged and rethrown wrapped. Only the first returned
        /// profile is checked again locally. If any of the three values differs, the method returns
        /// null instead of that profile.
        /// </summary>
        private PaymentProfile PaymentProfileGetByPaymentInformation(Customer customer, UpStorePaymentInformation paymentInformation)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                // The brand code always resolves to an id here, because GetPaymentCompanyCode only
                // returns codes listed in GetPaymentCompanyID.
                string paymentCompanyCode = this.GetPaymentCompanyCode(paymentInformation.CreditCardNumber);
                int paymentCompanyID = this.GetPaymentCompanyID(paymentCompanyCode);

                PaymentProfileListRequest paymentProfileListRequest = new PaymentProfileListRequest()
                {
                    query = $"customer_id={customer.id} card_number_first_six={paymentInformation.CreditCardNumber.Substring(0, 6)} card_number_last_four={paymentInformation.CreditCardNumber.Substring(paymentInformation.CreditCardNumber.Length - 4)} payment_company_id={paymentCompanyID} status=active type=PaymentProfile::CreditCard",
                };

                PaymentProfileListResponse paymentProfileListResponse = this.apiClient.PaymentProfileList(paymentProfileListRequest);

                stopwatch.Stop();

                if (paymentProfileListResponse.hasErrors)
                {
                    throw new Exception(paymentProfileListResponse.getErrorMessage);
                }

                if (paymentProfileListResponse == null || paymentProfileListResponse.payment_profiles.Count < 1)
                {
                    return null;
                }

                var paymentProfile = paymentProfileListResponse.payment_profiles.First();

                // The gateway filter is checked again on the client side, so a loosely matched
                // profile is treated as not found rather than reused.
                if (paymentProfile.card_number_first_six != paymentInformation.CreditCardNumber.Substring(0, 6) ||
                    paymentProfile.card_number_last_four != paymentInformation.CreditCardNumber.Substring(paymentInformation.CreditCardNumber.Length - 4) ||
                    paymentProfile.payment_company.id != paymentCompanyID)
                {
                    return null;
                }

                return paymentProfile;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.PaymentProfileGetByPaymentInformation)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.PaymentProfileGetByPaymentInformation)} -- erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Registers a card profile from the card token held in CreditdCardHash rather than from
        /// raw card data, and marks it as allowed for fallback. PaymentProfileGet uses this path,
        /// so each card checkout sends a new create request. Gateway errors are logged and rethrown
        /// wrapped in InvalidOperationException.
        /// </summary>
        private PaymentProfile PaymentProfileAssociate(Customer customer, UpStorePaymentInformation paymentInformation)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                PaymentProfileCreateRequest request = new PaymentProfileCreateRequest
                {
                    gateway_token = paymentInformation.CreditdCardHash,
                    payment_method_code = "credit_card",
                    customer_id = customer.id,
                    allow_as_fallback = true
                };

                PaymentProfileResponse paymentProfileResponse = this.apiClient.PaymentProfileCreate(request);

                stopwatch.Stop();

                if (paymentProfileResponse.hasErrors)
                {
                    throw new InvalidOperationException(paymentProfileResponse.getErrorMessage);
                }

                return paymentProfileResponse.payment_profile;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.PaymentProfileCreate)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.PaymentProfileCreate)} -- erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Registers a card profile from raw card data. The expiry is the month and the year joined
        /// by a slash, and no padding is added here. The registry code uses the CPF and falls back
        /// to the CNPJ only when the CPF is empty. The brand code comes from GetPaymentCompanyCode,
        /// so an unmatched number is sent as "elo".
        /// </summary>
        private PaymentProfile PaymentProfileCreate(Customer customer, UpStorePaymentInformation paymentInformation)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                PaymentProfileCreateRequest request = new PaymentProfileCreateRequest
                {
                    holder_name = paymentInformation.CreditCardHolder,
                    card_expiration = $"{paymentInformation.CreditCardExpiryMonth}/{paymentInformation.CreditCardExpiryYear}",
                    card_number = paymentInformation.CreditCardNumber,
                    card_cvv = paymentInformation.CreditCardSecurityCode,
                    payment_method_code = "credit_card",
                    payment_company_code = GetPaymentCompanyCode(paymentInformation.CreditCardNumber),
                    registry_code = string.IsNullOrEmpty(paymentInformation.CreditCardHolderCPF) ? paymentInformation.CreditCardHolderCNPJ : paymentInformation.CreditCardHolderCPF,
                    customer_id = customer.id,
                    allow_as_fallback = true
                };

                PaymentProfileResponse paymentProfileResponse = this.apiClient.PaymentProfileCreate(request);

                stopwatch.Stop();

                if (paymentProfileResponse.hasErrors)
                {
                    throw new InvalidOperationException(paymentProfileResponse.getErrorMessage);
                }

                return paymentProfileResponse.payment_profile;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.PaymentProfileCreate)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.PaymentProfileCreate)} -- erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Always associates the card token. Neither an existing-profile lookup nor raw card
        /// registration takes place on this path.
        /// </summary>
        private PaymentProfile PaymentProfileGet(Customer customer, UpStorePaymentInformation paymentInformation)
        {
            return this.PaymentProfileAssociate(customer, paymentInformation);
        }

        /// <summary>
        /// Detects the card brand by pattern, tried in order, and the first match wins. A number
        /// that fits both the first pattern and a later one is reported as "mastercard". A number
        /// that matches none falls through to "elo", so every value returned here is one that
        /// GetPaymentCompanyID accepts.
        /// </summary>
        private string GetPaymentCompanyCode(string cardNumber)
        {
            // master
            var masterRegex = new Regex("^((5(([1-2]|[4-5])[0-9]{8}|0((1|6)([0-9]{7}))|3(0(4((0|[2-9])[0-9]{5})|([0-3]|[5-9])[0-9]{6})|[1-9][0-9]{7})))|((508116)\\d{4,10})|((502121)\\d{4,10})|((589916)\\d{4,10})|(2[0-9]{15})|(67[0-9]{14})|(506387)\\d{4,10})");

            if (masterRegex.IsMatch(cardNumber))
            {
                return "mastercard";
            }

            // visa
            var visaRegex = new Regex("^4[0-9]{15}$");

            // The visa and american express patterns are anchored at both ends, so they require
            // exactly 16 and 15 digits: "4" plus 15 more, and "34" or "37" plus 13 more.
            if (visaRegex.IsMatch(cardNumber))
            {
                return "visa";
            }

            // american express
            var amexRegex = new Regex("^3[47][0-9]{13}$");

            if (amexRegex.IsMatch(cardNumber))
            {
                return "american_express";
            }

            // diners
            var dinersRegex = new Regex("(36[0-8][0-9]{3}|369[0-8][0-9]{2}|3699[0-8][0-9]|36999[0-9])");

            if (dinersRegex.IsMatch(cardNumber))
            {
                return "diners_club";
            }

            // hipercard
            var hipercardRegex = new Regex("^606282|^3841(?:[0|4|6]{1})0");

            if (hipercardRegex.IsMatch(cardNumber))
            {
                return "hipercard";
            }

            // jcb
            var jcbRegex = new Regex("/^(?:2131|1800|35\\d{3})\\d{11}/");

            if (jcbRegex.IsMatch(cardNumber))
            {
                return "jcb";
            }

            // caso não seja elencado acima
            return "elo";
        }

        /// <summary>
        /// Maps a brand code to the numeric company id used in the profile search query and in the
        /// local profile check, for example "visa" -&gt; 2 and "elo" -&gt; 11. Any code not listed
        /// throws.
        /// </summary>
        private int GetPaymentCompanyID(string paymentComapmyCode)
        {
            switch (paymentComapmyCode)
            {
                case "mastercard":
                    return 1;

                case "visa":
                    return 2;

                case "american_express":
                    return 3;

                case "diners_club":
                    return 9;

                case "elo":
                    return 11;

                case "hipercard":
                    return 12;

                case "jcb":
                    return 22;

                default:
                    throw new Exception("Cartão inválido, codigo de bandeira não suportado");
            }
        }

        /// <summary>
        /// Turns the store's numeric method ids back into gateway method codes. It is the inverse
        /// of GetPaymentMethodID for 10, 20 and 99, and any other id throws.
        /// </summary>
        private string GetPaymentMethodCode(int paymentMethodID)
        {
            switch (paymentMethodID)
            {
                case 10:
                    return "bank_slip";

                case 20:
                    return "pix";

                case 99:
                    return "credit_card";

                default:
                    throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
            }
        }

        /// <summary>
        /// Covers only Boleto and CreditCard. Pix, cash and any other value throw here.
        /// </summary>
        private string GetPaymentMethodCode(UpStorePaymentMethodsEnum upStorePaymentMethodsEnum)
        {
            switch (upStorePaymentMethodsEnum)
            {
                case UpStorePaymentMethodsEnum.Boleto:
                    return "bank_slip";

                case UpStorePaymentMethodsEnum.CreditCard:
                    return "credit_card";

                default:
                    throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
            }
        }

        /// <summary>
        /// Maps gateway method codes to the store ids 10, 20 and 99. These ids are cast to
        /// UpStorePaymentMethodsEnum in the mapping methods and compared with 99 to detect card
        /// payments. "cash" and any other code throw.
        /// </summary>
        private int GetPaymentMethodID(string paymentMethodCode)
        {
            switch (paymentMethodCode)
            {
                case "bank_slip":
                    return 10;

                case "pix":
                    return 20;

                case "credit_card":
                    return 99;

                default:
                    throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
            }
        }

        /// <summary>
        /// Maps a gateway subscription status to an order status. An unknown status maps to Error
        /// instead of throwing, so the notifications still write a status.
        /// </summary>
        private UpStoreOrderStatusEnum ConvertSubscriptionStatusToUpStoreOrderStatus(string status)
        {
            switch (status)
            {
                // default
                case "new":
                    return UpStoreOrderStatusEnum.Incomplete;

                case "future":
                    return UpStoreOrderStatusEnum.AuthorizationPending;

                case "active":
                    return UpStoreOrderStatusEnum.Released;

                case "expired":
                case "canceled":
                    return UpStoreOrderStatusEnum.Voided;

                // desconhecido
                default:
                    return UpStoreOrderStatusEnum.Error;
            }
        }

        /// <summary>
        /// Maps a gateway bill status to a transaction status. "new", "scheduled" and "pending" all
        /// count as New. "review" becomes Verifying here, while the order mapping below treats it
        /// as AuthorizationPending. An unknown status maps to Error.
        /// </summary>
        private UpStoreTransactionStatusEnum ConvertBillStatusToUpStoreTransactionStatus(string status)
        {
            switch (status)
            {
                // default
                case "new":
                case "scheduled":
                case "pending":
                    return UpStoreTransactionStatusEnum.New;

                case "paid":
                    return UpStoreTransactionStatusEnum.Paid;

                case "canceled":
                    return UpStoreTransactionStatusEnum.Canceled;

                case "review":
                    return UpStoreTransactionStatusEnum.Verifying;

                // desconhecido
                default:
                    return UpStoreTransactionStatusEnum.Error;
            }
        }

        /// <summary>
        /// Maps a gateway bill status to an order status. A "new" bill leaves the order Incomplete,
        /// any waiting or review state is AuthorizationPending, "paid" releases the order and
        /// "canceled" voids it.
        /// </summary>
        private UpStoreOrderStatusEnum ConvertBillStatusToUpStoreOrderStatus(string status)
        {
            switch (status)
            {
                // default
                case "new":
                    return UpStoreOrderStatusEnum.Incomplete;

                case "scheduled":
                case "pending":
                case "review":
                    return UpStoreOrderStatusEnum.AuthorizationPending;

                case "paid":
                    return UpStoreOrderStatusEnum.Released;

                case "canceled":
                    return UpStoreOrderStatusEnum.Voided;

                // desconhecido
                default:
                    return UpStoreOrderStatusEnum.Error;
            }
        }

        /// <summary>
        /// Subscription webhook handler. It returns without error when the payload is null, when no
        /// stored transaction has this subscription id, or when that transaction's order is
        /// missing. It then reads the subscription again from the API instead of trusting the
        /// payload status. An update is written only when the mapped status differs from the
        /// order's stored status.
        /// </summary>
        public void SubscriptionNotification(Subscription subscription)
        {
            if (subscription == null)
            {
                return;
            }

            UpStoreDataAccess upstoreDataAccess = new UpStoreDataAccess(this.installAttributes, this.logger);

            // A payload subscription without an id throws here on Value.
            UpStorePaymentTransaction transaction = upstoreDataAccess.UpStorePaymentTransactionGetByGatewaySignatureID(subscription.id.Value.ToString(), UpStorePaymentProvidersEnum.Vindi);

            if (transaction == null)
            {
                return;
            }

            UpStoreOrder order = upstoreDataAccess.UpStoreOrderGet(transaction.OrderID);

            if (order == null)
            {
                return;
            }

            SubscriptionResponse response = this.apiClient.SubscriptionGet(subscription.id.Value);

            if (response.hasErrors)
            {
                throw new Exception(response.getErrorMessage);
            }

            // order.Status is compared with the enum member's name, for example Released ->
            // "Released", so an order stored with that text is left unchanged.
            UpStoreOrderStatusEnum orderStatus = this.ConvertSubscriptionStatusToUpStoreOrderStatus(response.subscription.status);

            // não é necessário alterar o status, uma vez que ja está no estado correspondente em RalsaZo -> payment obtém o webhook de atualização de status primeiro
            if (orderStatus.ToString() == order.Status)
            {
                return;
            }

            // An expiry is sent only when the order is Released and the gateway reports a next
            // billing date. Every other status passes null.
            DateTime? signatureExpire = null;

            if (orderStatus == UpStoreOrderStatusEnum.Released && !string.IsNullOrEmpty(response.subscription.next_billing_at))
            {
                signatureExpire = DateTime.Parse(response.subscription.next_billing_at);
            }

            // The stored transaction's identifier is passed along with the new status and expiry.
            upstoreDataAccess.UpStoreOrderStatusUpdate(order.OrderID, orderStatus, signatureExpire, transaction.Transaction);
        }

        /// <summary>
        /// Period webhook handler that receives the subscription id and the new period end. It
        /// returns when either is missing, reads the subscription again to get its code and status,
        /// and then writes the order id parsed from the code, the mapped status and end_at as
        /// expiry. Unlike SubscriptionNotification it does not compare with the stored order status
        /// and passes no transaction identifier.
        /// </summary>
        public void PeriodNotification(int? subscriptionId, string end_at)
        {
            if (!subscriptionId.HasValue || string.IsNullOrEmpty(end_at))
            {
                return;
            }

            var upstoreDataAccess = new UpStoreDataAccess(this.installAttributes, this.logger);

            SubscriptionResponse response = this.apiClient.SubscriptionGet(subscriptionId.Value);

            if (response.hasErrors)
            {
                throw new Exception(response.getErrorMessage);
            }

            var subscription = response.subscription;
            upstoreDataAccess.UpStoreOrderStatusUpdate(int.Parse(subscription.code), ConvertSubscriptionStatusToUpStoreOrderStatus(subscription.status), DateTime.Parse(end_at), null);
        }

        /// <summary>
        /// Bill-created webhook handler. Bills already stored under their gateway bill id are
        /// skipped, and later changes to them arrive through BillNotification. Otherwise a new
        /// transaction is stored and the order status is updated. Bills without a subscription are
        /// mapped from the payload alone. Subscription bills are mapped with the subscription
        /// fetched from the API.
        /// </summary>
        public void BillCreateNotification(Bill bill)
        {
            if (bill == null)
            {
                return;
            }

            // The order status comes from the payload's bill status before anything is stored, for
            // example "pending" -> AuthorizationPending and "paid" -> Released.
            UpStoreOrderStatusEnum orderStatus = this.ConvertBillStatusToUpStoreOrderStatus(bill.status);

            UpStoreDataAccess upstoreDataAccess = new UpStoreDataAccess(this.installAttributes, this.logger);
            UpStorePaymentTransaction transaction = upstoreDataAccess.UpStorePaymentTransactionGetByGatewayTransactionID(bill.id.ToString(), UpStorePaymentProvidersEnum.Vindi);

            // ja tenho uma transação na RalsaZo, irei atualizar via webhooks de PaymentCharge
            if (transaction != null)
            {
                return;
            }

            // caso a cobrança não tenha ligação com uma assinatura
            if (bill.subscription == null || bill.subscription.id == null)
            {
                UpStoreTransactionResult upStoreTransactionResult = this.CreateBillTransactionResult(bill);

                upstoreDataAccess.UpStorePaymentTransactionCreate(upStoreTransactionResult);
                // For a bill without a subscription, the order gets the new status with no expiry
                // and no transaction identifier.
                upstoreDataAccess.UpStoreOrderStatusUpdate(upStoreTransactionResult.OrderID, orderStatus, null, null);
            }

            // caso a cobrança tenha ligação com uma assinatura
            if (bill.subscription != null && bill.subscription.id != null)
            {
                // The subscription is fetched again so the stored transaction gets its current
                // period, plan, status and card profile, which the bill payload does not provide.
                SubscriptionResponse subscriptionResponse = this.apiClient.SubscriptionGet(bill.subscription.id.Value);

                if (subscriptionResponse.hasErrors)
                {
                    throw new Exception(subscriptionResponse.getErrorMessage);
                }

                UpStoreTransactionResult upStoreTransactionResult = this.CreateSubscriptionTransactionResult(subscriptionResponse.subscription, bill);

                upstoreDataAccess.UpStorePaymentTransactionCreate(upStoreTransactionResult);
                // Reads the newly created row back, so the order update uses the stored order id,
                // the stored period end and the stored transaction identifier.
                transaction = upstoreDataAccess.UpStorePaymentTransactionGetByGatewayTransactionID(bill.id.ToString(), UpStorePaymentProvidersEnum.Vindi);
                upstoreDataAccess.UpStoreOrderStatusUpdate(transaction.OrderID, orderStatus, transaction.GatewaySignatureCurrentPeriodEnd, transaction.Transaction);
            }
        }

        /// <summary>
        /// Bill-update webhook handler. Bills not yet stored are ignored, because
        /// BillCreateNotification creates them. The bill is fetched again to decide whether it
        /// belongs to a subscription, a new mapping is built, and the stored transaction is updated
        /// only when the status changed and the gateway date is later than the stored one.
        /// UpstorePaymentAfterConfirm then runs with the stored plan and order id, whether or not
        /// anything was updated.
        /// </summary>
        public void BillNotification(Bill bill)
        {
            if (bill == null)
            {
                return;
            }

            UpStoreDataAccess upstoreDataAccess = new UpStoreDataAccess(this.installAttributes, this.logger);
            UpStorePaymentTransaction transaction = upstoreDataAccess.UpStorePaymentTransactionGetByGatewayTransactionID(bill.id.ToString(), UpStorePaymentProvidersEnum.Vindi);

            // é uma primeira fatura que irá criar o transaction em nosso banco e deixar a order em "new"
            if (transaction == null)
            {
                return;
            }

            BillResponse billResponse = this.apiClient.BillGet(bill.id.Value);

            if (billResponse.hasErrors)
            {
                throw new InvalidOperationException(billResponse.getErrorMessage);
            }

            // caso a cobrança não tenha ligação com uma assinatura
            if (billResponse.bill.subscription == null || billResponse.bill.subscription.id == null)
            {
                // Bills without a subscription are mapped from the webhook payload. The fetched
                // copy is used only to choose this branch.
                UpStoreTransactionResult upStoreTransactionResult = this.CreateBillTransactionResult(bill);

                // não atualiza a transaction e a order se os status forem os mesmos e a data de atualização for mais recente
                if (
                    upStoreTransactionResult.Status != transaction.Status &&
                    upStoreTransactionResult.Transactions.First().GatewayTransactionDate > transaction.GatewayTransactionDate
                )
                {
                    upstoreDataAccess.UpStorePaymentTransactionUpdate(upStoreTransactionResult);
                }
            }

            // caso a cobrança tenha ligação com uma assinatura
            if (billResponse.bill.subscription != null && billResponse.bill.subscription.id != null)
            {
                SubscriptionResponse subscriptionResponse = this.apiClient.SubscriptionGet(billResponse.bill.subscription.id.Value);

                if (subscriptionResponse.hasErrors)
                {
                    throw new Exception(subscriptionResponse.getErrorMessage);
                }

                // Passing the stored transaction keeps its identifier on the rebuilt row instead
                // of a new GUID.
                UpStoreTransactionResult upStoreTransactionResult = this.CreateSubscriptionTransactionResult(subscriptionResponse.subscription, billResponse.bill, transaction);

                // não atualiza a transaction e a order se os status forem os mesmos e a data de atualização for mais recente
                if (
                    upStoreTransactionResult.Status != transaction.Status &&
                    upStoreTransactionResult.Transactions.First().GatewayTransactionDate > transaction.GatewayTransactionDate
                )
                {
                    upstoreDataAccess.UpStorePaymentTransactionUpdate(upStoreTransactionResult);
                }
            }

            // Runs after both branches and uses the transaction read at the start, not the updated
            // row, so it always gets the plan and order id stored before this webhook.
            new RalsaZo.Business.UpStore.UpStoreBusiness(this.installAttributes, this.logger).UpstorePaymentAfterConfirm(transaction.SignaturePlanID, transaction.OrderID);
        }
        
        /// <summary>
        /// Creates a gateway subscription for an already known customer, payment profile and single
        /// product, with one installment and quantity 1. The start date comes from Expire: it is
        /// parsed, moved 23 hours later, converted to universal time and formatted with seven
        /// fractional second digits and an offset. An Expire without a time becomes 23:00 local on
        /// that day before conversion. Errors are logged and rethrown wrapped in
        /// InvalidOperationException.
        /// </summary>
        private SubscriptionCreateResponse SubscriptionImport(int OrderID, int SignaturePlanID, int CustomerID, string PaymentMethodCode, int PaymentProfileID, int ProductID, string Expire)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                // An unparseable Expire throws FormatException here, which the catch below wraps.
                DateTime expireDate = DateTime.Parse(Expire);
                expireDate = expireDate.AddHours(23);
                expireDate = expireDate.ToUniversalTime();

                string dateFormatted = string.Format(expireDate.ToString(@"yyyy-MM-ddTHH\:mm\:ss.fffffffzzz"));

                SubscriptionCreateRequest subscriptionCreateRequest = new SubscriptionCreateRequest
                {
                    code = OrderID.ToString(),
                    plan_id = SignaturePlanID,
                    customer_id = CustomerID,
                    payment_method_code = PaymentMethodCode,
                    payment_profile = new PaymentProfileCreateRequest { id = PaymentProfileID },
                    invoice_split = null,
                    start_at = dateFormatted,
                    billing_trigger_type = null,
                    installments = 1
                };

                subscriptionCreateRequest.product_items = new List<ProductItemCreateRequest>();
                var productItemRequest = new ProductItemCreateRequest()
                {
                    product_id = ProductID,
                    quantity = 1
                };
                subscriptionCreateRequest.product_items.Add(productItemRequest);

                SubscriptionCreateResponse subscriptionCreateResponse = this.apiClient.SubscriptionCreate(subscriptionCreateRequest);

                stopwatch.Stop();

                if (subscriptionCreateResponse.hasErrors)
                {
                    throw new Exception(subscriptionCreateResponse.getErrorMessage);
                }

                return subscriptionCreateResponse;
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, $"Vindi -- {nameof(this.SubscriptionCreate)}", null, MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new InvalidOperationException($"Erro na integração -- Vindi -- método: {nameof(this.SubscriptionCreate)} -- erro: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Public wrapper for imports. It uses the same delete-on-failure pattern as
        /// GetSubscriptionTransactionResult but has no catch of its own, so the wrapped exception
        /// from SubscriptionImport reaches the caller. On success the result always reports a
        /// one-installment credit card, New and AuthorizationPending. The expiry uses Expire when
        /// the gateway reports the subscription as "future", and the current period end otherwise.
        /// </summary>
        public UpStoreTransactionResult GetSubscriptionImportTransactionResult(int OrderID, int SignaturePlanID, int CustomerID, string PaymentMethodCode, int PaymentProfileID, int ProductID, string Expire)
        {
            SubscriptionCreateResponse subscriptionCreateResponse = SubscriptionImport(OrderID, SignaturePlanID, CustomerID, PaymentMethodCode, PaymentProfileID, ProductID, Expire);

            if (subscriptionCreateResponse.hasErrors || subscriptionCreateResponse.subscription == null)
            {
                string errorMessage = subscriptionCreateResponse.getErrorMessage;

                if (subscriptionCreateResponse.subscription != null)
                {
                    SubscriptionResponse subscriptionResponse = this.apiClient.SubscriptionDelete(subscriptionCreateResponse.subscription.id.Value);

                    if (subscriptionResponse.hasErrors)
                    {
                        errorMessage += subscriptionResponse.getErrorMessage;
                    }
                }

                Exception exception = new Exception($"Não foi possivel realizar a transação, verifique os dados informados e tente novamente. -- {errorMessage}");

                this.logger.WriteError(exception, $"Vindi -- {nameof(this.GetSubscriptionTransactionResult)}", errorMessage, MethodBase.GetCurrentMethod());

                return new UpStoreTransactionResult
                {
                    OrderID = OrderID,
                    ErrorMessage = $"Erro ao realizar a transação Vindi: {exception.Message}",
                    Status = UpStoreTransactionStatusEnum.Error
                };
            }
            else
            {
                return new UpStoreTransactionResult
                {
                    PaymentProvider = UpStorePaymentProvidersEnum.Vindi,
                    OrderID = OrderID,
                    PaymentMethod = UpStorePaymentMethodsEnum.CreditCard,
                    Installments = 1,

                    SignatureID = subscriptionCreateResponse.subscription.id.Value,
                    SignatureStatus = subscriptionCreateResponse.subscription.status,
                    SignatureExpire = DateTime.Parse(subscriptionCreateResponse.subscription.status == "future" ? Expire : subscriptionCreateResponse.subscription.current_period.end_at),

                    OrderStatus = UpStoreOrderStatusEnum.AuthorizationPending,
                    Status = UpStoreTransactionStatusEnum.New
                };
            }
        }

        /// <summary>
        /// Fills in the email and document of an existing gateway customer that has no email yet.
        /// Missing customers, and customers that already have an email, are left untouched. The
        /// install id becomes the customer code only when no customer already carries that code, so
        /// this path does not reuse a code that CustomerGetByInstallID would then find twice.
        /// Gateway errors are thrown as plain Exceptions carrying the gateway message.
        /// </summary>
        public void CustomerImport(int CustomerID, string Email, string Document, int InstallID)
        {
            CustomerResponse customerResponse = this.apiClient.CustomerGet(CustomerID);

            if (customerResponse.hasErrors)
            {
                throw new Exception(customerResponse.getErrorMessage);
            }

            if (customerResponse == null || customerResponse.customer == null || !string.IsNullOrEmpty(customerResponse.customer.email))
            {
                return;
            }

            customerResponse.customer.email = Email;
            // Only the digits of the document are stored as the registry code, matching what
            // CustomerCreate sends.
            customerResponse.customer.registry_code = Document.GetNumericCharacters();

            CustomerListResponse customerListResponse = this.apiClient.CustomerList(new CustomerListRequest
            {
                query = $"code={InstallID.ToString()}"
            });

            if (customerListResponse.hasErrors)
            {
                throw new Exception(customerListResponse.getErrorMessage);
            }

            if (customerListResponse == null || customerListResponse.customers == null || customerListResponse.customers.Count == 0)
            {
                customerResponse.customer.code = InstallID.ToString();
            }

            CustomerResponse customerUpdateResponse = this.apiClient.CustomerUpdate(customerResponse.customer);

            if (customerUpdateResponse.hasErrors)
            {
                throw new Exception(customerUpdateResponse.getErrorMessage);
            }
        }

        /// <summary>
        /// Deletes a subscription by its raw gateway id. There is no guard on the id, and gateway
        /// errors are thrown as a plain Exception.
        /// </summary>
        public void CancelSubscriptionById(int SignatureID)
        {
            SubscriptionResponse response = this.apiClient.SubscriptionDelete(SignatureID);

            if (response.hasErrors)
            {
                throw new Exception(response.getErrorMessage);
            }
        }

        /// <summary>
        /// Batch job for prices. It pages through active subscriptions created before updateSince,
        /// 50 per page, and pushes the catalogue price to every product item whose price differs
        /// from that of the matching signature product. Items with no matching local product are
        /// logged and skipped, and a failed price update is logged without stopping the loop.
        /// Paging stops at the first null or empty page, with a pause before each next page
        /// request.
        /// </summary>
        public void SubscriptionsPriceUpdate(DateTime updateSince)
        {
            logger.WriteMessage("Vindi -- Processo de Atualização de Preços Iniciado", $"UpdateSince: {updateSince.ToString("yyyy-MM-dd HH:mm:ss")}, StartedAt: {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}", MethodBase.GetCurrentMethod());

            // The signature product list is loaded once and reused for every page.
            List<UpStoreProduct> productList = new UpStoreDataAccess(installAttributes, logger).UPStoreGetSignatureProductIDList();

            VindiApiClient apiClient = new VindiApiClient(logger);

            SubscriptionListRequest request = new SubscriptionListRequest
            {
                page = 1,
                per_page = 50,
                query = $"status:active created_at<\"{updateSince.ToString("yyyy-MM-dd HH:mm:ss")}\""
            };

            SubscriptionListResponse response = apiClient.SubscriptionList(request);

            while (response != null && response.subscriptions != null && response.subscriptions.Count > 0)
            {
                response.subscriptions.ForEach(s =>
                {
                    if (s.product_items != null && s.product_items.Count > 0)
                    {
                        s.product_items.ForEach(pi =>
                        {
                            // Gateway items are matched to local products through SignaturePlanID,
                            // the field SubscriptionCreate sends as product_id.
                            UpStoreProduct product = productList.Find(x => x.SignaturePlanID == pi.product.id);

                            if (product == null)
                            {
                                logger.WriteMessage("Vindi -- Produto não Encontrado", $"ProductID: {pi.id}, SignaturePlanID: {pi.product.id}", MethodBase.GetCurrentMethod());
                                // This return leaves only the lambda for this item, so the next
                                // product item is still processed.
                                return;
                            }

                            // A price update is sent only when the values differ, so a product
                            // whose catalogue price already matches costs no request.
                            if (pi.pricing_schema.price != (decimal)product.Price)
                            {
                                try
                                {
                                    apiClient.ProductItemPriceUpdate(pi.id.ToString(), new ProductItemPriceUpdateRequest((decimal)product.Price));
                                }
                                catch (Exception ex)
                                {
                                    logger.WriteMessage($"Vindi -- Erro ao atualizar preço -- ProductID: {pi.id}, SignaturePlanID: {pi.product.id}", ex.Message, MethodBase.GetCurrentMethod());
                                }
                            }
                        });
                    }

                });

                // Waits 5000 ms between pages, so a run of n pages takes at least 5 × (n − 1)
                // seconds of pauses before the empty page ends the loop.
                Thread.Sleep(5000);

                request.page += 1;
                response = apiClient.SubscriptionList(request);
            }
        }
        
        /// <summary>
        /// Issues a voucher for a subscription. Ids of zero or less, subscriptions without product
        /// items, and subscriptions whose first item is not the fixed product checked below return
        /// null. Otherwise the data layer returns a voucher for the subscription's id, validity
        /// window, customer and payment method, and a status email is sent. A failed fetch throws
        /// with the gateway message.
        /// </summary>
        public UpStoreVoucher GetSubscriptionUpStoreVoucher(int signatureId)
        {
            // código de assinatura, não é possível gerar as chaves
            if (signatureId <= 0)
            {
                return null;
            }

            SubscriptionResponse response = this.apiClient.SubscriptionGet(signatureId);

            if (response == null || response.subscription == null || response.subscription.id == null || response.hasErrors)
            {
                throw new Exception(response.getErrorMessage);
            }

            Subscription subscription = response.subscription;

            // plano não associado, não é um plano válido para a emissão de vouchers
            if (subscription.product_items == null || subscription.product_items.Any() == false)
            {
                return null;
            }

            // certificado
            if (subscription.product_items[0]?.product?.id != 1090309)
            {
                return null;
            }

            // The company label combines the customer name with its gateway id, for example "Acme
            // (COD.VINDI: 42)". The same label is used in the voucher request and in the email.
            string company = $"{subscription.customer.name} (COD.VINDI: {subscription.customer.id})";

            // TryParse leaves MinValue on failure. Validity then falls back to now, and expiry
            // below falls back to now plus one year.
            DateTime.TryParse(subscription.created_at, out DateTime voucherValidity);

            if (voucherValidity == DateTime.MinValue)
            {
                voucherValidity = installAttributes.GetNow();
            }

            DateTime.TryParse(subscription.current_period.end_at, out DateTime voucherExpire);

            if (voucherExpire == DateTime.MinValue)
            {
                voucherExpire = installAttributes.GetNow().AddYears(1);
            }

            UpStoreDataAccess dataAccess = new UpStoreDataAccess(this.installAttributes, this.logger);

            UpStoreVoucher newVoucher = dataAccess.UpStoreVoucherGet(subscription.id.Value, voucherValidity, voucherExpire, company, subscription.customer.email, subscription.payment_method.code);

            // The email goes out for every voucher outcome, including a null voucher, and reports
            // which one happened.
            this.UpStoreVoucherUnavailableEmail(company, subscription.customer.email, newVoucher);

            return newVoucher;
        }

        /// <summary>
        /// Sends the voucher status email. The subject reflects one of three outcomes: no order
        /// (null voucher or OrderID 0), an order without a voucher code, or success. The body
        /// template's placeholders are replaced, with "--" for missing values. The recipients are
        /// fixed in code and added to the app-settings mail configuration. Any exception is logged
        /// and not rethrown, so the voucher already returned by the caller is unaffected.
        /// </summary>
        private void UpStoreVoucherUnavailableEmail(string company, string email, UpStoreVoucher voucher)
        {
            try
            {
                string subject = "";

                if (voucher == null || voucher.OrderID == 0)
                {
                    subject = "Problemas ao Criar Pedido!";
                }
                else if (string.IsNullOrEmpty(voucher?.Voucher))
                {
                    subject = "Voucher indisponível para alocação!";
                }
                else
                {
                    subject = "Voucher alocado com sucesso!";
                }

                string body = @"
                    **[Subject]**

                    Olá,
                    Segue relato da venda externa de Certificado Digital:

                    - **Empresa:** [Name]
                    - **Email:** [Email]
                    - **Pedido Interno:** [OrderID]
                    - **Assinatura Vindi:** [SignatureID]
                    - **Voucher:** [Voucher]

                    Favor, contactar o contratante quando o voucher não for alocado com sucesso.

                    Obrigado,
                    TI RalsaZo";

                body = body.Replace("[Subject]", subject.ToUpper());
                body = body.Replace("[Name]", string.IsNullOrEmpty(company) ? "--" : company);
                body = body.Replace("[Email]", string.IsNullOrEmpty(email.Trim().ToLower()) ? "--" : email.Trim().ToLower());
                body = body.Replace("[OrderID]", (voucher == null || voucher.OrderID == 0) ? "--" : voucher.OrderID.ToString());
                body = body.Replace("[SignatureID]", (voucher == null || voucher.SignatureID == 0) ? "--" : voucher.SignatureID.ToString());
                body = body.Replace("[Voucher]", string.IsNullOrEmpty(voucher?.Voucher) ? "--" : voucher.Voucher);

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();

                emailConfig.ToAddressList.Add(new MailAddress("financeiro@company.example", "Financeiro"));
                emailConfig.ToAddressList.Add(new MailAddress("backend@company.example", "TI"));

                Application.SendEmail(this.logger, emailConfig, $"Certificado Digital | {subject}", body, false);
            }
            catch (Exception ex)
            {
                this.logger.WriteError(ex, "VindiBusiness -- erro no metodo UpStoreVoucherUnavailableEmail()");
            }
        }

        /// <summary>
        /// Adds each listed subscriber's phone to the matching gateway customer, following
        /// signature -&gt; subscription -&gt; customer. The phone is added as "mobile" only when no
        /// existing phone matches after reducing both to digits, so "(12) 3456-7890" matches a
        /// stored "1234567890". The customer update is sent whether or not a phone was added. A
        /// failure for one subscriber is logged and the loop continues with the next.
        /// </summary>
        public void UpdateSubscribersPhone()
        {
            List<UpStoreSubscriberPhone> phoneList = new UpStoreDataAccess(this.installAttributes, this.logger).UpStoreSubscriberPhoneList();

            if (phoneList == null || !phoneList.Any())
            {
                return;
            }

            foreach (UpStoreSubscriberPhone subscriber in phoneList)
            {
                try
                {
                    var subscriptionResponse = this.apiClient.SubscriptionGet(subscriber.SignatureID);

                    // A missing subscription, a gateway error or a subscription without a customer
                    // id skips this subscriber without logging.
                    if (subscriptionResponse == null || subscriptionResponse.subscription == null || subscriptionResponse.hasErrors || subscriptionResponse.subscription.customer == null || subscriptionResponse.subscription.customer.id.HasValue == false)
                    {
                        continue;
                    }

                    var customerResponse = this.apiClient.CustomerGet(subscriptionResponse.subscription.customer.id.Value);

                    if (customerResponse == null || customerResponse.customer == null || customerResponse.hasErrors)
                    {
                        continue;
                    }

                    // A customer without a phone list gets an empty list, so the match check and
                    // Add below work in every case.
                    if (customerResponse.customer.phones == null)
                    {
                        customerResponse.customer.phones = new List<Phone>();
                    }

                    bool phoneExist = customerResponse.customer.phones.Any(p => p.number.GetNumericCharacters() == (subscriber.Phone.GetNumericCharacters()));

                    if (!phoneExist)
                    {
                        customerResponse.customer.phones.Add(new Phone { number = subscriber.Phone, phone_type = "mobile" });
                    }

                    this.apiClient.CustomerUpdate(customerResponse.customer);
                }
                catch (Exception ex)
                {
                    this.logger.WriteError(ex, "VindiBusiness -- erro no metodo UpdateSubscribersPhone()");
                }
            }
        }
    }
}
