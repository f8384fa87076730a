/*
 * Gives callers partner transactions keyed by partner plus a sale-order payment, coupon,
 * transaction ID, external reference or transaction type, and lets them save or cancel one. Every
 * call goes to the one PartnerTransactionDataAccess built in the constructor.
 * PartnerTransactionEx<T> adds a typed view of a transaction's JSON response. It deserializes
 * JsonResponse into T on first read, and it serializes the cached T back whenever JsonResponse is
 * read, so the raw text and the typed object stay in step.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;


namespace RalsaZo.Business.Partners
{
    public class PartnerTransactionBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        private readonly PartnerTransactionDataAccess partnerTransactionDataAccess;

        public PartnerTransactionBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            // The data-access object gets the same install attributes and logger given here, and
            // this is its only instance for the lifetime of this object.
            partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
        }

        public PartnerTransaction Get(int partnerTransactionID)
        {
            return this.partnerTransactionDataAccess.Get(partnerTransactionID);
        }

        /// <summary>
        /// The lookup key is chosen by precedence. When saleOrderInstallmentID has a value it wins,
        /// even if couponInstallmentID is also set. Otherwise couponInstallmentID is used, and both
        /// are looked up through GetBySaleOrderPaymentID. Example: (partner, null, 7) looks up 7.
        /// When both are null, nothing is queried and InvalidOperationException is thrown.
        /// </summary>
        public PartnerTransaction Get(PartnersEnum partnerID, int? saleOrderInstallmentID, int? couponInstallmentID)
        {
            if (saleOrderInstallmentID.HasValue)
            {
                return this.GetBySaleOrderPaymentID(partnerID, saleOrderInstallmentID.Value);
            }

            if (couponInstallmentID.HasValue)
            {
                return this.GetBySaleOrderPaymentID(partnerID, couponInstallmentID.Value);
            }

            throw new InvalidOperationException("Não foi possível localizar a transação.");
        }

        public List<PartnerTransaction> GetPartnerTransactionsByTransactionID(PartnersEnum partnerID, string transactionID)
        {
            return partnerTransactionDataAccess.GetByTransactionIDList(partnerID, transactionID);
        }

        public PartnerTransaction GetPartnerTransactionByTransactionID(PartnersEnum partnerID, string transactionID)
        {
            return partnerTransactionDataAccess.GetByTransactionID(partnerID, transactionID);
        }

        public PartnerTransaction GetBySaleOrderPaymentID(PartnersEnum partnerID, int saleOrderPaymentID)
        {
            return partnerTransactionDataAccess.GetBySaleOrderPaymentID(partnerID, saleOrderPaymentID);
        }

        public PartnerTransaction GetByExternalReference(PartnersEnum partnerID, string externalReference)
        {
            return partnerTransactionDataAccess.GetByExternalReference(partnerID, externalReference);
        }

        public List<PartnerTransactionEx> GetByExternalReferenceUnkownInstall(PartnersEnum partnerID, string externalReference, PartnerTransactionType partnerTransactionType)
        {
            return partnerTransactionDataAccess.GetByExternalReferenceUnkownInstall(partnerID, externalReference, partnerTransactionType);
        }


        public PartnerTransaction GetByCouponID(PartnersEnum partnerID, int couponID)
        {
            return partnerTransactionDataAccess.GetByCouponID(partnerID, couponID);
        }

        public List<PartnerTransaction> GetListByCouponInstallment(PartnersEnum partnerID, long COO)
        {
            return partnerTransactionDataAccess.GetListByCouponInstallment(partnerID, COO);
        }

        /// <summary>
        /// The enum reaches the data layer as its integer value, and a null
        /// showOnlyWithPosTransactionId is passed on as null.
        /// </summary>
        public List<PartnerTransaction> GetListByTransactionType(PartnersEnum partnerID, PartnerTransactionType transactionType, bool? showOnlyWithPosTransactionId = null)
        {
            return partnerTransactionDataAccess.GetListByTransactionType(partnerID, Convert.ToInt32(transactionType), showOnlyWithPosTransactionId);
        }

        /// <summary>
        /// Converts the transaction type the same way as GetListByTransactionType, but asks the
        /// data layer for a count instead of rows.
        /// </summary>
        public int GetCountByTransactionType(PartnersEnum partnerID, PartnerTransactionType transactionType, bool? showOnlyWithPosTransactionId = null)
        {
            return partnerTransactionDataAccess.GetCountByTransactionType(partnerID, Convert.ToInt32(transactionType), showOnlyWithPosTransactionId);
        }

        public PartnerTransaction Save(PartnerTransaction partnerTransaction)
        {
            return this.partnerTransactionDataAccess.Save(partnerTransaction);
        }

        /// <summary>
        /// Changes the caller's object by setting IsCanceled before saving, so the flag stays true
        /// on that instance even if Save throws. The result is whatever Save returns.
        /// </summary>
        public PartnerTransaction Cancel(PartnerTransaction partnerTransaction)
        {
            partnerTransaction.IsCanceled = true;

            return this.Save(partnerTransaction);
        }

    }

    /// <summary>
    /// T needs a parameterless constructor because the default constructor seeds Response with a
    /// new T.
    /// </summary>
    public class PartnerTransactionEx<T> : PartnerTransaction where T : class, new()
    {

        /// <summary>
        /// Cached typed response. Null means it has not been deserialized yet or was cleared by a
        /// write to JsonResponse.
        /// </summary>
        private T _response;

        /// <summary>
        /// Reads prefer the cached object. Once Response has been read or assigned, JsonResponse is
        /// that object serialized, so edits made through Response appear here without a separate
        /// write. With nothing cached it falls back to the stored raw text, which keeps the getter
        /// from calling back into Response.
        /// </summary>
        public override string JsonResponse
        {
            get
            {
                if (_response != null)
                    return _response.Serialize(false, false, false);
                else
                    return base.JsonResponse;
            }

            set
            {
                // Clearing the cache after storing the text makes the next Response read
                // deserialize the new JSON instead of returning the old object.
                base.JsonResponse = value;
                _response = null;
            }
        }
        public T Response
        {
            get
            {
                // Deserializes only when nothing is cached and there is text. With null or empty
                // JsonResponse it returns null.
                if (_response == null && !string.IsNullOrEmpty(JsonResponse))
                    _response = JsonResponse.Deserialize<T>();

                return _response;
            }

            set
            {
                _response = value;
            }
        }

        /// <summary>
        /// A fresh instance starts with an empty T, so its JsonResponse returns a serialized
        /// default T rather than null.
        /// </summary>
        public PartnerTransactionEx()
        {
            Response = new T();
        }

        /// <summary>
        /// Copies each listed field from the source but creates no T. JsonResponse is assigned
        /// through the overridden setter, which leaves the cache null, so Response deserializes the
        /// copied text on first access.
        /// </summary>
        public PartnerTransactionEx(PartnerTransaction partnerTransaction)
        {
            this.PartnerTransactionID = partnerTransaction.PartnerTransactionID;
            this.PartnerID = partnerTransaction.PartnerID;
            this.TransactionID = partnerTransaction.TransactionID;
            this.ExternalReference = partnerTransaction.ExternalReference;
            this.SaleOrderPaymentID = partnerTransaction.SaleOrderPaymentID;
            this.PosInstallmentID = partnerTransaction.PosInstallmentID;
            this.WorkOrderInstallmentID = partnerTransaction.WorkOrderInstallmentID;
            this.PaymentExternalCode = partnerTransaction.PaymentExternalCode;
            this.IsPayed = partnerTransaction.IsPayed;
            this.IsCanceled = partnerTransaction.IsCanceled;
            this.PosTransactionID = partnerTransaction.PosTransactionID;
            this.QRCode = partnerTransaction.QRCode;
            this.CancellationID = partnerTransaction.CancellationID;
            this.CouponID = partnerTransaction.CouponID;
            this.Document = partnerTransaction.Document;
            this.JsonResponse = partnerTransaction.JsonResponse;
            this.TransactionCpfCnpj = partnerTransaction.TransactionCpfCnpj;
            this.TransactionType = partnerTransaction.TransactionType;
        }
    }
}
