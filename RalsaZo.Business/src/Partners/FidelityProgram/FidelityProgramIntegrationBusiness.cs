/*
 * Defines the shared base for fidelity-program partner integrations. Subclasses supply the
 * partner-specific API calls, and this class supplies construction, configuration loading, a
 * generic HTTP call-and-decode helper, partner transaction recording, the sale finalization flow
 * and a payment-type builder. Factory picks the subclass from a PartnersEnum value. Construction
 * loads the partner-wide config and the company config once, so both fields are filled before a
 * subclass constructor body runs. GetResponseAPI builds its client and request through the
 * abstract GetApiClient and RestRequestGenerate, and lets subclasses adjust error handling through
 * NonError.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Models.Partners;
using RestSharp;
using System;
using RalsaZo.Erp.Interfaces.Logging;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using RalsaZo.Library;
using RalsaZo.Models.Partners.Marka;
using Company = RalsaZo.Models.Partners.FidelityProgram.Company;
using RalsaZo.Models.Common;
using Client = RalsaZo.Models.Partners.FidelityProgram.Client;
using TokenFidelity = RalsaZo.Models.Partners.FidelityProgram.TokenFidelity;
using TokenFidelityRequest = RalsaZo.Models.Partners.FidelityProgram.TokenFidelityRequest;
using CompanySuccess = RalsaZo.Models.Partners.FidelityProgram.CompanySuccess;
using ClientRequest = RalsaZo.Models.Partners.FidelityProgram.ClientRequest;
using ReceivedPointsList = RalsaZo.Models.Partners.FidelityProgram.ReceivedPointsList;
using RalsaZo.Models.Financial;
using System.Linq;
using RalsaZo.Business.Financial;
using Newtonsoft.Json;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Net.Http;
using System.Collections.Generic;
using FluentResults;

namespace RalsaZo.Business.Partners.FidelityProgram
{
    public abstract class FidelityProgramIntegrationBusiness
    {
        protected readonly InstallAttributes installAttributes;
        protected readonly ILogger logger;
        protected readonly PartnersEnum partnersEnum;
        protected readonly PartnersDataAccess partnersDataAccess;
        protected readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Partner-wide settings deserialized from the partner config JSON; null when no partner
        /// config exists.
        /// </summary>
        protected FidelityProgramConfig fidelityProgramConfig;
        /// <summary>
        /// Company-specific partner settings, loaded once at construction and not refreshed
        /// afterwards.
        /// </summary>
        protected CompanyPartnerConfig fidelityCompanyConfig;
        private string ecfAlias;
        
        public abstract Company CompanyGet();
        public abstract CompanySuccess CompanySave(string contractID, string Login = null, string Password = null, int? IdStore = null, int? IdClient = null);
        public abstract Client ClientGet(ClientRequest request);
        public abstract Client ClientSave(ClientRequest request);
        public abstract SaleFidelity SaleGet();
        public abstract SaleFidelity SalePost<T>(T request);
        public abstract SaleFidelity SaleCancel(string id, Coupon coupon = null);
        public abstract SaleFidelity PaymentCancel(string saleId, string paymentId);
        public abstract SaleFidelity SendSale(Coupon coupon, string invoiceJson = null, string transactionCode = null, string id = null);
        public abstract TokenFidelity TokenGeneration(TokenFidelityRequest request);
        public abstract TokenFidelity TokenValidation(TokenFidelityRequest request);
        protected abstract RestClient GetApiClient(string userIdentifier = null);
        protected abstract RestRequest RestRequestGenerate<T>(string url, Method method, T request, string userIdentifier = null);
        public abstract Decimal MerchantPoints();
        public abstract bool CheckExistsPointsToCoupon(Coupon coupon, out decimal merchantPoints);
        public abstract void FidelityProgramSave(long couponID, SaleFidelity sale, decimal merchantPoints);
        public abstract void FidelityProgramSaveCouponPoints(Coupon coupon, decimal distributedPoints);
        public abstract SaleFidelity FinalizePreSale(Coupon coupon, string invoiceJson, string transactionCode, int? operationTypeID = null);
        public abstract SaleFidelity FinalizeApplyPreSale(Coupon coupon, string invoiceJson, string transactionCode, string id);
        public abstract ReceivedPointsList ReceivedPointsList();
        public abstract T CreateCompanyConfiguration<T>(PaymentType paymentType, string enabled);
        #region .ctor
        /// <summary>
        /// The data access and business objects are created before LoadConfig because LoadConfig
        /// reads through partnersBusiness; moving that call earlier would leave it without that
        /// dependency.
        /// </summary>
        protected FidelityProgramIntegrationBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum partnersEnum)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersEnum = partnersEnum;
            partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            LoadConfig(partnersEnum);
        }
        /// <summary>
        /// Returns the subclass for Marka or SuperTroco; any other partner value throws
        /// NotSupportedException.
        /// </summary>
        public static FidelityProgramIntegrationBusiness Factory(PartnersEnum partnersEnum, InstallAttributes installAttributes, ILogger logger)
        {
            switch (partnersEnum)
            {
                case PartnersEnum.Marka:
                    return new MarkaBusiness(installAttributes, logger);
                case PartnersEnum.SuperTroco:
                    return new SuperTroco.SuperTrocoBusiness(installAttributes, logger);
                default:
                    throw new NotSupportedException();
            }
        }
        private void LoadConfig(PartnersEnum partnersEnum)
        {
            fidelityProgramConfig = GetConfig<FidelityProgramConfig>(partnersEnum);
            // The alias takes the form "FENNOVIO-" plus the upper-cased enum name, e.g. "FENNOVIO-MARKA",
            // which is the same alias SavePaymentType matches on.
            ecfAlias = $"FENNOVIO-{partnersEnum.ToString().ToUpper()}";
            fidelityCompanyConfig = LoadCompanyPartnerConfig();
        }
        #endregion
        /// <summary>
        /// Deserializes only while fidelityProgramConfig is still null, which holds during the
        /// constructor's single call. A call made after the field is set returns default(T), not
        /// the cached value.
        /// </summary>
        private T GetConfig<T>(PartnersEnum partnersEnum)
        {
            if (fidelityProgramConfig == null)
            {
                var partnerConfig = partnersBusiness.PartnerConfigGet(partnersEnum);
                if (partnerConfig != null)
                {
                    return JsonHelper.Deserialize<T>(partnerConfig.ConfigJson);
                }
            }
            return default(T);
        }

        private CompanyPartnerConfig LoadCompanyPartnerConfig()
        {
            return partnersBusiness.CompanyPartnerConfigGet(partnersEnum);
        }

        /// <summary>
        /// No-op by default; nothing in this class calls this overload.
        /// </summary>
        protected virtual void NonError(string content)
        {
        }

        /// <summary>
        /// Returning true lets GetResponseAPI treat an unsuccessful response as a failure. An
        /// override that returns false for a given body makes that response skip the throw and go
        /// on to logging and decoding.
        /// </summary>
        protected virtual bool NonError(string content, bool returnError = false)
        {
            return true;
        }

        /// <summary>
        /// Sends one request and converts the body to T1; the reference name leaves out the URL
        /// when it is null. Decoding order: a bool T1 gets the success flag; otherwise JSON is
        /// tried, then XML if JSON throws and the body starts with '&lt;'; anything else yields
        /// default(T1).
        /// </summary>
        public T1 GetResponseAPI<T1, T2>(string url, Method method, T2 request, string userIdentifier = null)
        {
            var referenceName = url == null
                ? $"{partnersEnum} -- {method}"
                : $"{partnersEnum} -- {url} -- {method}";

            var client = GetApiClient(userIdentifier);
            var apiRequest = RestRequestGenerate(url, method, request);
            var Stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var response = client.Execute(apiRequest);

            // The response body becomes the exception message, so callers see the partner's error
            // text; the GUID appears only in the log.
            if (NonError(response.Content, true) && response.IsSuccessful == false)
            {
                var errorRef = System.Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{referenceName} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    System.Reflection.MethodBase.GetCurrentMethod(), Stopwatch.ElapsedMilliseconds);
                throw new Exception(response.Content);
            }

            logger.WriteEvent($"{referenceName} -- OK",
                $"StatusCode: {response.StatusCode}; Content: {response.Content}",
                System.Reflection.MethodBase.GetCurrentMethod(), Stopwatch.ElapsedMilliseconds);

            if (typeof(T1) == typeof(bool))
            {
                // Reached only on success or when NonError returned false, so a false here means a
                // failure that was accepted.
                return (T1)(object)(response.IsSuccessful);
            }

            // Any JSON failure is swallowed so that the XML path below can run.
            try
            {
                return JsonHelper.Deserialize<T1>(response.Content);
            }
            catch
            {
            }

            // Só tenta converter para objeto se o conteúdo contém uma tag XML.
            if (!string.IsNullOrEmpty(response.Content) && response.Content.TrimStart().StartsWith("<"))
            {
                return DeserializeObject<T1>(response.Content);
            }

            return default(T1);

        }

        /// <summary>
        /// Loads the XML with no resolver, so external references are not fetched. It then takes
        /// the last element named after T, or after tagName, and converts it to JSON without its
        /// root wrapper, so the element's children map onto T's properties. For a T named
        /// SaleFidelity, the last SaleFidelity element is used.
        /// </summary>
        private T DeserializeObject<T>(string xml, string tagName = null)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(new StringReader(xml));
            var elements = doc.GetElementsByTagName(tagName == null ? typeof(T).Name : tagName);
            var jsonText = JsonConvert.SerializeXmlNode(elements.Item(elements.Count - 1), Newtonsoft.Json.Formatting.None, true);

            return JsonHelper.Deserialize<T>(jsonText);
        }

        /// <summary>
        /// Builds and saves a partner transaction record, reusing the ID of an existing one when
        /// found. Canceled transactions are matched by transactionId; others are matched by
        /// transactionHoldId as the external reference. A missing match leaves the ID at 0. A
        /// CPF/CNPJ already stored on the match takes precedence over the cpf argument.
        /// </summary>
        protected void CreatePartnerTransaction(string transactionId, string transactionHoldId, long? couponID = null, string cpf = null, int? saleOrderPaymentID = null, string PaymentExternalCode = null, bool isPayed = false, bool isCanceled = false)
        {
            var partnerTransaction = new PartnerTransaction();

            PartnerTransaction transaction;

            if (isCanceled)
            {
                transaction = new DataAccess.Partners.PartnerTransactionDataAccess(installAttributes, logger).GetByTransactionID(partnersEnum, transactionId);
                partnerTransaction.PartnerTransactionID = transaction?.PartnerTransactionID ?? 0;
            }
            else
            {
                transaction = new DataAccess.Partners.PartnerTransactionDataAccess(installAttributes, logger).GetByExternalReference(partnersEnum, transactionHoldId);
                partnerTransaction.PartnerTransactionID = transaction?.PartnerTransactionID ?? 0;
            }

            partnerTransaction.PartnerID = partnersEnum;
            partnerTransaction.TransactionID = transactionId;
            partnerTransaction.ExternalReference = transactionHoldId;
            partnerTransaction.SaleOrderPaymentID = saleOrderPaymentID;
            partnerTransaction.PaymentExternalCode = PaymentExternalCode;
            partnerTransaction.IsPayed = isPayed;
            partnerTransaction.IsCanceled = isCanceled;
            partnerTransaction.TransactionCpfCnpj = transaction?.TransactionCpfCnpj ?? cpf;
            partnerTransaction.CouponID = couponID;

            new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);
        }

        /// <summary>
        /// When the coupon has points to distribute, the sale is sent, and a successful sale's
        /// points are saved unless usingPoints is set. When it has none, zero points are recorded
        /// for the coupon unless usingPoints is set, and null is returned. The sent sale is
        /// returned whether or not it succeeded.
        /// </summary>
        public virtual SaleFidelity FinalizeSale(Coupon coupon, string invoiceJson, bool usingPoints = false, string transactionCode = null)
        {
            decimal merchantPoints;
            if (CheckExistsPointsToCoupon(coupon, out merchantPoints))
            {
                var saleFidelity = SendSale(coupon, invoiceJson);

                if (saleFidelity.Success && !usingPoints)
                {
                    FidelityProgramSave(coupon.CouponID, saleFidelity, merchantPoints);
                }

                return saleFidelity;
            }
            else
            {
                if (!usingPoints)
                {
                    FidelityProgramSaveCouponPoints(coupon, 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a payment type without persisting it here. The type has a single-installment
        /// cash condition and is enabled for PDV and online. If a type with the alias "FENNOVIO-"
        /// plus the upper-cased partner name already exists, its ID and payment conditions are
        /// kept, and Active is set to the opposite of its current value.
        /// </summary>
        public RalsaZo.Models.Financial.PaymentType SavePaymentType(PartnersEnum partner)
        {
            var eExistpaymentType = new PaymentTypeBusiness(installAttributes, logger).List();

            var existPaymentType = eExistpaymentType.
                FirstOrDefault(xpaymentType => xpaymentType.EcfAlias == "FENNOVIO-" + partner.ToString().ToUpper());

            PaymentType paymentType = new PaymentType()
            {
                PaymentTypeID = existPaymentType == null ? 0 : existPaymentType.PaymentTypeID,
                EcfAlias = $"FENNOVIO-{partner.ToString().ToUpper()}",
                Active = true,
                IsPaymentReturn = false,
                IsExchange = false,
                IsDeposit = false,
                IcoImage = null,
                IsPdv = true,
                Order = 0,
                OrderExchange = 0,
                IsTef = false,
                Code = null,
                WaitingPeriod = 0,
                IsPreDefined = false,
                IsOnline = true,
                StartContract = new DateTime(),
                EndContract = new DateTime(),
                Name = partner.ToString(),
                PaymentConditions = new List<PaymentCondition>()
            };

            PaymentCondition paymentCondition = new PaymentCondition()
            {
                Name = "À VISTA",
                InstallmentsQuantity = 1,
                IntervalDays = 0,
                IntervalFirstDay = 0,
                PercentInterest = 0,
                PercentAnticipation = 0,
                FixedTax = 0,
                IsActivePurchase = false,
                IsActiveSale = true
            };

            // This default condition is replaced below when a matching payment type already
            // exists.
            paymentType.PaymentConditions.Add(paymentCondition);

            if (existPaymentType != null)
            {
                paymentType.Active = !existPaymentType.Active;
                paymentType.PaymentConditions = existPaymentType.PaymentConditions;
            }

            return paymentType;

        }
        /// <summary>
        /// The base version does nothing and reports true.
        /// </summary>
        public virtual bool SaveSendAcceptEmail(bool acceptForm)
        {
            return true;
        }
    }
}
