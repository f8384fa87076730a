/*
 * Builds Pagar.me requests from UpStore orders and payment details, sends them through the PagarMe
 * library and copies the gateway's ids, statuses, card data and boleto data back onto
 * UpStorePaymentTransaction records. CreateTransaction handles one-off card and bank-invoice
 * charges, and CreateUpStoreTransaction wraps it into a result object. CreateSignature and
 * UpdateSignature handle recurring charges, using the private finders for plans, subscriptions and
 * stored cards. Refunds, cancellations and gateway postbacks update existing records. The
 * constructor writes the API and encryption keys into PagarMeService's static defaults, so every
 * later library call in the process uses the pair set by the most recent constructor. Most methods
 * share one error shape: gateway errors are concatenated into an InvalidOperationException, and
 * any other exception is logged with the elapsed time and rethrown wrapped.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.PagarMe;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using PagarMe;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using ApplicationEnvironment = RalsaZo.Utils.Application;

namespace RalsaZo.Business.Partners.PaymentGateway
{
    /// <summary>
    /// Per instance it holds only the install context and the logger. No gateway object is cached
    /// between calls, so each method fetches from the default service what it needs.
    /// </summary>
    public class PagarMeBusiness
    {
        /// <summary>
        /// Supplies ClientId, which goes into customer external ids and into billing, shipping and
        /// item names. Also supplies GetNow, which dates every new local record. ProcessPostback
        /// passes it on to UpStoreDataAccess.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Receives WriteError from the generic catch blocks, and WriteMessage with the serialized
        /// recipients and bank accounts.
        /// </summary>
        private readonly ILogger logger;
        private const int MAX_SERVICE_LOG_LENGTH = 2000000;
        private const string PAGARME_EMAIL_FENNOVIO = "pagarme@shop.example";
        private const string cardIDMUPDEV = "<CARD_ID_DEV>";
        private const string cardIDMUPPROD = "<CARD_ID_PROD>";
        /// <summary>
        /// Read once in the constructor and used only there, to choose the key pair.
        /// </summary>
        private ApplicationEnvironmentEnum environment;

        
        public int? accountID;

        public PagarMeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            // Any environment other than Production falls to the else branch and gets the test
            // keys.
            environment = ApplicationEnvironment.GetEnvironment();

            if(environment == ApplicationEnvironmentEnum.Production)
            {
                // These are static properties of PagarMeService, so constructing another
                // PagarMeBusiness overwrites the keys for every later call in the process, not
                // just for this instance.
                PagarMeService.DefaultApiKey = "<PAGARME_LIVE_API_KEY>";
                PagarMeService.DefaultEncryptionKey = "<PAGARME_LIVE_ENCRYPTION_KEY>";
            }
            else
            {
                PagarMeService.DefaultApiKey = "<PAGARME_TEST_API_KEY>";
                PagarMeService.DefaultEncryptionKey = "<PAGARME_TEST_ENCRYPTION_KEY>";
            }
        }

        #region public

        /// <summary>
        /// Charges a single order. It chooses the gateway method from PaymentMethodID, fills in
        /// customer, billing, optional shipping and items, and saves the transaction. It returns a
        /// new record that has already been appended to order.Payment.Transactions. Only
        /// BankInvoice and CreditCard are accepted; anything else throws before any gateway call.
        /// Payment, User, Address and Items on the order are dereferenced without checks, so a null
        /// there surfaces as the wrapped generic error.
        /// </summary>
        public UpStorePaymentTransaction CreateTransaction(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            // Declared outside the try so that the catch blocks can read the elapsed time. It is
            // started as the first statement inside the try.
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                Transaction transaction = new Transaction();

                // Guarantees the list exists, so the final Add cannot fail on an order that has no
                // transactions yet.
                if (order.Payment.Transactions == null)
                    order.Payment.Transactions = new List<UpStorePaymentTransaction>();

                // The cast only selects a case. An unknown id reaches default and throws, and the
                // generic catch below then logs and wraps that exception.
                switch ((UpStorePaymentMethods)paymentInformation.PaymentMethodID)
                {
                    case UpStorePaymentMethods.BankInvoice:

                        // The chosen method is written onto the order itself before any gateway
                        // call. The order therefore keeps it even when Save fails later.
                        order.Payment.PaymentMethod = UpStorePaymentMethodsEnum.BankInvoice;
                        transaction.PaymentMethod = PaymentMethod.Boleto;

                        break;

                    case UpStorePaymentMethods.CreditCard:

                        //Transacao
                        order.Payment.PaymentMethod = UpStorePaymentMethodsEnum.CreditCard;
                        transaction.PaymentMethod = PaymentMethod.CreditCard;

                        break;

                    default:

                        throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
                }
               
                // The local key is a fresh GUID. The gateway's own id is stored separately in
                // GatewayTransactionID once Save has returned.
                UpStorePaymentTransaction upstoreTransaction = new UpStorePaymentTransaction
                {
                    Transaction = Guid.NewGuid().ToString(),
                    OrderID = order.OrderID,
                    Date = installAttributes.GetNow(),
                    Installments = paymentInformation.Installments,
                    PaymentMethod = paymentInformation.PaymentMethodID
                };

                // Amounts go to the gateway as integer cents, and the cast drops any fraction of a
                // cent. A Total of 19.99 becomes 1999, and 10.005 becomes 1000.
                transaction.Amount = (int)(order.Total * 100);
                // Requests synchronous processing. The code after Save reads Id, DateCreated,
                // Status and the method-specific fields straight from this object.
                transaction.Async = false;
                transaction.PostbackUrl = "";
               
                // ExternalId is the install's ClientId rather than anything about the buyer. Name
                // comes from the card holder field, even for bank invoices.
                transaction.Customer = new Customer
                {
                    ExternalId = installAttributes.ClientId.ToString(),
                    Name = paymentInformation.CreditCardHolder
                };

                // Both document blocks set Type and replace Documents. When a user has both a CNPJ
                // and a CPF, the CPF block runs second and wins, so the customer is sent as an
                // individual with only the CPF.
                if(!string.IsNullOrEmpty(order.User.CNPJ))
                {                    
                    transaction.Customer.Type = CustomerType.LegalEntity;
                    
                    transaction.Customer.Documents = new Document[]
                    {
                        new Document
                        {
                            Type = DocumentType.Cnpj,
                            Number = order.User.CNPJ.GetNumericCharacters()
                        }
                    };
                }

                if (!string.IsNullOrEmpty(order.User.CPF))
                {      
                    transaction.Customer.Type = CustomerType.Individual;
                    
                    transaction.Customer.Documents = new Document[]
                    {
                        new Document
                        {
                            Type = DocumentType.Cpf,
                            Number = order.User.CPF.GetNumericCharacters()
                        }
                    };
                }

                // Country is fixed to Brazil for the customer here and for the billing address
                // below.
                transaction.Customer.Country = "br";
                transaction.Customer.Email = order.User.Email;

                // The array is sent even when it is empty. When a phone is stored, its numeric
                // characters get a +55 prefix and form the only entry.
                List<string> phoneNumberList = new List<string>();
                if(!string.IsNullOrEmpty(order.User.PhoneNumber))
                    phoneNumberList.Add($"+55{ order.User.PhoneNumber.GetNumericCharacters() }");

                transaction.Customer.PhoneNumbers = phoneNumberList.ToArray();

                // Sent as a year-month-day string and left unset when the birthday is unknown.
                if(order.User.BirthDay != null)
                    transaction.Customer.Birthday = order.User.BirthDay.Value.ToString("yyyy-MM-dd");

                // The billing name ties the charge to install and order, so ClientId 12 and
                // OrderID 345 give 12-345.
                transaction.Billing = new Billing
                {
                    Name = $"{installAttributes.ClientId}-{order.OrderID}",
                    Address = new Address
                    {
                        Country = "br",
                        State = order.Address.State,
                        City = order.Address.City,
                        Neighborhood = order.Address.District,
                        Street = order.Address.Street,
                        StreetNumber = order.Address.Number,
                        Zipcode = order.Address.ZipCode.GetNumericCharacters()
                    },
                };

                // Complement is only sent when non-empty, so an empty string never reaches the
                // gateway as a value.
                if (!string.IsNullOrEmpty(order.Address.Complement))                
                    transaction.Billing.Address.Complementary = order.Address.Complement;

                // Shipping is only sent for a priced option. A null option, or a Value of zero or
                // less, leaves Shipping unset.
                if(order.ShippingOption != null && order.ShippingOption.Value > 0)
                {
                    // Fee uses the same truncating cents conversion as Amount. DeliveryDate counts
                    // DeliveryDays forward from DateTime.Now rather than installAttributes.GetNow,
                    // and falls back to one day when DeliveryDays is null. A null DeliveryDays
                    // therefore gives tomorrow's date. This address carries no Country field.
                    transaction.Shipping = new Shipping
                    {
                        Name = $"{installAttributes.ClientId}-{order.OrderID}-SHIP",
                        Fee = (int)(order.ShippingOption.Value * 100),
                        DeliveryDate = DateTime.Now.AddDays(order.ShippingOption.DeliveryDays ?? 1).ToString("yyyy-MM-dd"),
                        Expedited = false,
                        Address = new Address
                        {
                            State = order.Address.State,
                            City = order.Address.City,
                            Neighborhood = order.Address.District,
                            Street = order.Address.Street,
                            StreetNumber = order.Address.Number,
                            Zipcode = order.Address.ZipCode.GetNumericCharacters()
                        }
                    };

                    if (!string.IsNullOrEmpty(order.Address.Complement))                    
                        transaction.Shipping.Address.Complementary = order.Address.Complement;                    
                }
               
                // Each order item becomes one gateway item whose Id joins ClientId, OrderID and
                // OrderItemID with dashes, for example 12-345-6. Signature products are marked not
                // tangible. UnitPrice is truncated to cents like Amount.
                List<Item> ItemList = new List<Item>();
                foreach (UpStoreOrderItem item in order.Items)
                {
                    ItemList.Add(new Item
                    {
                        Id = $"{installAttributes.ClientId}-{order.OrderID}-{item.OrderItemID}",
                        Title = item.Product.Name,
                        Quantity = item.Quantity,
                        Tangible = !item.Product.IsSignature,
                        UnitPrice = (int)(item.UnitValue * 100)
                    });
                }

                transaction.Item = ItemList.ToArray();

                // Switches again on the already-mapped gateway method to add the method-specific
                // fields. Other methods cannot reach this point because the first switch has
                // already thrown.
                switch (transaction.PaymentMethod)
                {
                    case PaymentMethod.CreditCard:

                        // A non-empty CreditdCardHash is used as a stored card id. Only Card.Id is
                        // sent, with no installments and no raw card data.
                        if (!string.IsNullOrEmpty(paymentInformation.CreditdCardHash))
                        {
                            transaction.Card = new Card();
                            transaction.Card.Id = paymentInformation.CreditdCardHash;
                        }
                        else
                        {
                            // Installments are only sent on this raw-card branch. The expiry is
                            // the month and year joined by a slash, so 07 and 27 give 07/27.
                            transaction.Installments = paymentInformation.Installments;
                            transaction.CardHolderName = paymentInformation.CreditCardHolder;
                            transaction.CardCvv = paymentInformation.CreditCardSecurityCode;
                            transaction.CardExpirationDate = $"{paymentInformation.CreditCardExpiryMonth}/{paymentInformation.CreditCardExpiryYear}";
                            transaction.CardNumber = paymentInformation.CreditCardNumber;
                        }
                       
                        break;

                    case PaymentMethod.Boleto:
                         
                        // The gateway charge for a bank invoice is sent as one installment, while
                        // the local record keeps the installment count that was requested.
                        transaction.Installments = 1;

                        transaction.BoletoExpirationDate = paymentInformation.BilletExpirationDate;
                        transaction.BoletoInstructions = paymentInformation.BilletInstructions;

                        break;
                }

                // The only gateway call in this method. A rejection throws PagarMeException here
                // and nothing below runs, so the order gets no new record.
                transaction.Save();

                // Copied from the saved object. DateCreated.Value throws if the gateway left the
                // date null, and that exception ends in the generic catch.
                upstoreTransaction.GatewayTransactionID = transaction.Id.ToString();
                upstoreTransaction.GatewayTransactionDate = transaction.DateCreated.Value;
                // The status is stored as the integer text of the enum. ProcessPostback compares
                // against this same form, and CreateUpStoreTransaction parses it back.
                upstoreTransaction.GatewayTransactionStatusID = ((int)transaction.Status).ToString();
                // Card charges keep the card brand and the gateway's card hash. Bank invoices keep
                // the boleto URL and barcode instead.
                switch (transaction.PaymentMethod)
                {
                    case PaymentMethod.CreditCard:
                        upstoreTransaction.CardBrand = transaction.CardBrand.ToString();
                        upstoreTransaction.CreditdCardHash = transaction.CardHash;
                        break;

                    case PaymentMethod.Boleto:
                        upstoreTransaction.PaymentLink = transaction.BoletoUrl;
                        upstoreTransaction.PaymentBarcode = transaction.BoletoBarcode;
                        break;
                }

                // Appended only after every step has succeeded, so a failed charge never leaves a
                // partial record on the order.
                order.Payment.Transactions.Add(upstoreTransaction);

                stopWatch.Stop();

                return upstoreTransaction;
            }
            catch (PagarMeException ex)
            {
                // Joins every gateway error message with no separator, so two errors give Error
                // Pagar.me: AError Pagar.me: B. This path rethrows without logging anything.
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                // The following catch does not see this throw, because catch clauses of one try do
                // not catch each other's exceptions.
                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                // Breaks into the debugger only when one is attached; otherwise execution simply
                // continues.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                // Logs the original exception with the time spent so far. This covers the method's
                // own deliberate throws too, such as the unsupported payment method.
                this.logger.WriteError(ex, "Pagar.me CreateTransaction", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                // The caller sees a fixed integration prefix followed by the inner message. The
                // original exception is kept as InnerException.
                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Refunds a stored transaction at the gateway and marks the record as refunded. The amount
        /// is passed through exactly as given. The bank account is required only for bank invoices,
        /// whose refund is paid into that account. The record's status fields change only after
        /// Refund returns without throwing.
        /// </summary>
        public void CancelTransaction(UpStorePaymentTransaction transaction, int? amount, BankAccount ba)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                Transaction cancel = new Transaction();
                cancel.Id = transaction.Transaction;

                // The refund path is chosen from the record's stored PaymentMethod id, using the
                // same enum as at creation time.
                switch ((UpStorePaymentMethods)transaction.PaymentMethod)
                {
                    case UpStorePaymentMethods.BankInvoice:

                        // Checked before any gateway call. The throw lands in the generic catch,
                        // so it is logged and wrapped.
                        if (ba == null)
                        {
                            throw new Exception("É necessario informar os dados bancarios para extorno de boletos");
                        }
                        
                        cancel.Refund(ba, amount, true);

                        break;

                    case UpStorePaymentMethods.CreditCard:

                        cancel.Refund(amount, true);

                        break;

                    default:

                        throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
                }

                // Both fields are set from the Refunded constant rather than from any gateway
                // reply. GetUpStoreTransactionStatus maps Refunded to Canceled.
                transaction.GatewayTransactionStatusID = ((int)TransactionStatus.Refunded).ToString();
                transaction.Status = GetUpStoreTransactionStatus(TransactionStatus.Refunded);

            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me CancelTransaction", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Starts a subscription for an order, using the plan of its first item and the same
        /// customer data as CreateTransaction plus two copies of the address. Payment uses either a
        /// stored card or raw card data. On success a new record is appended to
        /// order.Payment.Transactions. It carries the plan, subscription id, status and current
        /// period, plus the first charge when the gateway returns one. Nothing is returned.
        /// </summary>
        public void CreateSignature(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                Subscription subscription = new Subscription();

                // Same mapping as in CreateTransaction. Here the payment method is decided before
                // the transaction list is created.
                switch ((UpStorePaymentMethods)paymentInformation.PaymentMethodID)
                {
                    case UpStorePaymentMethods.BankInvoice:

                        order.Payment.PaymentMethod = UpStorePaymentMethodsEnum.BankInvoice;
                        subscription.PaymentMethod = PaymentMethod.Boleto;

                        break;

                    case UpStorePaymentMethods.CreditCard:

                        //Transacao
                        order.Payment.PaymentMethod = UpStorePaymentMethodsEnum.CreditCard;
                        subscription.PaymentMethod = PaymentMethod.CreditCard;

                        break;

                    default:

                        throw new Exception("Tipo de pagamento não habilitado ou inativo neste gateway para esta conta");
                }

                if (order.Payment.Transactions == null)
                    order.Payment.Transactions = new List<UpStorePaymentTransaction>();

                UpStorePaymentTransaction upstoreTransaction = new UpStorePaymentTransaction
                {
                    Transaction = Guid.NewGuid().ToString(),
                    OrderID = order.OrderID,
                    Date = installAttributes.GetNow(),
                    Installments = paymentInformation.Installments,
                    PaymentMethod = paymentInformation.PaymentMethodID
                };

                // Only the first item's SignaturePlanID is used, and an empty Items list throws
                // here. A failure inside GetPlan is wrapped there and then logged and wrapped
                // again by this method's generic catch. The caller then sees the Erro na
                // integração prefix twice.
                subscription.Plan = GetPlan(order.Items.First().Product.SignaturePlanID.ToString());
                // Covers a Find that returns null instead of throwing.
                if (subscription.Plan == null)
                {
                    throw new Exception("Plano de assinatura não encontrado");
                }

                subscription.PostbackUrl = "";
               
                // Customer data mirrors CreateTransaction: ExternalId from ClientId and Name from
                // the card holder field.
                subscription.Customer = new Customer
                {
                    ExternalId = installAttributes.ClientId.ToString(),
                    Name = paymentInformation.CreditCardHolder
                };

                if (!string.IsNullOrEmpty(order.User.CNPJ))
                {
                    subscription.Customer.Type = CustomerType.LegalEntity;
                    // DocumentNumber is filled alongside Documents. As in CreateTransaction, a CPF
                    // overrides a CNPJ when both exist.
                    subscription.Customer.DocumentNumber = order.User.CNPJ.GetNumericCharacters();
                    subscription.Customer.Documents = new Document[]
                    {
                        new Document
                        {
                            Type = DocumentType.Cnpj,
                            Number = order.User.CNPJ.GetNumericCharacters()
                        }
                    };
                }

                if (!string.IsNullOrEmpty(order.User.CPF))
                {
                    subscription.Customer.Type = CustomerType.Individual;
                    subscription.Customer.DocumentNumber = order.User.CPF.GetNumericCharacters();
                    subscription.Customer.Documents = new Document[]
                    {
                        new Document
                        {
                            Type = DocumentType.Cpf,
                            Number = order.User.CPF.GetNumericCharacters()
                        }
                    };
                }

                subscription.Customer.Country = "br";
                subscription.Customer.Email = order.User.Email;

                List<string> phoneNumberList = new List<string>();
                if (!string.IsNullOrEmpty(order.User.PhoneNumber))
                    phoneNumberList.Add($"+55{order.User.PhoneNumber.GetNumericCharacters()}");

                subscription.Customer.PhoneNumbers = phoneNumberList.ToArray();

                if (order.User.BirthDay.HasValue)                
                    subscription.Customer.Birthday = order.User.BirthDay.Value.ToString("yyyy-MM-dd");

                // Built from the same order address fields as the billing address in
                // CreateTransaction, including the fixed country.
                subscription.Customer.Address = new Address
                {
                    Country = "br",
                    State = order.Address.State,
                    City = order.Address.City,
                    Neighborhood = order.Address.District,
                    Street = order.Address.Street,
                    StreetNumber = order.Address.Number,
                    Zipcode = order.Address.ZipCode.GetNumericCharacters()
                };

                //Necessario duplicar aqui, pelo pagarme. Mesmos dados de Customer.Address
                subscription.Address = new Address
                {
                    Country = "br",
                    State = order.Address.State,
                    City = order.Address.City,
                    Neighborhood = order.Address.District,
                    Street = order.Address.Street,
                    StreetNumber = order.Address.Number,
                    Zipcode = order.Address.ZipCode.GetNumericCharacters()
                };

                // Only credit cards need extra fields. A bank-invoice subscription is sent with no
                // payment details at all.
                switch (subscription.PaymentMethod)
                {
                    case PaymentMethod.CreditCard:

                        if (!string.IsNullOrEmpty(paymentInformation.CreditdCardHash))
                        {
                            // The hash is resolved to a full Card through GetCard so that brand
                            // and last digits can be copied. If that lookup returns null, the next
                            // line throws and ends in the generic catch.
                            subscription.Card = GetCard(paymentInformation.CreditdCardHash);
                            subscription.CardBrand = subscription.Card.Brand;
                            subscription.CardLastDigits = subscription.Card.LastDigits;
                        }
                        else
                        {
                            // Raw card branch. Unlike CreateTransaction, no installments are set
                            // on the subscription.
                            subscription.CardHolderName = paymentInformation.CreditCardHolder;
                            subscription.CardCvv = paymentInformation.CreditCardSecurityCode;
                            subscription.CardExpirationDate = $"{paymentInformation.CreditCardExpiryMonth}/{paymentInformation.CreditCardExpiryYear}";
                            subscription.CardNumber = paymentInformation.CreditCardNumber;
                        }
                            
                        break;
                }

                // One gateway call creates the subscription. Id, Status, Plan and the period
                // bounds are then read from this object.
                subscription.Save();
                
                upstoreTransaction.SignaturePlanID = subscription.Plan.Id;
                upstoreTransaction.GatewaySignatureID = subscription.Id;
                upstoreTransaction.GatewaySignatureStatusID = ((int)subscription.Status).ToString();
                upstoreTransaction.GatewaySignatureCurrentPeriodStart = subscription.CurrentPeriodStart;
                upstoreTransaction.GatewaySignatureCurrentPeriodEnd = subscription.CurrentPeriodEnd;

                // The first charge is copied only when the subscription carries one. Otherwise the
                // gateway transaction fields of the record stay empty.
                if (subscription.CurrentTransaction != null)
                {
                    upstoreTransaction.GatewayTransactionID = subscription.CurrentTransaction.Id.ToString();
                    upstoreTransaction.GatewayTransactionDate = subscription.CurrentTransaction.DateCreated.Value;
                    upstoreTransaction.GatewayTransactionStatusID = ((int)subscription.CurrentTransaction.Status).ToString();

                    switch (subscription.PaymentMethod)
                    {
                        case PaymentMethod.CreditCard:
                            upstoreTransaction.CardBrand = subscription.CurrentTransaction.CardBrand.ToString();
                            upstoreTransaction.CreditdCardHash = subscription.CurrentTransaction.CardHash;
                            break;                       
                    }
                }

                // Appended only after a successful save, as in CreateTransaction.
                order.Payment.Transactions.Add(upstoreTransaction);

                stopWatch.Stop();
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me CreateSignature", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Como subscription.Save() apenas atualiza campos usados no plano, somente alteração de plano e cartao de credito é permitido
        /// </summary>
        /// <param name="signature"></param>
        /// <param name="signaturePlanID"></param>
        public UpStorePaymentTransaction UpdateSignature(UpStorePaymentTransaction signature, string signaturePlanID)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                // The new record copies order, installments and payment method from the old one
                // but gets a fresh GUID and the current date.
                UpStorePaymentTransaction upstoreTransaction = new UpStorePaymentTransaction
                {
                    Transaction = Guid.NewGuid().ToString(),
                    OrderID = signature.OrderID,
                    Date = installAttributes.GetNow(),
                    Installments = signature.Installments,
                    PaymentMethod = signature.PaymentMethod
                };

                // The lookup goes through GetSubscription. Its failures are wrapped there and then
                // logged and wrapped again here.
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                Subscription subscription = GetSubscription(signature.GatewaySignatureID);
                if(subscription == null)
                {
                    throw new Exception("Assinatura não encontrada");
                }               

                // Plain string comparison. The plan is looked up and replaced only when the
                // requested id differs, so passing the current id keeps the plan and skips the
                // lookup.
                if(signature.SignaturePlanID != signaturePlanID)
                {
                    Plan plan = GetPlan(signaturePlanID);
                    if (plan == null)
                    {
                        throw new Exception("Plano não encontrado para atualização");
                    }

                    subscription.Plan = plan;
                }

                // This check runs after the plan lookup, so a subscription not paid by card still
                // costs a plan request before it is rejected.
                if (subscription.PaymentMethod != PaymentMethod.CreditCard)
                {
                    throw new Exception("Tipo de pagamento não permite mudança de assinatura");
                }

                // The card is swapped only when the old record carries a hash. Without one, the
                // card fields stay as they were fetched.
                if (!string.IsNullOrEmpty(signature.CreditdCardHash))
                {
                    subscription.Card = GetCard(signature.CreditdCardHash);
                    subscription.CardBrand = subscription.Card.Brand;
                    subscription.CardLastDigits = subscription.Card.LastDigits;
                }

                // Sends the fetched subscription back, with whatever changes were made above.
                subscription.Save();

                // SignaturePlanID comes from subscription.Plan. That is the new plan when one was
                // set above, otherwise the plan that was fetched with the subscription.
                upstoreTransaction.SignaturePlanID = subscription.Plan.Id;
                upstoreTransaction.GatewaySignatureID = subscription.Id;
                upstoreTransaction.GatewaySignatureStatusID = ((int)subscription.Status).ToString();
                upstoreTransaction.GatewaySignatureCurrentPeriodStart = subscription.CurrentPeriodStart;
                upstoreTransaction.GatewaySignatureCurrentPeriodEnd = subscription.CurrentPeriodEnd;

                // As in CreateSignature, the charge fields are filled only when the subscription
                // carries a current transaction.
                if (subscription.CurrentTransaction != null)
                {
                    upstoreTransaction.GatewayTransactionID = subscription.CurrentTransaction.Id.ToString();
                    upstoreTransaction.GatewayTransactionDate = subscription.CurrentTransaction.DateCreated.Value;
                    upstoreTransaction.GatewayTransactionStatusID = ((int)subscription.CurrentTransaction.Status).ToString();
                    
                    switch (subscription.PaymentMethod)
                    {
                        case PaymentMethod.CreditCard:
                            upstoreTransaction.CardBrand = subscription.CurrentTransaction.CardBrand.ToString();
                            upstoreTransaction.CreditdCardHash = subscription.CurrentTransaction.CardHash;
                            break;                        
                    }
                }

                stopWatch.Stop();
                return upstoreTransaction;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me UpdateSignature", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Fetches one subscription by gateway id through the default service. It does not check
        /// for null, so UpdateSignature and ProcessPostback each do that themselves.
        /// </summary>
        private Subscription GetSubscription(string subscriptionID)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                Subscription subscription = PagarMeService.GetDefaultService().Subscriptions.Find(subscriptionID);

                stopWatch.Stop();
                return subscription;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me GetSubscription", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Looks the subscription up directly instead of through GetSubscription, so a gateway
        /// error is wrapped only once. A null result throws, and is then logged and wrapped by the
        /// generic catch.
        /// </summary>
        public void CancelSubscription(string subscriptionID)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                Subscription subscription = PagarMeService.GetDefaultService().Subscriptions.Find(subscriptionID);
                if(subscription == null)
                {
                    throw new Exception("Assinatura não encontrada para cancelar");
                }

                subscription.Cancel();
                
                stopWatch.Stop();
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me CancelSubscription", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Returns the payables of one gateway transaction found by its numeric id, passing an
        /// empty Payable as a filter with no fields set. There is no try block here, so gateway
        /// exceptions reach the caller unwrapped and unlogged.
        /// </summary>
        public List<Payable> GetPayables(int TransactionGatewayId)
        {
            Transaction transaction = PagarMeService.GetDefaultService().Transactions.Find(TransactionGatewayId.ToString());
            
            var transfers = transaction.Payables.FindAll(new Payable());
            return transfers.ToList();
        }
       
        public List<Payable> GetListPayablesPaid(DateTime startDate, DateTime endDate, int page)
        {      
            var payables = PagarMeService.GetDefaultService().Payables.FindAll(new Payable());
            var list = payables;

            return list.ToList();
        }

        /// <summary>
        /// Handles gateway postbacks for two event kinds. It validates the request, finds the local
        /// record whose GatewayTransactionID equals request.Id, and re-reads the current status
        /// from the gateway. It then sets the record's gateway status text and its UpStore status
        /// on the loaded object. Any other event value falls through the outer switch with no
        /// effect. Validation failures throw InvalidOperationException with the integration prefix
        /// and are not logged here.
        /// </summary>
        public void ProcessPostback(PostbackRequest request)
        {
            if (string.IsNullOrEmpty(request.Event))
                throw new InvalidOperationException($"Erro na integração -- método: { "Pagar.me ProcessPostback" } -- erro: { "Evento do postback não pode ser nulo" }");

            // Both events share the validation and lookup below, and the inner switch then splits
            // them.
            switch (request.Event)
            {
                case "transaction_status_changed":
                case "subscription_status_changed":

                    // Current_Status is only required to be present. The status written later
                    // comes from a fresh gateway read, not from this field.
                    if (string.IsNullOrEmpty(request.Current_Status))
                        throw new InvalidOperationException($"Erro na integração -- método: { "Pagar.me ProcessPostback" } -- erro: { "Status atual não preenchido" }");

                    if (string.IsNullOrEmpty(request.Id))
                        throw new InvalidOperationException($"Erro na integração -- método: { "Pagar.me ProcessPostback" } -- erro: { "ID da transação não pode ser nulo" }");

                    // A data access object is created for each call, from this instance's install
                    // context and logger.
                    UpStoreDataAccess upStoreDataAccess = new UpStoreDataAccess(this.installAttributes, this.logger);
                    // The lookup is by GatewayTransactionID for both event kinds. A subscription
                    // postback therefore matches only a record whose GatewayTransactionID holds
                    // that same id.
                    UpStorePaymentTransaction upStoreTransaction = upStoreDataAccess.UpStorePaymentTransactionGetByGatewayTransactionID(request.Id, UpStorePaymentProvidersEnum.Pagarme);
                    if (upStoreTransaction == null)
                        throw new InvalidOperationException($"Erro na integração -- método: { "Pagar.me ProcessPostback" } -- erro: { "Transação não encontrada" }");
                     
                    switch (request.Event)
                    {
                        case "transaction_status_changed":

                            // GetTransaction throws, rather than returning null, when the id is
                            // unknown.
                            Transaction gatewayTransaction = GetTransaction(request.Id);
                            TransactionStatus transactionStatus = gatewayTransaction.Status;
                            // A repeated postback for an unchanged status returns early. The
                            // stored text is compared with the enum's integer text, the same form
                            // CreateTransaction writes.
                            if (upStoreTransaction.GatewayTransactionStatusID == ((int)transactionStatus).ToString())
                                return;

                            upStoreTransaction.GatewayTransactionStatusID = ((int)transactionStatus).ToString();
                            upStoreTransaction.Status = GetUpStoreTransactionStatus(transactionStatus);
                            break;

                        case "subscription_status_changed":

                            // request.Id is used as the subscription id. GetSubscription can
                            // return null, unlike GetTransaction, hence the check.
                            Subscription gatewaySubscription = GetSubscription(request.Id);
                            if (gatewaySubscription == null)
                                throw new InvalidOperationException($"Erro na integração -- método: { "Pagar.me ProcessPostback" } -- erro: { "Assinatura não encontrada" }");

                            SubscriptionStatus subscriptionStatus = gatewaySubscription.Status;
                            // Same early return as for transactions, this time checked against
                            // GatewaySignatureStatusID.
                            if (upStoreTransaction.GatewaySignatureStatusID == ((int)subscriptionStatus).ToString())
                                return;

                            upStoreTransaction.GatewaySignatureStatusID = ((int)subscriptionStatus).ToString();
                            // Subscription statuses map through
                            // GetUpStoreTransactionFromSignature, so a trialing subscription
                            // counts as paid.
                            upStoreTransaction.Status = GetUpStoreTransactionFromSignature(subscriptionStatus);
                            break;

                    }

                    break;
            }
        }

        #endregion

        #region private

        /// <summary>
        /// Fetches a plan by id. CreateSignature and UpdateSignature check the result for null
        /// themselves.
        /// </summary>
        private Plan GetPlan(string planID)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                Plan plan = PagarMeService.GetDefaultService().Plans.Find(planID);

                stopWatch.Stop();
                return plan;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me GetPlan", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Creates a plan at the gateway and returns it after Save. Convert.ToInt32 on a decimal
        /// rounds half to even instead of truncating as CreateTransaction does. A price of 10.005
        /// gives 1000.5 cents, which rounds to 1000, while 10.015 gives 1001.5, which rounds to
        /// 1002. A price too large for an int throws OverflowException, which the generic catch
        /// logs and wraps. Charges and Installments are passed through, null included.
        /// </summary>
        public Plan CreateSignaturePlan(string signaturePlanName, decimal signaturePlanPrice, int signaturePlanDays, int signaturePlanTrialDays,
            int? signaturePlanCharges, int? signaturePlanInstallments)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                Plan plan = new Plan();
                plan.Name = signaturePlanName;
                plan.Amount = Convert.ToInt32(signaturePlanPrice * 100);
                plan.Days = signaturePlanDays;
                plan.TrialDays = signaturePlanTrialDays;
                plan.Charges = signaturePlanCharges;
                plan.Installments = signaturePlanInstallments;
                plan.Save();

                stopWatch.Stop();
                return plan;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me CreateSignaturePlan", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Sends a Plan holding only the given id, name, trial days and invoice reminder. Amount,
        /// days, charges and installments are never set on this object, so this method cannot
        /// change price or period. Nothing is returned.
        /// </summary>
        public void UpdateSignaturePlan(string signaturePlanID, string signaturePlanName, int signaturePlanTrialDays, int? signaturePlanDaysReminder)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                Plan plan = new Plan();
                plan.Id = signaturePlanID;
                plan.Name = signaturePlanName;
                plan.TrialDays = signaturePlanTrialDays;
                plan.InvoiceReminder = signaturePlanDaysReminder;
                plan.Save();

                stopWatch.Stop();
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me UpdateSignaturePlan", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Gets or creates the bank account first. It then reuses an existing recipient tied to
        /// that account, or saves a new one, so repeated calls with the same bank data do not
        /// create a second recipient. A new recipient transfers daily, with automatic anticipation
        /// enabled and 70 percent of volume anticipatable. A reused recipient keeps whatever
        /// settings it already has.
        /// </summary>
        public Recipient CreateRecipient(string branchNumber, string branchDigit, string accountNumber, string accountDigit, 
            string bankCode, string documentNumber, string legalName)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                BankAccount account = CreateAccount(branchNumber, branchDigit, accountNumber, accountDigit, bankCode, documentNumber, legalName);

                Recipient recipient = new Recipient();
                recipient.BankAccount = account;
                recipient.TransferEnabled = true;
                recipient.TransferInterval = TransferInterval.Daily;
                recipient.AnticipatableVolumePercentage = 70;
                recipient.AutomaticAnticipationEnabled = true;
                  
                // The recipient itself serves as the search filter. Results are then narrowed to
                // the one whose bank account id equals the account just obtained, and
                // FirstOrDefault gives null when none matches.
                Recipient recipientRetrieved = PagarMeService.GetDefaultService().Recipients.FindAll(recipient).Where(x => x.BankAccount.Id == account.Id).FirstOrDefault();
                if (recipientRetrieved == null)
                {
                    recipient.Save();
                }
                else
                {
                    recipient = recipientRetrieved;
                }
                // Logs the serialized recipient, whether saved or reused, as an informational
                // message rather than an error.
                this.logger.WriteMessage("Pagar.me Recipient.Save", JsonHelper.Serialize(recipient), MethodBase.GetCurrentMethod());
                
                stopWatch.Stop();

                return recipient;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;                          
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                    // Also writes each error's parameter name and type to debug output when the
                    // DebugErpDataAccess switch is on. Debug.WriteLineIf only runs in builds that
                    // compile Debug calls.
                    Debug.WriteLineIf(DebugHelper.DebugErpDataAccess, String.Format("Pagar.me Error: {0} - {1} - {2}", erro.Message, erro.ParameterName, erro.Type));
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me Recipient.Save", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Uses the filled account as a search filter and returns the first match. A new account is
        /// saved only when the search finds none.
        /// </summary>
        public BankAccount CreateAccount(string branchNumber, string branchDigit, string accountNumber, string accountDigit,
            string bankCode, string documentNumber, string legalName)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();

                BankAccount account = new BankAccount();
                account.Agencia = branchNumber;
                account.AgenciaDv = branchDigit;
                account.Conta = accountNumber;
                account.ContaDv = accountDigit;
                account.BankCode = bankCode;
                account.DocumentNumber = documentNumber;
                account.LegalName = legalName;

                // When several accounts match, FirstOrDefault takes the first and ignores the
                // rest.
                BankAccount bankAccountRetrieved = PagarMeService.GetDefaultService().BankAccounts.FindAll(account).FirstOrDefault();
                if(bankAccountRetrieved == null)
                {
                    account.Save();
                }
                else
                {
                    account = bankAccountRetrieved;
                }
                // Logs the serialized account, whether found or newly saved, as an informational
                // message.
                this.logger.WriteMessage("Pagar.me BankAccount.Save", JsonHelper.Serialize(account), MethodBase.GetCurrentMethod());

                stopWatch.Stop();

                return account;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                    Debug.WriteLineIf(DebugHelper.DebugErpDataAccess, String.Format("Pagar.me Error: {0} - {1} - {2}", erro.Message, erro.ParameterName, erro.Type));
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me BankAccount.Save", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Criar conta matriz uma unica vez
        /// </summary>
        private void CreateMainAccount()
        {
            BankAccount account = new BankAccount();
            account.Agencia = "0001";
            account.AgenciaDv = "0";
            account.Conta = "00000000";
            account.ContaDv = "0";
            account.BankCode = "033";
            account.DocumentNumber = "00000000000000";
            account.LegalName = "Exemplo Participações LTDA";
            account.Save();

            Recipient recipient = new Recipient();
            recipient.BankAccount = account;
            recipient.TransferEnabled = true;
            recipient.TransferInterval = TransferInterval.Daily;
            recipient.AnticipatableVolumePercentage = 100;
            recipient.AutomaticAnticipationEnabled = true;
            recipient.Save();
        }

        /// <summary>
        /// Fetches a stored card by its id. CreateSignature and UpdateSignature use it to turn a
        /// card hash into brand and last digits.
        /// </summary>
        public Card GetCard(string cardId)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                Card card = PagarMeService.GetDefaultService().Cards.Find(cardId);

                stopWatch.Stop();
                return card;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch(Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me GetCard", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Lists cards using an empty Card as the filter, and materializes the result into a List
        /// before returning.
        /// </summary>
        public List<Card> ListCard()
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                var list = PagarMeService.GetDefaultService().Cards.FindAll(new Card());

                stopWatch.Stop();

                return list.ToList();
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me GetCard", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Saves a new card from raw data and returns the same object after Save.
        /// cardExpirationDate is sent exactly as given.
        /// </summary>
        public Card CreateCard(string cardNumber, string cardHolderName, string cardCvv, string cardExpirationDate)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                Card card = new Card();
                card.Number = cardNumber;
                card.HolderName = cardHolderName;
                card.Cvv = cardCvv;
                card.ExpirationDate = cardExpirationDate;

                card.Save();
                stopWatch.Stop();
                return card;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me CreateCard", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Unlike GetSubscription and GetPlan, this method treats a null Find as an error. The
        /// throw lands in its own generic catch, so it is logged and wrapped, and ProcessPostback's
        /// caller sees the integration prefix.
        /// </summary>
        private Transaction GetTransaction(string transactionID)
        {
            System.Diagnostics.Stopwatch stopWatch = null;

            try
            {
                stopWatch = System.Diagnostics.Stopwatch.StartNew();
                Transaction transaction = PagarMeService.GetDefaultService().Transactions.Find(transactionID);
                if (transaction == null)
                {
                    throw new Exception("Transação não encontrada");
                }       

                stopWatch.Stop();
                return transaction;
            }
            catch (PagarMeException ex)
            {
                string errorMessage = String.Empty;
                foreach (PagarMeErrorDetail erro in ex.Error.Errors)
                {
                    errorMessage += $"Error Pagar.me: {erro.Message}";
                }

                throw new InvalidOperationException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                this.logger.WriteError(ex, "Pagar.me GetTransaction", null, MethodBase.GetCurrentMethod(), time: stopWatch.ElapsedMilliseconds);

                throw new InvalidOperationException(
                    $"Erro na integração -- método: { "Pagar.me" } -- erro: { ex.Message }", ex
                );
            }
        }

        /// <summary>
        /// Paid and Trialing count as paid, PendingPayment and Unpaid as pending, and Canceled and
        /// Ended as canceled. None and any other value fall to Error.
        /// </summary>
        private UpStoreTransactionStatusEnum GetUpStoreTransactionFromSignature(SubscriptionStatus signatureStatus)
        {
            switch (signatureStatus)
            {
                case SubscriptionStatus.Paid:
                case SubscriptionStatus.Trialing:

                    return UpStoreTransactionStatusEnum.Paid;
                
                case SubscriptionStatus.PendingPayment:
                case SubscriptionStatus.Unpaid:

                    return UpStoreTransactionStatusEnum.Pending;

                case SubscriptionStatus.Canceled:
                case SubscriptionStatus.Ended:

                    return UpStoreTransactionStatusEnum.Canceled;

                default:

                    return UpStoreTransactionStatusEnum.Error;
            }
        }
        
        /// <summary>
        /// None, Processing, WaitingPayment and PendingReview count as pending, and Authorized
        /// already counts as paid. PendingRefund becomes Chargeback. Chargedback itself, Refused
        /// and Refunded all become Canceled, and any other value becomes Error.
        /// </summary>
        private UpStoreTransactionStatusEnum GetUpStoreTransactionStatus(TransactionStatus transactionStatus)
        {
            switch (transactionStatus)
            {
                case TransactionStatus.None:                
                case TransactionStatus.Processing:
                case TransactionStatus.WaitingPayment:
                case TransactionStatus.PendingReview:
                    
                    return UpStoreTransactionStatusEnum.Pending;

                case TransactionStatus.Paid:
                case TransactionStatus.Authorized:

                    return UpStoreTransactionStatusEnum.Paid;

                case TransactionStatus.PendingRefund:
                    return UpStoreTransactionStatusEnum.Chargeback;

                case TransactionStatus.Refused:                
                case TransactionStatus.Chargedback:
                case TransactionStatus.Refunded:
                    
                    return UpStoreTransactionStatusEnum.Canceled;
                
                default:

                    return UpStoreTransactionStatusEnum.Error;
            }
        }

        /// <summary>
        /// Matches lowercase names exactly and case-sensitively. Any value other than paid,
        /// trialing, unpaid or pending_payment falls to Canceled, including null or empty input.
        /// </summary>
        private UpStoreOrderStatusEnum ConvertSignatureStatusToUpStoreOrderStatus(string signatureStatus)
        {
            switch (signatureStatus)
            {
                case "paid":
                case "trialing":

                    return UpStoreOrderStatusEnum.Approved;

                case "unpaid":
                case "pending_payment":

                    return UpStoreOrderStatusEnum.WaitingPayment;

                default:

                    return UpStoreOrderStatusEnum.Canceled;
            }
        }

        private UpStoreTransactionStatusEnum ConvertSignatureStatusToUpStoreTransactionStatus(string signatureStatus)
        {
            switch (signatureStatus)
            {
                case "paid":
                case "trialing":

                    return UpStoreTransactionStatusEnum.Paid;

                case "unpaid":
                case "pending_payment":

                    return UpStoreTransactionStatusEnum.Pending;

                case "canceled":
                case "ended":
                    return UpStoreTransactionStatusEnum.Canceled;

                default:

                    return UpStoreTransactionStatusEnum.Error;
            }
        }

        /// <summary>
        /// Takes the status as the integer stored in GatewayTransactionStatusID. Paid and
        /// Authorized approve the order, and the four waiting states keep it waiting for payment.
        /// Every other code, refusals and refunds included, cancels it.
        /// </summary>
        private UpStoreOrderStatusEnum ConvertTransactionStatusToUpStoreOrderStatus(int transactionStatus)
        {
            switch (transactionStatus)
            {
                case (int)TransactionStatus.Paid:
                case (int)TransactionStatus.Authorized:

                    return UpStoreOrderStatusEnum.Approved;

                case (int)TransactionStatus.WaitingPayment:
                case (int)TransactionStatus.PendingReview:
                case (int)TransactionStatus.None:
                case (int)TransactionStatus.Processing:

                    return UpStoreOrderStatusEnum.WaitingPayment;

                default:

                    return UpStoreOrderStatusEnum.Canceled;
            }
        }

        private UpStoreTransactionStatusEnum ConvertTransactionStatusToUpStoreTransactionStatus(int transactionStatus)
        {
            switch (transactionStatus)
            {
                case (int)TransactionStatus.None:
                case (int)TransactionStatus.Processing:
                case (int)TransactionStatus.WaitingPayment:
                case (int)TransactionStatus.PendingReview:
                    
                    return UpStoreTransactionStatusEnum.Pending;

                case (int)TransactionStatus.Paid:
                case (int)TransactionStatus.Authorized:

                    return UpStoreTransactionStatusEnum.Paid;

                case (int)TransactionStatus.PendingRefund:
                    return UpStoreTransactionStatusEnum.Chargeback;

                case (int)TransactionStatus.Refused:
                case (int)TransactionStatus.Chargedback:
                case (int)TransactionStatus.Refunded:

                    return UpStoreTransactionStatusEnum.Canceled;

                default:

                    return UpStoreTransactionStatusEnum.Error;
            }
        }

        /// <summary>
        /// Maps the raw PaymentMethodID 1 to bank invoice and 2 to credit card. Any other id throws
        /// ArgumentException.
        /// </summary>
        private UpStorePaymentMethodsEnum GetPaymentMethod(UpStorePaymentInformation payment)
        {
            if (payment.PaymentMethodID == 1)
            {
                return UpStorePaymentMethodsEnum.BankInvoice;
            }
            else if (payment.PaymentMethodID == 2)
            {
                return UpStorePaymentMethodsEnum.CreditCard;
            }
            else
            {
                throw new ArgumentException("PaymentMethodID", "Forma de pagamento informada nao e suportada pelo provedor de pagamento!");
            }
        }

        private TransactionStatus GetTransactionStatusByName(string status)
        {
            //https://docs.pagar.me/docs/status-das-transacoes
            switch (status.ToUpper())
            {
                case "NONE":
                    return TransactionStatus.None;

                case "CHARGEDBACK":
                    return TransactionStatus.Chargedback;

                case "REFUSED":
                    return TransactionStatus.Refused;

                case "AUTHORIZED":
                    return TransactionStatus.Authorized;

                case "WAITINGPAYMENT":
                case "WAITING_PAYMENT":
                    return TransactionStatus.WaitingPayment;

                case "PAID":
                    return TransactionStatus.Paid;

                case "PENDING_REFUND":
                case "PENDINGREFUND":
                    return TransactionStatus.PendingRefund;

                case "REFUNDED":
                    return TransactionStatus.Refunded;

                case "PROCESSING":
                    return TransactionStatus.Processing;

                case "PENDING_REVIEW":
                case "PENDINGREVIEW":
                    return TransactionStatus.PendingReview;

                default:
                    return TransactionStatus.None;
            }
        }

        private SubscriptionStatus GetSignatureStatusByName(string status)
        {
            //https://docs.pagar.me/docs/status-do-plano-de-cobranca
            switch (status.ToUpper())
            {
                case "NONE":
                    return SubscriptionStatus.None;

                case "TRIALING":
                    return SubscriptionStatus.Trialing;

                case "PAID":
                    return SubscriptionStatus.Paid;

                case "PENDINGPAYMENT":
                    return SubscriptionStatus.PendingPayment;

                case "UNPAID":
                    return SubscriptionStatus.Unpaid;

                case "CANCELED":
                    return SubscriptionStatus.Canceled;

                case "ENDED":
                    return SubscriptionStatus.Ended;

                default:
                    return SubscriptionStatus.None;
            }
        }

        /// <summary>
        /// Runs CreateTransaction and turns its record into an UpStoreTransactionResult. Every
        /// exception raised inside the try, including the wrapped ones from CreateTransaction,
        /// becomes a result with Error status instead of propagating.
        /// </summary>
        public UpStoreTransactionResult CreateUpStoreTransaction(UpStoreOrder order, UpStorePaymentInformation paymentInformation)
        {
            //Criar transação
            try
            {
                UpStorePaymentTransaction payment = CreateTransaction(order, paymentInformation);

                // GetPaymentMethod is evaluated inside the try, so an id it rejects also ends in
                // the error result below.
                UpStoreTransactionResult transactionResult = new UpStoreTransactionResult
                {
                    OrderID = order.OrderID,
                    PaymentProvider = UpStorePaymentProvidersEnum.PayFaster,
                    PaymentMethod = this.GetPaymentMethod(paymentInformation)
                };

                if (order.IsSignature)
                {
                    transactionResult.SignatureID = int.Parse(payment.GatewaySignatureID);
                    transactionResult.SignatureStatus = payment.GatewaySignatureStatusID;
                    transactionResult.SignatureExpire = payment.GatewaySignatureCurrentPeriodEnd;
                    transactionResult.OrderStatus = ConvertSignatureStatusToUpStoreOrderStatus(transactionResult.SignatureStatus);
                    transactionResult.Status = payment.Status;
                    transactionResult.PaymentLink = string.Empty;
                    transactionResult.Installments = 0;
                }
                else
                {
                    // A charge without a gateway id is rejected. This throw also ends in the catch
                    // below and becomes an error result.
                    if(string.IsNullOrEmpty(payment.GatewayTransactionID))
                    {
                        throw new Exception("Transação inválida");
                    }

                    // The stored status text is parsed back to the integer written from
                    // transaction.Status after Save, then mapped to an order status.
                    transactionResult.OrderStatus = ConvertTransactionStatusToUpStoreOrderStatus(int.Parse(payment.GatewayTransactionStatusID));
                    transactionResult.TransactionID = payment.GatewayTransactionID;
                    transactionResult.Status = payment.Status;
                    // For bank invoices this is the boleto URL. For card charges CreateTransaction
                    // leaves it null, and it becomes an empty string here.
                    transactionResult.PaymentLink = payment.PaymentLink ?? string.Empty;
                    transactionResult.Installments = paymentInformation.Installments;
                    // The result carries just this one record, which CreateTransaction has already
                    // appended to order.Payment.Transactions.
                    transactionResult.Transactions = new List<UpStorePaymentTransaction>() { payment };
                }

                return transactionResult;
            }
            catch (Exception ex)
            {
                // The order id is kept so the caller can tell which order failed. The message is
                // prefixed with a fixed text, and all other fields stay at their defaults.
                UpStoreTransactionResult transactionResult = new UpStoreTransactionResult
                {
                    OrderID = order.OrderID,
                    ErrorMessage = $"Erro ao enviar transação para PayFaster: {ex.Message}",                    
                    Status = UpStoreTransactionStatusEnum.Error
                };

                return transactionResult;
            }
        }

        /// <summary>
        /// Cancels the subscription for signature orders. Otherwise it refunds the single
        /// transaction with no amount and no bank account. For a bank-invoice transaction,
        /// CancelTransaction then throws its bank-data exception, logged and wrapped. Nothing is
        /// caught here, so every wrapped exception reaches the caller.
        /// </summary>
        public void CancelUpStoreTransacion(UpStoreOrder order, UpStorePaymentTransaction transaction)
        {
            if (order.IsSignature)
            {
                this.CancelSubscription(transaction.GatewaySignatureID);
            }
            else
            {
                this.CancelTransaction(transaction, null, null);
            }
        }

        #endregion
    }    
}
