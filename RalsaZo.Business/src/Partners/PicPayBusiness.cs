/*
 * Connects the ERP to the PicPay payment API. It stores a company's PicPay account settings, keeps
 * a matching ERP payment type and e-commerce payment provider in step with them, and creates,
 * queries and cancels QR-code payments over REST. The partner configuration (API base URL) and the
 * company account (tokens and channel flags) are loaded in the constructor and cached in fields
 * that every HTTP call reads. A payment starts in CreateTransaction, which builds a reference ID,
 * posts it and persists a PartnerTransaction. Notification later re-reads the status from PicPay
 * and marks that stored transaction paid, while CancelPartner checks the status before posting a
 * cancellation.
 */
using RalsaZo.Business.Financial;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.PicPay;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.Partners
{
    public class PicPayBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Cached account, replaced by SaveAccount; every API call reads its token from here, and
        /// SavePaymentType reads its channel flags.
        /// </summary>
        private PicPayAccount picpayAccount;
        /// <summary>
        /// Cached partner configuration holding the API base URL; it stays null when no PicPay
        /// partner configuration is stored.
        /// </summary>
        private PicPayConfig picpayConfig;
        private readonly PartnersBusiness partnersBusiness;
        private readonly PartnerTransactionBusiness partnerTransactionBusiness;

        /// <summary>
        /// The two partner helpers must be assigned before GetConfig and GetAccount run, because
        /// both lazy loaders read through partnersBusiness; since the cache fields are still null
        /// here, each loader queries storage once.
        /// </summary>
        public PicPayBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            this.picpayConfig = this.GetConfig();
            this.picpayAccount = this.GetAccount();
        }

        /// <summary>
        /// Registers an e-commerce provider only when the account covers e-commerce (IsAll or
        /// IsEcommerce), then persists the whole account as JSON under the PicPay partner key.
        /// </summary>
        public PicPayAccount SaveAccount(PicPayAccount picPayAccount)
        {
            if (picPayAccount.IsAll || picPayAccount.IsEcommerce)
            {
                CreateProviderEcommerce(picPayAccount);
            }

            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.PicPay, JsonHelper.Serialize(picPayAccount), null, true);
            // The cache must be replaced before SavePaymentType, which derives the payment type
            // flags from the field rather than from the parameter.
            this.picpayAccount = picPayAccount;
            this.SavePaymentType();
            return picPayAccount;
        }

        /// <summary>
        /// Returns the cached account, loading it on first use; when nothing is stored or the
        /// stored JSON is blank it caches an empty PicPayAccount, so callers always get a non-null
        /// object.
        /// </summary>
        public PicPayAccount GetAccount()
        {
            if (this.picpayAccount == null)
            {
                var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.PicPay);
                if (companyPartnerConfig != null && !string.IsNullOrWhiteSpace(companyPartnerConfig.ConfigJson))
                {
                    this.picpayAccount = JsonHelper.Deserialize<PicPayAccount>(companyPartnerConfig.ConfigJson);
                }
                else
                {
                    this.picpayAccount = new PicPayAccount();
                }
            }
            return this.picpayAccount;
        }

        /// <summary>
        /// Unlike GetAccount, this returns null when no PicPay partner configuration exists, and
        /// the HTTP methods below read ApiUrl from the result.
        /// </summary>
        public PicPayConfig GetConfig()
        {
            if (this.picpayConfig == null)
            {
                PartnerConfig partnerConfig = partnersBusiness.PartnerConfigGet(PartnersEnum.PicPay);

                if (partnerConfig != null)
                {
                    this.picpayConfig = JsonHelper.Deserialize<PicPayConfig>(partnerConfig.ConfigJson);
                }
            }
            return this.picpayConfig;
        }

        /// <summary>
        /// Saves an active PicPay provider whose Token is the account's PicPay token and whose
        /// InquireKey is the seller token.
        /// </summary>
        public void CreateProviderEcommerce(PicPayAccount picPayAccount)
        {
            EcommercePaymentProvider ecommercePaymentProvider = new EcommercePaymentProvider {
                PaymentProviderID = (int)EcommercePaymentProviderEnum.PicPay,
                IsActive = true,
                Token = picPayAccount.PicpayToken,
                InquireKey = picPayAccount.SellerToken
            };
            var ecommercePaymentProviderDataAccess = new EcommercePaymentProviderDataAccess(installAttributes, logger);
            ecommercePaymentProviderDataAccess.Save(new[] { ecommercePaymentProvider });
        }

        /// <summary>
        /// Upserts the ERP payment type identified by the alias "FENNOVIO-PICPAY": an existing one
        /// is found by alias and updated, otherwise a new one is built, so repeated saves keep a
        /// single record.
        /// </summary>
        private PaymentType SavePaymentType()
        {

            PaymentTypeBusiness paymentTypeBusiness = new PaymentTypeBusiness(installAttributes, logger);
            PaymentType paymentType = paymentTypeBusiness
                .ListAll()
                .Where(currentPaymentType => "FENNOVIO-PICPAY".Equals(currentPaymentType.EcfAlias))
                .FirstOrDefault();

            if (paymentType == null)
                paymentType = new PaymentType();

            // Example: an active account with only IsEcommerce set yields IsPdv false and Active
            // false; with IsPdv or IsAll set and IsActive true, both become true.
            paymentType.IsPdv = picpayAccount.IsPdv || picpayAccount.IsAll;
            paymentType.Name = "PICPAY";
            paymentType.Order = 999;
            paymentType.IsPreDefined = true;
            paymentType.EcfAlias = "FENNOVIO-PICPAY";
            paymentType.Code = "99";
            paymentType.IsOnline = true;
            paymentType.Active = picpayAccount.IsActive && (picpayAccount.IsAll || picpayAccount.IsPdv);
            paymentType.PartnerID = PartnersEnum.PicPay;

            if (paymentType.PaymentConditions == null)
            {
                paymentType.PaymentConditions = new List<PaymentCondition>();
            }

            // Matches a condition named either "QR Code" or "(QR Code)", so an existing one under
            // either spelling is reused instead of a duplicate being added.
            PaymentCondition paymentConditionValue = paymentType
                .PaymentConditions
                .FirstOrDefault(c => c.Name == "QR Code" || c.Name == "(QR Code)");

            if (paymentConditionValue == null)
            {
                paymentConditionValue = new PaymentCondition();
                paymentConditionValue.Name = "QR Code";
                paymentConditionValue.IsActiveSale = true;
                paymentConditionValue.IsCashCondition = false;
                paymentConditionValue.IsPreDefined = true;
                paymentConditionValue.IsActivePurchase = false;
                paymentConditionValue.InstallmentsQuantity = 1;
                paymentConditionValue.IntervalFirstDay = 5;
                paymentConditionValue.ReceiveDays = 5;

                paymentType.PaymentConditions.Add(paymentConditionValue);
            }


            // These assignments repeat the defaults for a condition that already existed,
            // resetting any edited values to a single installment with five days for the first
            // interval and for receipt.
            paymentConditionValue.IsActiveSale = true;
            paymentConditionValue.IsCashCondition = false;
            paymentConditionValue.IsPreDefined = true;
            paymentConditionValue.IsActivePurchase = false;
            paymentConditionValue.InstallmentsQuantity = 1;
            paymentConditionValue.IntervalFirstDay = 5;
            paymentConditionValue.ReceiveDays = 5;

            return paymentTypeBusiness.Save(paymentType);
        }

        /// <summary>
        /// Looks up the stored transaction by its composed reference ID and returns null if there
        /// is none; if cancelling throws, only the message is logged and the transaction is
        /// returned as it was loaded.
        /// </summary>
        public PartnerTransaction CancelPartner(string OrderID, PartnerTransactionOriginEnum OriginID)
        {
            var transaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.PicPay, ConcatReferenceID(OrderID, OriginID));

            try
            {
                if (transaction != null)
                {
                    return Cancel(transaction);
                }
            }
            catch (Exception ex)
            {
                logger.WriteMessage("PicPay -- Cancel", ex.Message, MethodBase.GetCurrentMethod());
            }

            return transaction;
        }

        /// <summary>
        /// Queries PicPay first so that an already-cancelled payment raises an error instead of
        /// sending a second cancellation; a response without a CancellationID also raises, so only
        /// a confirmed cancellation is recorded through partnerTransactionBusiness.Cancel.
        /// </summary>
        private PartnerTransaction Cancel(PartnerTransaction partnerTransaction)
        {
            var picpayPayment = GetStatus(partnerTransaction.TransactionID);

            if (picpayPayment.Status == PicPayStatusEnum.Cancelled)
            {
                throw new InvalidOperationException("Não foi possível realizar o cancelamento do pagamento PicPay. Pois já se encontra Cancelado.");
            }

            // Resolves to the public overload taking a PicPayPayment, which posts the cancellation
            // to the API.
            var cancellation = Cancel(picpayPayment);
            if (cancellation.CancellationID == null)
            {
                throw new InvalidOperationException("Não foi possível realizar o cancelamento do pagamento PicPay.");
            }

            partnerTransaction.CancellationID = cancellation.CancellationID;
            return partnerTransactionBusiness.Cancel(partnerTransaction);
        }

        /// <summary>
        /// Builds the payment request, posts it to PicPay and persists a PartnerTransaction that
        /// carries the returned QR code image in base64; an HTTP failure throws before anything is
        /// saved.
        /// </summary>
        public PicPayPaymentResponse CreateTransaction(string transactionID, double value, PicPayBuyer buyer, PartnerTransactionOriginEnum originID)
        {
            PicPayPaymentPreference picpayPaymentPreference = CreatePaymentPicpay(transactionID, value, buyer, originID);
            PicPayPaymentResponse result = SendPayment(picpayPaymentPreference);
            result.PartnerTransaction = CreatePartnerTransactionFromPaymentPreference(picpayPaymentPreference, transactionID, originID, result.QrCode.Base64);

            return result;
        }

        /// <summary>
        /// TransactionID and ExternalReference both start as the composed reference ID; the raw
        /// transactionID is converted to int into the column matching the origin and the other
        /// column is left at 0, so it must be numeric for those two origins.
        /// </summary>
        private PartnerTransaction CreatePartnerTransactionFromPaymentPreference(PicPayPaymentPreference picpayPaymentReference, string transactionID, PartnerTransactionOriginEnum originID, string QRCode)
        {
            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.PicPay;
            partnerTransaction.TransactionID = picpayPaymentReference.referenceId;
            partnerTransaction.ExternalReference = picpayPaymentReference.referenceId;
            partnerTransaction.PosInstallmentID = originID == PartnerTransactionOriginEnum.PosInstallment ? Convert.ToInt32(transactionID) : 0;
            partnerTransaction.SaleOrderPaymentID = originID == PartnerTransactionOriginEnum.SaleOrder ? Convert.ToInt32(transactionID) : 0;
            partnerTransaction.QRCode = QRCode;
            var partnerTransactionDataAccess = new PartnerTransactionDataAccess(this.installAttributes, this.logger);
            partnerTransactionDataAccess.Save(partnerTransaction);
            return partnerTransaction;
        }

        /// <summary>
        /// The callback URL points at this installation's PicPay notification endpoint, keyed by
        /// ClientId, and the payment expires two hours after creation in local time.
        /// </summary>
        private PicPayPaymentPreference CreatePaymentPicpay(string transactionID, double value, PicPayBuyer buyer, PartnerTransactionOriginEnum originID)
        {
            var url = Application.GetApiUrl(Application.GetEnvironment(), installAttributes.SourceId, installAttributes.ClientId);

            PicPayPaymentPreference picpayPaymentReference = new PicPayPaymentPreference()
            {
                referenceId = ConcatReferenceID(transactionID, originID),
                returnUrl = "",
                callbackUrl = $"{url}/v1/PicPay/Notification/{installAttributes.ClientId}",
                expiresAt = DateTime.Now.AddHours(2),
                value = value,
                buyer = buyer
            };

            return picpayPaymentReference;
        }

        /// <summary>
        /// Posts to /payments with the account's PicPay token header and logs both the request and
        /// the response body; a non-success status logs the body as an error and throws with the
        /// body as the message.
        /// </summary>
        private PicPayPaymentResponse SendPayment(PicPayPaymentPreference picpayPaymentReference)
        {
            var request = JsonHelper.Serialize(picpayPaymentReference, true);

            // salvando log
            this.logger.WriteMessage("PicPay: Payments", request, MethodBase.GetCurrentMethod());

            var client = new RestClient(new Uri(picpayConfig.ApiUrl));
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("x-picpay-token", picpayAccount.PicpayToken);

            var restRequest = new RestRequest("/payments", Method.Post);
            restRequest.AddJsonBody(request);

            var restResponse = client.Execute(restRequest);

            if (!restResponse.IsSuccessful)
            {
                this.logger.WriteError(null, "PicPay: Payments", JsonHelper.Serialize(restResponse.Content), MethodBase.GetCurrentMethod());
                throw new Exception(restResponse.Content);
            }

            PicPayPaymentResponse result = JsonHelper.Deserialize<PicPayPaymentResponse>(restResponse.Content);

            // salvando log
            this.logger.WriteMessage("PicPay: Payments", restResponse.Content, MethodBase.GetCurrentMethod());

            return result;
        }

        /// <summary>
        /// Fetches the payment's current state with GET /payments/{referenceID}/status using the
        /// same token header; failures are logged and thrown with the response body.
        /// </summary>
        public PicPayPayment GetStatus(string referenceID)
        {
            var client = new RestClient(new Uri(picpayConfig.ApiUrl));
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("x-picpay-token", picpayAccount.PicpayToken);

            var restRequest = new RestRequest($"/payments/{referenceID}/status", Method.Get);

            var restResponse = client.Execute(restRequest);

            if (!restResponse.IsSuccessful)
            {
                this.logger.WriteError(null, "PicPay: Payments Status", JsonHelper.Serialize(restResponse.Content), MethodBase.GetCurrentMethod());
                throw new Exception(restResponse.Content);
            }

            PicPayPayment result = JsonHelper.Deserialize<PicPayPayment>(restResponse.Content);

            // salvando log
            this.logger.WriteMessage("PicPay: Payments Status", restResponse.Content, MethodBase.GetCurrentMethod());

            return result;
        }

        /// <summary>
        /// Sends the payment's authorization ID to /payments/{ReferenceID}/cancellations and
        /// returns the parsed cancellation; the caller decides success from its CancellationID.
        /// </summary>
        public PicPayCancel Cancel(PicPayPayment picpayPayment)
        {
            var request = JsonHelper.Serialize(new { authorizationId = picpayPayment.AuthorizationID }, true);

            // salvando log
            this.logger.WriteMessage("PicPay: Payments Cancel", request, MethodBase.GetCurrentMethod());


            var client = new RestClient(new Uri(picpayConfig.ApiUrl));
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("x-picpay-token", picpayAccount.PicpayToken);

            var restRequest = new RestRequest($"/payments/{picpayPayment.ReferenceID}/cancellations", Method.Post);
            restRequest.AddJsonBody(request);

            var restResponse = client.Execute(restRequest);

            if (!restResponse.IsSuccessful)
            {
                this.logger.WriteError(null, "PicPay: Payments Cancel", JsonHelper.Serialize(restResponse.Content), MethodBase.GetCurrentMethod());
                throw new Exception(restResponse.Content);
            }

            PicPayCancel result = JsonHelper.Deserialize<PicPayCancel>(restResponse.Content);

            // salvando log
            this.logger.WriteMessage("PicPay: Payments Cancel", restResponse.Content, MethodBase.GetCurrentMethod());

            return result;
        }

        /// <summary>
        /// Handles PicPay's callback: the stored transaction is found by the reference ID in the
        /// payload, but the paid state comes from a fresh GetStatus call rather than from the
        /// payload itself.
        /// </summary>
        public PartnerTransaction Notification(PicPayPayment picpayPayment)
        {
            var partnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.PicPay, picpayPayment.ReferenceID);

            var currentPayment = GetStatus(picpayPayment.ReferenceID);

            // The code treats a non-null AuthorizationID as paid and stores it in
            // ExternalReference in place of the reference ID; the transaction is saved whether or
            // not it was marked paid.
            if (currentPayment != null && currentPayment.AuthorizationID != null)
            {
                partnerTransaction.ExternalReference = currentPayment.AuthorizationID;
                partnerTransaction.IsPayed = true;
            }

            return partnerTransactionBusiness.Save(partnerTransaction);
        }

        /// <summary>
        /// Example: order "123" from origin value 1 in environment Development with ClientId 42
        /// becomes "Development42-1-123". An ID that already contains a hyphen is returned
        /// unchanged, so a composed reference is not prefixed a second time.
        /// </summary>
        private string ConcatReferenceID(string OrderID, PartnerTransactionOriginEnum OriginID)
        {
            return OrderID.Contains("-") ? OrderID : $"{Application.GetEnvironment()}{installAttributes.ClientId}-{(int)OriginID}-{OrderID}";
        }




    }
}
