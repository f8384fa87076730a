/*
 * Connects the ERP to the Mercado Pago API for QR-code payments. It saves the account's access
 * token, derives the user ID from it and keeps a matching payment type switched on or off. It
 * creates payment preferences for POS coupons and sale order installments and stores each one as a
 * partner transaction. Cancelling expires the preference, refunds approved or authorized payments
 * and then cancels the local transaction. The cached mercadoPagoAccount field is loaded in the
 * constructor and is shared by every call: its token and user ID build the URLs, and
 * GetMercadoPagoClient adds the token to each request. Every HTTP call goes through Request,
 * request bodies are JSON built by string formatting, and the Parse methods read the replies field
 * by field with JToken.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Business.Financial;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using RalsaZo.Utils;
using RestSharp;
using RalsaZo.Library;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Sale;
using RalsaZo.Models.Configuration;
using RalsaZo.Business.Configuration;
using System.Reflection;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using RalsaZo.Models.Financial;
using System.Net.Http;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Partners
{
    public class MercadoPagoBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Cached account that every request reads. GetAccount goes to storage only while this is
        /// null, so once it is loaded the same instance is used for the life of the object, and
        /// SaveAccount changes it in place.
        /// </summary>
        private MercadoPagoAccount mercadoPagoAccount = null;

        private string ApplicationID;
        private string ApplicationClientID;
        private string ApplicationClientSecret;

        private const string RedirectURL = "https://thirdparty.example/3thpart.html";

        private readonly PartnersBusiness partnersBusiness;
        private readonly PartnerTransactionBusiness partnerTransactionBusiness;
        private readonly string _logMessage = "Integração Mercado Pago";

        public MercadoPagoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            // Each credential is read from a "MercadoLivre:" configuration key, with the second
            // argument as the fallback value.
            this.ApplicationID = RalsaZo.Library.Configuration.GetString("MercadoLivre:ApplicationID", "YOUR_APPLICATION_ID", true);
            this.ApplicationClientID = RalsaZo.Library.Configuration.GetString("MercadoLivre:ApplicationClientID", "YOUR_CLIENT_ID", true);
            this.ApplicationClientSecret = RalsaZo.Library.Configuration.GetString("MercadoLivre:ApplicationClientSecret", "YOUR_CLIENT_SECRET", true);

            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);

            // Loading here lets calls made before any SaveAccount use the stored token. With
            // nothing stored the field stays null, and GetMercadoPagoClient then sends no
            // access_token parameter.
            this.mercadoPagoAccount = this.GetAccount();
        }

        public MercadoPagoAccount SaveAccount(MercadoPagoAccount mercadoPagoAccount)
        {
            // Captured before the first-save branch forces IsActive to true. A first save
            // therefore always counts as an activation request, and later saves follow the
            // caller's flag.
            bool activationRequested = this.mercadoPagoAccount == null || mercadoPagoAccount.IsActive;
            try
            {
                if (this.mercadoPagoAccount == null)
                {
                    // On a first save the argument object itself becomes the cache, so the writes
                    // below through this.mercadoPagoAccount change the caller's object too.
                    this.mercadoPagoAccount = mercadoPagoAccount;
                    mercadoPagoAccount.IsActive = true; ;
                }

                if (mercadoPagoAccount.IsActive)
                {
                    // An empty token throws into the catch below. The catch marks the account
                    // inactive, and the error is raised again only after the inactive state has
                    // been persisted.
                    if (string.IsNullOrEmpty(mercadoPagoAccount.AccessToken))
                    {
                        throw new InvalidOperationException("AccessToken informados para acesso inválido.");
                    }

                    this.mercadoPagoAccount.AccessToken = mercadoPagoAccount.AccessToken;

                    string[] accessToken = mercadoPagoAccount.AccessToken.Split('-');

                    // The user ID is the text after the last '-' in the token. For example,
                    // "APP-11-22-987" gives "987", and a token with no '-' is used whole. A token
                    // ending in '-' gives an empty ID and is rejected.
                    this.mercadoPagoAccount.MercadoPagoUserID = mercadoPagoAccount.AccessToken.Split('-').LastOrDefault();

                    if (string.IsNullOrEmpty(this.mercadoPagoAccount.MercadoPagoUserID))
                    {
                        throw new InvalidOperationException("AccessToken informados para acesso inválido.");
                    }

                    // The payment type is activated and saved before the login check. If Auth then
                    // fails, the catch clears IsActive and the deactivation step below switches
                    // the type off again.
                    var paymentType = this.ActivatePaymentType();
                    this.mercadoPagoAccount.PaymentTypeID = paymentType.PaymentTypeID;

                    // REAL LOGIN
                    this.Auth();

                    this.mercadoPagoAccount.IsActive = true;
                }
                else
                {
                    this.mercadoPagoAccount.IsActive = false;
                    this.mercadoPagoAccount.AccessToken = mercadoPagoAccount.AccessToken;
                }
            }
            catch (Exception ex)
            {
                this.mercadoPagoAccount.IsActive = false;
            }

            // Runs both for an explicit deactivation and for a failed activation.
            if (!this.mercadoPagoAccount.IsActive)
            {
                this.DeactivatePaymentType();
            }
            var partnerBusiness = new PartnersBusiness(installAttributes, logger);
            // The account is persisted whatever the outcome, so a failed activation is stored as
            // inactive rather than left in its earlier state.
            partnerBusiness.CompanyPartnerConfigSave(PartnersEnum.MercadoPago, this.mercadoPagoAccount.Serialize(true, false, false), null, true);

            // The flag captured on entry is the caller's request and the cached flag is the outcome. A
            // mismatch means activation failed after the inactive state was already persisted.
            if (activationRequested && !this.mercadoPagoAccount.IsActive)
            {
                throw new InvalidOperationException("AccessToken informados para acesso inválido.");
            }

            // Returns the cached instance, which after a first save is the same object the caller
            // passed in.
            return this.mercadoPagoAccount;
        }

        /// <summary>
        /// Checks the cached token by calling the identification_types endpoint with it as a bearer
        /// token. The response body is ignored, and only success matters. This needs a non-null
        /// cached account.
        /// </summary>
        public void Auth()
        {
            try
            {
                var client = new RestClient("https://api.mercadopago.com/v1/identification_types");
                client.AddDefaultHeader("Content-Type", "application/json");
                client.AddDefaultHeader("Accept", "application/json");
                client.AddDefaultHeader("Authorization", $"Bearer {mercadoPagoAccount.AccessToken}");
                var request = new RestRequest("", Method.Get);
                var response = client.Execute(request);
                if (!response.IsSuccessful)
                {
                    throw new InvalidOperationException("AccessToken informados para acesso inválido.");
                }
            }
            catch (Exception ex)
            {
                string exMessage = "Falha ao executar login - [" + ex.Message + "]";
                this.logger.WriteError(ex, _logMessage, exMessage, MethodBase.GetCurrentMethod());
                throw new Exception(exMessage);
            }
        }

        /// <summary>
        /// Returns null when nothing is stored. In that case the field stays null, and storage is
        /// read again on the next call.
        /// </summary>
        public MercadoPagoAccount GetAccount()
        {
            if (this.mercadoPagoAccount == null)
            {
                // retorna a Configurações do Mercado Pago cadastradas cas Configurações salvas
                var mercadoPagoConfig = this.partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.MercadoPago);
                if (mercadoPagoConfig != null && !string.IsNullOrEmpty(mercadoPagoConfig.ConfigJson))
                {
                    mercadoPagoAccount = mercadoPagoConfig.ConfigJson.Deserialize<MercadoPagoAccount>();
                }
            }
            return mercadoPagoAccount;
        }

        /// <summary>
        /// Deletes the stored config and switches the payment type off. The cached field is not
        /// cleared, so this instance keeps its loaded account until it is discarded.
        /// </summary>
        public void DisableAccount()
        {
            this.partnersBusiness.CompanyPartnerConfigDelete(PartnersEnum.MercadoPago);
            this.DeactivatePaymentType();
        }


        /// <summary>
        /// EcfAlias "FENNOVIO-MRCDPG" is the key GetPaymentType searches for, so it must stay identical
        /// in both places.
        /// </summary>
        private PaymentType CreatePaymentType()
        {
            // The new type is marked pre-defined and online, is linked to the Mercado Pago
            // partner, and starts with no conditions until the QR condition below is added.
            var paymentType = new PaymentType()
            {
                IsPdv = true,
                Name = "MERCADO PAGO",
                Order = 999,
                IsPreDefined = true,
                EcfAlias = "FENNOVIO-MRCDPG",
                Code = "99",
                IsOnline = true,
                PartnerID = PartnersEnum.MercadoPago,
                PaymentConditions = new List<PaymentCondition>()
            };


            // A single sale-only condition with one installment. Both the first-installment
            // interval and the receive delay are 5 days.
            var paymentCondition = new PaymentCondition
            {
                Name = "(QR Code)",
                IsActiveSale = true,
                IsCashCondition = false,
                IsPreDefined = true,
                IsActivePurchase = false,
                InstallmentsQuantity = 1,
                IntervalFirstDay = 5,
                ReceiveDays = 5
            };
            paymentType.PaymentConditions.Add(paymentCondition);
            return paymentType;
        }

        private PaymentType GetPaymentType()
        {
            // Lists every payment type again on each call, so a type saved by ActivatePaymentType
            // is found by the next lookup.
            var paymentTypeList = new PaymentTypeBusiness(installAttributes, logger).ListAll();
            // The first payment type with this alias is treated as the Mercado Pago one. A type
            // with a null EcfAlias simply does not match.
            return paymentTypeList.Where(currentPaymentType => "FENNOVIO-MRCDPG".Equals(currentPaymentType.EcfAlias)).FirstOrDefault();
        }

        /// <summary>
        /// Reuses the type found by alias and creates one only when none matches, so repeated
        /// activations do not add duplicates. The saved type that is returned gives SaveAccount its
        /// PaymentTypeID.
        /// </summary>
        private PaymentType ActivatePaymentType()
        {
            var paymentType = this.GetPaymentType();
            if (paymentType == null)
            {
                paymentType = this.CreatePaymentType();
            }

            paymentType.Active = true;
            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        /// <summary>
        /// Returns null without saving anything when no Mercado Pago type exists yet, for example
        /// when the account was never activated.
        /// </summary>
        private PaymentType DeactivatePaymentType()
        {
            var paymentType = this.GetPaymentType();
            if (paymentType == null)
            {
                return null;
            }

            paymentType.Active = false;
            return new PaymentTypeBusiness(installAttributes, logger).Save(paymentType);
        }

        public PartnerTransaction Cancel(int partnerTransactionID)
        {
            //Pego a transação
            var partnerTransaction = new DataAccess.Partners.PartnerTransactionDataAccess(installAttributes, logger).Get(partnerTransactionID);
            // Loads the stored transaction by its local ID and passes it to the overload that does
            // the remote work.
            return this.Cancel(partnerTransaction);
        }

        private PartnerTransaction Cancel(PartnerTransaction partnerTransaction)
        {
            // The transaction's TransactionID holds the preference ID stored by
            // CreatePartnerTransactionFromPaymentPreference.
            var mercadoPagoPaymentPreference = this.GetPaymentPreferenceByTransactionID(partnerTransaction.TransactionID);

            mercadoPagoPaymentPreference.Expires = true;
            // With ExpirationDate set to now, BuildPaymentPreferenceRequest sends a validity
            // window that starts one day before now and ends now. For example, 10:00 gives a
            // window from 10:00 the day before until 10:00 today.
            mercadoPagoPaymentPreference.ExpirationDate = DateTime.Now;


            mercadoPagoPaymentPreference = this.UpdatePaymentPreference(mercadoPagoPaymentPreference);
            if (mercadoPagoPaymentPreference == null)
            {
                throw new InvalidOperationException("Não foi possível realizar o cancelamento do pagamento Mercado Pago.");
            }
            // Payments are found through the preference's external reference, which
            // CreatePaymentPreference generated and the update reply returned.
            var payments = this.GetPaymentsByExternalReference(mercadoPagoPaymentPreference.ExternalReference);

            // faço o refund do pagamento
            foreach (var payment in payments.Where(payment => payment.Status == MercadoPagoPaymentStatus.Approved || payment.Status == MercadoPagoPaymentStatus.Authorized))
            {
                this.Refund(payment);
            }

            // The local record is cancelled last, so an exception from any Request call above
            // leaves the local transaction unchanged.
            return this.partnerTransactionBusiness.Cancel(partnerTransaction);
        }

        public MercadoPagoRefund Refund(MercadoPagoPayment mercadoPagoPayment)
        {
            // The refund URL is built from the numeric payment ID read by ParsePaymentResponse.
            var requestUrl = $"https://api.mercadopago.com/v1/payments/{mercadoPagoPayment.ID}/refunds";
            var response = this.Request(requestUrl, string.Empty, Method.Get);
            return this.ParseRefundResponse(response);
        }

        public List<MercadoPagoPayment> GetPaymentsByExternalReference(string externalReference)
        {
            // The external reference goes into the query string as it is. The references this
            // class generates are 32 hex characters.
            var requestUrl = $"https://api.mercadopago.com/v1/payments/search?external_reference={externalReference}";
            var response = this.Request(requestUrl, string.Empty, Method.Get);
            return this.ParsePaymentSearchResponse(response);
        }

        /// <summary>
        /// Cancels each Mercado Pago transaction linked to the coupon in turn. An exception on one
        /// stops the loop: the earlier ones stay cancelled, and no list is returned.
        /// </summary>
        public List<PartnerTransaction> CancelTransactionsFromCoupon(long COO)
        {
            var partnerTransactions = this.partnerTransactionBusiness.GetListByCouponInstallment(PartnersEnum.MercadoPago, COO);
            var cancelNfceReponses = new List<PartnerTransaction>();
            foreach (var partnerTransaction in partnerTransactions)
            {
                cancelNfceReponses.Add(this.Cancel(partnerTransaction));
            }
            return cancelNfceReponses;
        }

        public PartnerTransaction CreateTransactionFromCouponInstallment(int pdvID, string transactionID, decimal value, int userID)
        {
            var mercadoPagoAccount = this.GetAccount();
            // Reads the company configuration with ID 1 only to take its official name for the
            // item title.
            var config = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
            // With transactionID "T55" and official name "Loja X", the title becomes "CUPOM -
            // PAGAMENTO Nº T55 - Loja X".
            var mercadoPagoPaymentPreference = this.CreatePaymentPreference(transactionID, value, userID, config.OfficialName, "CUPOM - PAGAMENTO Nº {0} - {1}", "PAGAMENTO");
            mercadoPagoPaymentPreference = this.SendPaymentPreference(pdvID, mercadoPagoPaymentPreference);
            // POS transactions keep the caller's transactionID as PosTransactionID and have no
            // sale order installment.
            return this.CreatePartnerTransactionFromPaymentPreference(mercadoPagoPaymentPreference, null, transactionID);
        }

        public PartnerTransaction CreateTransactionFromSaleOrderInstallment(SaleOrderInstallment saleOrderInstallment, CompanyConfiguration config)
        {
            var mercadoPagoAccount = this.GetAccount();

            var ExternalReference = Guid.NewGuid().ToString().Replace("-", "");

            MercadoPagoPaymentPreference mercadoPagoPaymentPreference = this.CreatePaymentPreference(saleOrderInstallment.SaleOrderInstallmentID, saleOrderInstallment.Value, saleOrderInstallment.SaleOrderID, config.OfficialName, "PEDIDO DE VENDA Nº {1} - {0}", "SAL");
            // Sale order installments are always sent to POS number 1.
            mercadoPagoPaymentPreference = this.SendPaymentPreference(1, mercadoPagoPaymentPreference);
            return this.CreatePartnerTransactionFromPaymentPreference(mercadoPagoPaymentPreference, saleOrderInstallment.SaleOrderInstallmentID);
        }

        /// <summary>
        /// TransactionID receives the preference ID, which Cancel uses later to fetch the
        /// preference, and ExternalReference is the key for the payment search. The optional links
        /// are set only when they are given.
        /// </summary>
        private PartnerTransaction CreatePartnerTransactionFromPaymentPreference(MercadoPagoPaymentPreference mercadoPagoPaymentPreference,int? SaleOrderInstallmentID, string transactionID = null)
        {
            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.MercadoPago;
            partnerTransaction.TransactionID = mercadoPagoPaymentPreference.ID;
            partnerTransaction.ExternalReference = mercadoPagoPaymentPreference.ExternalReference;
            if (!string.IsNullOrEmpty(transactionID))
            {
                partnerTransaction.PosTransactionID = transactionID;
            }
            if (SaleOrderInstallmentID.HasValue)
            {
                partnerTransaction.SaleOrderPaymentID = SaleOrderInstallmentID;
            }
            return new DataAccess.Partners.PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);
        }

        public PartnerTransactionQrCode GetQRCode(string externalReference)
        {
            var mercadoPagoAccount = this.GetAccount();
            // The token is also part of this URL, and Request masks it with "***" before logging
            // the URL.
            var requestUrl = $"https://api.mercadopago.com/mpmobile/instore/merchant/qr/{mercadoPagoAccount.MercadoPagoUserID}/{externalReference}?access_token={mercadoPagoAccount.AccessToken}";
            var qrCodeResponse = this.Request(requestUrl, string.Empty, Method.Get);
            return this.ParseQrCodeResponse(qrCodeResponse); ;
        }

        /// <summary>
        /// Builds a one-item BRL preference with quantity 1 and the given value as unit price.
        /// originID and OfficialName fill {0} and {1} of textTitle through string.Format.
        /// </summary>
        private MercadoPagoPaymentPreference CreatePaymentPreference<T>(T originID, decimal value, int userID, string OfficialName, string textTitle, string prefixTitle)
        {
            MercadoPagoPaymentPreference paymentPreference = new MercadoPagoPaymentPreference()
            {
                Items = new List<MercadoPagoItem>()
            };
            paymentPreference.Items.Add(new MercadoPagoItem
            {
                CurrencyID = "BRL",
                Quantity = 1,
                UnitPrice = value,
                Title = string.Format(textTitle, originID, OfficialName)
            });
            // A new GUID without dashes gives a 32-hex-character reference, which is used later to
            // search for payments and to update the preference.
            paymentPreference.ExternalReference = Guid.NewGuid().ToString().Replace("-", "");
            return paymentPreference;
        }

        private MercadoPagoPaymentPreference SendPaymentPreference(int pdvID, MercadoPagoPaymentPreference mercadoPagoPaymentPreference)
        {

            // The POS external ID is "FENNOVIO" + ClientId + pdvID, e.g. client 42 and POS 3 give
            // "FENNOVIO423". It must match the name and external_id sent by RegistratePos.
            var requestUrl = $"https://api.mercadopago.com/mpmobile/instore/qr/{this.mercadoPagoAccount.MercadoPagoUserID}/FENNOVIO{this.installAttributes.ClientId}{pdvID.ToString()}";
            var additionalHeaders = new Dictionary<string, string>();
            // The header is added to both the first post and the retry below.
            additionalHeaders.Add("X-Ttl-Store-Preference", "0");
            var response = this.Request(requestUrl, BuildPaymentPreferenceRequest(mercadoPagoPaymentPreference), Method.Post, additionalHeaders);
            // Request returns null only for a 404. Here that starts a single attempt to register
            // the POS and post again. If registration returns an empty string, null is returned.
            if (response == null)
            {
                if (string.IsNullOrEmpty(this.RegistratePos(pdvID)))
                {
                    return null;
                }

                requestUrl = $"https://api.mercadopago.com/mpmobile/instore/qr/{this.mercadoPagoAccount.MercadoPagoUserID}/FENNOVIO{this.installAttributes.ClientId}{pdvID.ToString()}";
                response = this.Request(requestUrl, BuildPaymentPreferenceRequest(mercadoPagoPaymentPreference), Method.Post, additionalHeaders);
            }

            return this.ParsePaymentPreferenceResponse(response);
        }

        public MercadoPagoPaymentPreference GetPaymentPreferenceByTransactionID(string transactionID)
        {
            // Reads the preference by its ID from the checkout endpoint, unlike the instore
            // endpoints used for creating and updating.
            var requestUrl = $"https://api.mercadopago.com/checkout/preferences/{transactionID}";
            var response = this.Request(requestUrl, string.Empty, Method.Get);
            return this.ParsePaymentPreferenceResponse(response);
        }

        public MercadoPagoPaymentPreference UpdatePaymentPreference(MercadoPagoPaymentPreference mercadoPagoPaymentPreference)
        {
            var mercadoPagoAccount = this.GetAccount();
            // The update is posted to the instore QR URL keyed by the preference's external
            // reference, not by the POS ID. The body carries id, expires and the expiry window
            // when they are set.
            var requestUrl = $"https://api.mercadopago.com/mpmobile/instore/qr/{mercadoPagoAccount.MercadoPagoUserID}/{mercadoPagoPaymentPreference.ExternalReference}";
            var response = this.Request(requestUrl, BuildPaymentPreferenceRequest(mercadoPagoPaymentPreference), Method.Post);
            return this.ParsePaymentPreferenceResponse(response);
        }

        public string RegistratePos(int pdvID)
        {
            // The store ID is taken from the existing POS list. int.Parse below requires that some
            // listed POS carried a numeric store_id.
            var store = this.GetPos();
            if (store == null)
            {
                return string.Empty;
            }
            var additionalHeaders = new Dictionary<string, string>();
            additionalHeaders.Add("Authorization", $"Bearer {mercadoPagoAccount.AccessToken}");
            var requestUrl = $"https://api.mercadopago.com/pos";
            // Name and external_id are both "FENNOVIO" + ClientId + pdvID, the same ID
            // SendPaymentPreference puts in its URL. The raw response body is returned, and
            // SendPaymentPreference checks only that it is not empty.
            return this.Request(requestUrl, BuildPosRequest(new MercadoPagoPos() { Account = new MercadoPagoAccount() { MercadoPagoUserID = this.mercadoPagoAccount.MercadoPagoUserID }, Name = $"FENNOVIO{this.installAttributes.ClientId.ToString() }{pdvID.ToString()}", StoreID = int.Parse(store.StoreID), IsFixedAmount = false, PosExternalID = $"FENNOVIO{this.installAttributes.ClientId.ToString()}{pdvID.ToString()}" }), Method.Post, additionalHeaders);
        }

        public MercadoPagoStore GetPos()
        {
            var additionalHeaders = new Dictionary<string, string>();
            // The bearer header is sent in addition to the access_token query parameter that
            // GetMercadoPagoClient adds.
            additionalHeaders.Add("Authorization", $"Bearer {mercadoPagoAccount.AccessToken}");
            var requestUrl = $"https://api.mercadopago.com/pos";
            // Request does not throw on failed URLs containing "/pos", so an error body reaches
            // ParsePosResponse as it is.
            var response = this.Request(requestUrl, null, Method.Get, additionalHeaders);
            return this.ParsePosResponse(response);
        }

        #region Parse

        private string BuildPaymentPreferenceItemsRequest(List<MercadoPagoItem> items)
        {
            StringBuilder request = new StringBuilder();
            foreach (var item in items)
            {
                // Each item becomes a JSON object followed by a comma. "#.##" with the invariant
                // culture turns 12.50 into "12.5" and a quantity of 1 into "1". Title and currency
                // are written without escaping.
                request.AppendFormat("{{\"title\":\"{0}\",\"currency_id\":\"{1}\",\"unit_price\":{2},\"quantity\":{3}}},", item.Title, item.CurrencyID, item.UnitPrice.ToString("#.##", System.Globalization.CultureInfo.InvariantCulture), item.Quantity.ToString("#.##", System.Globalization.CultureInfo.InvariantCulture));
            }
            // Drops the last comma. This needs at least one item, because with none Substring
            // would get a length of -1.
            return request.ToString().Substring(0, request.Length - 1);
        }

        private string BuildPaymentPreferenceRequest(MercadoPagoPaymentPreference paymentPreference)
        {
            StringBuilder request = new StringBuilder();
            if (!string.IsNullOrEmpty(paymentPreference.ID))
            {
                // The id is written only when the preference already has one, as it does for the
                // update in Cancel. New preferences go out without it.
                request.AppendFormat("\"id\":\"{0}\",", paymentPreference.ID);
            }
            request.AppendFormat("\"external_reference\":\"{0}\",", paymentPreference.ExternalReference);
            request.AppendFormat("\"items\":[{0}],", this.BuildPaymentPreferenceItemsRequest(paymentPreference.Items));
            if (paymentPreference.Expires.HasValue)
            {
                // bool.ToString gives "True" or "False", so lowering it yields the JSON literals
                // true and false.
                request.AppendFormat("\"expires\":{0},", paymentPreference.Expires.Value.ToString().ToLower());
            }
            if (paymentPreference.ExpirationDate.HasValue)
            {
                // The window start is one day before ExpirationDate. Both dates use the same ISO
                // pattern with milliseconds and the UTC offset.
                request.AppendFormat("\"expiration_date_from\":\"{0}\",", paymentPreference.ExpirationDate.Value.AddDays(-1).ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", System.Globalization.CultureInfo.InvariantCulture));
            }
            if (paymentPreference.ExpirationDate.HasValue)
            {
                request.AppendFormat("\"expiration_date_to\":\"{0}\",", paymentPreference.ExpirationDate.Value.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", System.Globalization.CultureInfo.InvariantCulture));
            }
            // Removes the last comma and wraps the fields in braces. external_reference and items
            // are always written, so there is always a comma to remove.
            return $"{{{request.ToString().Substring(0, request.Length - 1)}}}";
        }

        private string BuildPosRequest(MercadoPagoPos posPreference)
        {
            StringBuilder request = new StringBuilder();
            request.AppendFormat("\"name\":\"{0}\",", posPreference.Name);
            // Written lowercase so the value is a JSON boolean, while store_id below is written as
            // a quoted string.
            request.AppendFormat("\"fixed_amount\":{0},", posPreference.IsFixedAmount.ToString().ToLower());
            request.AppendFormat("\"store_id\":\"{0}\",", posPreference.StoreID);
            request.AppendFormat("\"external_id\":\"{0}\",", posPreference.PosExternalID);
            return $"{{{request.ToString().Substring(0, request.Length - 1)}}}";
        }

        /// <summary>
        /// Fields missing from the JSON keep their defaults. Status is then the enum's default
        /// value, which Cancel does not treat as refundable.
        /// </summary>
        private MercadoPagoPayment ParsePaymentResponse(string response)
        {
            var payment = new MercadoPagoPayment();
            var jsonResponse = JToken.Parse(response);

            if (jsonResponse["id"] != null)
            {
                payment.ID = jsonResponse.Value<long>("id");
            }
            if (jsonResponse["status"] != null)
            {
                payment.Status = this.ParsePaymentStatus(jsonResponse.Value<string>("status"));
            }
            return payment;
        }

        /// <summary>
        /// expiration_date_to is mapped back to ExpirationDate, and expiration_date_from is not
        /// read. The result is never null, even when the reply has none of these fields.
        /// </summary>
        private MercadoPagoPaymentPreference ParsePaymentPreferenceResponse(string response)
        {
            var paymentPreference = new MercadoPagoPaymentPreference();
            var jsonResponse = JToken.Parse(response);

            if (jsonResponse["id"] != null)
            {
                paymentPreference.ID = jsonResponse.Value<string>("id");
            }
            if (jsonResponse["external_reference"] != null)
            {
                paymentPreference.ExternalReference = jsonResponse.Value<string>("external_reference");
            }
            if (jsonResponse["items"] != null && jsonResponse["items"].HasValues)
            {
                paymentPreference.Items = new List<MercadoPagoItem>();
                // Each element of the items array is parsed on its own. When the array is missing
                // or empty, Items stays at its default.
                foreach (var currentItem in jsonResponse["items"].Children())
                {
                    paymentPreference.Items.Add(this.ParseMercadoPagoItemResponse(currentItem.ToString()));
                }
            }
            if (jsonResponse["expires"] != null)
            {
                paymentPreference.Expires = jsonResponse.Value<bool>("expires");
            }
            if (jsonResponse["expiration_date_to"] != null)
            {
                paymentPreference.ExpirationDate = jsonResponse.Value<DateTime?>("expiration_date_to");
            }
            return paymentPreference;
        }

        /// <summary>
        /// Reads one item object. Absent keys leave the item's defaults, and numbers are read as
        /// decimal.
        /// </summary>
        private MercadoPagoItem ParseMercadoPagoItemResponse(string response)
        {
            var item = new MercadoPagoItem();
            var jsonResponse = JToken.Parse(response);
            if (jsonResponse["title"] != null)
            {
                item.Title = jsonResponse.Value<string>("title");
            }
            if (jsonResponse["quantity"] != null)
            {
                item.Quantity = jsonResponse.Value<decimal>("quantity");
            }

            if (jsonResponse["unit_price"] != null)
            {
                item.UnitPrice = jsonResponse.Value<decimal>("unit_price");
            }

            if (jsonResponse["currency_id"] != null)
            {
                item.CurrencyID = jsonResponse.Value<string>("currency_id");
            }
            return item;
        }

        /// <summary>
        /// Fields missing from the reply leave the refund's default values.
        /// </summary>
        private MercadoPagoRefund ParseRefundResponse(string response)
        {
            var refund = new MercadoPagoRefund();
            var jsonResponse = JToken.Parse(response);
            if (jsonResponse["id"] != null)
            {
                refund.ID = jsonResponse.Value<string>("id");
            }
            if (jsonResponse["payment_id"] != null)
            {
                refund.ID = jsonResponse.Value<string>("payment_id");
            }
            return refund;
        }

        /// <summary>
        /// A missing or empty results array gives an empty list, and Cancel then refunds nothing.
        /// </summary>
        private List<MercadoPagoPayment> ParsePaymentSearchResponse(string response)
        {
            var results = new List<MercadoPagoPayment>();
            var jsonResponse = JToken.Parse(response);
            if (jsonResponse["results"] != null && jsonResponse["results"].HasValues)
            {
                foreach (var currentItemResponse in jsonResponse["results"])
                {
                    results.Add(this.ParsePaymentResponse(currentItemResponse.ToString()));
                }
            }
            return results;
        }

        private PartnerTransactionQrCode ParseQrCodeResponse(string response)
        {
            var qrCodeResponse = new PartnerTransactionQrCode();
            var jsonResponse = JToken.Parse(response);
            if (jsonResponse["qr"] != null)
            {
                // The qr value is used as an image URL. Its bytes are downloaded synchronously and
                // embedded as a PNG data URI, so the caller gets both the URL and an inline image.
                // Without qr, both fields stay empty.
                qrCodeResponse.QRCode = jsonResponse.Value<string>("qr");

                using (HttpClient webClient = new HttpClient())
                {
                    var imageBytes = webClient.GetByteArrayAsync(qrCodeResponse.QRCode).Result;
                    qrCodeResponse.QRCodeBase64 = $"data:image/png;base64,{Convert.ToBase64String(imageBytes)}";
                }

            }
            return qrCodeResponse;
        }

        /// <summary>
        /// Maps the API's lowercase status strings to the enum. Any other string, including null,
        /// becomes Unknown.
        /// </summary>
        private MercadoPagoPaymentStatus ParsePaymentStatus(string status)
        {
            switch (status)
            {
                case "pending":
                    return MercadoPagoPaymentStatus.Pending;
                case "approved":
                    return MercadoPagoPaymentStatus.Approved;
                case "authorized":
                    return MercadoPagoPaymentStatus.Authorized;
                case "in_process":
                    return MercadoPagoPaymentStatus.InProcess;
                case "in_mediation":
                    return MercadoPagoPaymentStatus.InMediation;
                case "rejected":
                    return MercadoPagoPaymentStatus.Rejected;
                case "cancelled":
                    return MercadoPagoPaymentStatus.Cancelled;
                case "refunded":
                    return MercadoPagoPaymentStatus.Refunded;
                case "charged_back":
                    return MercadoPagoPaymentStatus.Chargeback;
                default:
                    return MercadoPagoPaymentStatus.Unknown;
            }
        }

        /// <summary>
        /// Every POS in results is visited, and each store_id overwrites the previous one, so the
        /// last listed POS decides the store. An empty list returns a store with no StoreID, never
        /// null.
        /// </summary>
        private MercadoPagoStore ParsePosResponse(string response)
        {
            var posResponse = new MercadoPagoStore();
            var jsonResponse = JToken.Parse(response);
            if (jsonResponse["results"] != null && jsonResponse["results"].HasValues)
            {
                foreach (var currentItem in jsonResponse["results"].Children())
                {

                    var jsonItem = JToken.Parse(currentItem.ToString());

                    if (jsonItem["store_id"] != null)
                    {
                        posResponse.StoreID = jsonItem.Value<string>("store_id");
                    }
                }
            }
            return posResponse;
        }

        #endregion

        #region Request

        /// <summary>
        /// The client's base URL is the full request URL, and each request is sent to "". The token
        /// is added as a query parameter only when an account is loaded.
        /// </summary>
        private RestClient GetMercadoPagoClient(string apiUrl)
        {
            var client = new RestClient(apiUrl);
            var mercadoPagoAccount = this.GetAccount();
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Accept", "application/json");
            if (mercadoPagoAccount != null)
            {
                client.AddDefaultParameter("access_token", mercadoPagoAccount.AccessToken, ParameterType.QueryString);
            }
            return client;
        }

        /// <summary>
        /// Calls with three arguments bind to this overload rather than the four-parameter one, and
        /// it forwards them with no extra headers.
        /// </summary>
        private string Request(string requestUrl, string content, Method method = Method.Post)
        {
            return this.Request(requestUrl, content, method, null);
        }

        private string Request(string requestUrl, string content, Method method = Method.Post, Dictionary<string, string> additionalHeaders = null)
        {
            var client = this.GetMercadoPagoClient(requestUrl);
            var request = new RestRequest("", method);
            // GET calls pass string.Empty or null here, so no body is attached to them.
            if (!string.IsNullOrEmpty(content))
            {
                request.AddJsonBody(content, "application/json");
            }

            if (additionalHeaders != null)
            {
                foreach (var currentHeader in additionalHeaders)
                {
                    request.AddHeader(currentHeader.Key, currentHeader.Value);
                }
            }
            var accessToken = this.mercadoPagoAccount?.AccessToken;
            // Masks the token only where it appears in the URL text. The query parameter added by
            // the client is not part of requestUrl, so it never reaches the log.
            var loggedUrl = string.IsNullOrEmpty(accessToken) ? requestUrl : requestUrl.Replace(accessToken, "***");
            this.logger.WriteEvent($"MercadoPago - {request.Method} Request", $"URL: {loggedUrl} - Content: {content}", MethodBase.GetCurrentMethod());
            var stopwatch = Stopwatch.StartNew();
            var response = client.Execute(request);
            stopwatch.Stop();
            if (response == null || (!response.IsSuccessful && !requestUrl.Contains("/pos")))
            {
                this.logger.WriteError(null, $"MercadoPago - {request.Method} Response", $"URL: {loggedUrl} - StatusCode: {(response != null ? (int)response.StatusCode : -1)} - Sent Content: {content} - Received Content: {(response != null ? response.Content : string.Empty)}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                // A 404 becomes null instead of an exception, and SendPaymentPreference uses that
                // null to decide to register the POS.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                throw new InvalidOperationException("Não foi possível enviar uma solicitação para o MercadoPago no momento. Tente novamente mais tarde.");
            }
            this.logger.WriteMessage($"MercadoPago - {request.Method} Response", $"URL: {loggedUrl} - StatusCode: {response.StatusCode} - Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
            return response.Content;
        }

        #endregion
    }
}
