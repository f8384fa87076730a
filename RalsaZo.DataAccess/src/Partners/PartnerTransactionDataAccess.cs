/*
 * Reads and writes partner transaction records through stored procedures, building Dapper
 * DynamicParameters and passing them with the logger to the shared Database helper. Nearly every
 * call adds the install's ClientId as InstallID, so lookups and writes are scoped to the current
 * install; GetByExternalReferenceUnkownInstall is the one call that leaves it out. Save is the
 * single public write path: it chooses Insert or Update by whether the ID is zero, then re-reads
 * the row with Get. Optional values are added only when present, so the procedures must accept
 * those parameters being absent.
 */
using System.Collections.Generic;
using System.Data;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners
{
    public class PartnerTransactionDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is sent as the InstallID parameter on every call except the
        /// unknown-install lookup.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PartnerTransactionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Loads one transaction by its own key within the current install; Save calls this after
        /// writing so its caller gets the row as stored.
        /// </summary>
        public PartnerTransaction Get(int partnerTransactionID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerTransactionID", partnerTransactionID);
            return Database.QuerySingleOrDefault<PartnerTransaction>("PartnerTransactionGet", p, this.logger);
        }


        /// <summary>
        /// Uses a first-or-default query with an explicit stored-procedure command type, so when
        /// several rows share the TransactionID only the first is returned. GetByTransactionIDList
        /// calls the same procedure and keeps every row.
        /// </summary>
        public PartnerTransaction GetByTransactionID(PartnersEnum partnerID, string transactionID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("TransactionID", transactionID);
            return Database.QueryFirstOrDefault<PartnerTransaction>("PartnerTransactionGetByTransactionID", p, this.logger, CommandType.StoredProcedure);
        }

        public List<PartnerTransaction> GetByTransactionIDList(PartnersEnum partnerID, string transactionID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("TransactionID", transactionID);
            return Database.Query<PartnerTransaction>("PartnerTransactionGetByTransactionID", p, this.logger);
        }

        /// <summary>
        /// Looks up the transaction tied to a sale order payment for one partner in the current
        /// install.
        /// </summary>
        public PartnerTransaction GetBySaleOrderPaymentID(PartnersEnum partnerID, int saleOrderPaymentID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("SaleOrderPaymentID", saleOrderPaymentID);
            return Database.QuerySingleOrDefault<PartnerTransaction>("PartnerTransactionGetBySaleOrderPaymentID", p, this.logger);
        }

        public virtual PartnerTransaction GetByExternalReference(PartnersEnum partnerID, string externalReference)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("ExternalReference", externalReference);
            return Database.QuerySingleOrDefault<PartnerTransaction>(
                "PartnerTransactionGetByExternalReference", p, this.logger);
        }

        /// <summary>
        /// Sends no InstallID, so the lookup is not limited to the current install and the
        /// PartnerTransactionEx rows may come from several installs; the transaction type narrows
        /// the match instead.
        /// </summary>
        public virtual List<PartnerTransactionEx> GetByExternalReferenceUnkownInstall(PartnersEnum partnerID, string externalReference, PartnerTransactionType partnerTransactionType)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("PartnerID", (int)partnerID);
            p.Add("ExternalReference", externalReference);
            p.Add("TransactionType", (int)partnerTransactionType);
            return Database.Query<PartnerTransactionEx>(
                "PartnerTransactionGetByExternalReferenceUnkownInstall", p, this.logger);
        }

        public virtual PartnerTransaction GetByCouponID(PartnersEnum partnerID, int couponID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("CouponID", couponID);
            return Database.QuerySingleOrDefault<PartnerTransaction>(
                "PartnerTransactionGetByCouponID", p, this.logger);
        }

        /// <summary>
        /// The long posInstallmentID is passed unchanged to a procedure whose name marks the rows
        /// as candidates for cancellation.
        /// </summary>
        public List<PartnerTransaction> GetListByCouponInstallment(PartnersEnum partnerID, long posInstallmentID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("PosInstallmentID", posInstallmentID);
            return Database.Query<PartnerTransaction>(
                "GetPartnerTransactionListByPosInstallmentIDToCancel", p, this.logger);
        }

        /// <summary>
        /// showOnlyWithPosTransactionId is a three-way filter: null omits PosTransactionIdExists
        /// entirely, true sends 1 and false sends 0. Keep these rules in step with
        /// GetCountByTransactionType so a count matches the list length.
        /// </summary>
        public List<PartnerTransaction> GetListByTransactionType(PartnersEnum partnerID, int transactionType, bool? showOnlyWithPosTransactionId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("TransactionType", transactionType);
            if (showOnlyWithPosTransactionId != null)
                p.Add("PosTransactionIdExists", showOnlyWithPosTransactionId.Value ? 1 : 0);
            return Database.Query<PartnerTransaction>(
                "PartnerTransactionListGetByTransactionType", p, this.logger);
        }

        /// <summary>
        /// Binds exactly the same parameters as GetListByTransactionType and returns the scalar the
        /// count procedure produces.
        /// </summary>
        public int GetCountByTransactionType(PartnersEnum partnerID, int transactionType, bool? showOnlyWithPosTransactionId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("TransactionType", transactionType);
            if (showOnlyWithPosTransactionId != null)
                p.Add("PosTransactionIdExists", showOnlyWithPosTransactionId.Value ? 1 : 0);
            return Database.ExecuteScalar(
                "PartnerTransactionListGetCountByTransactionType", p, this.logger);
        }

        /// <summary>
        /// Private, reached only through Save when PartnerTransactionID is zero. The scalar the
        /// insert procedure returns is taken as the new PartnerTransactionID.
        /// </summary>
        private int Insert(PartnerTransaction partnerTransaction)
        {

            DynamicParameters p = new DynamicParameters();
            p.Add("installID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerTransaction.PartnerID);
            p.Add("TransactionID", partnerTransaction.TransactionID);
            p.Add("ExternalReference", partnerTransaction.ExternalReference);
            p.Add("IsPayed", partnerTransaction.IsPayed);
            p.Add("IsCanceled", partnerTransaction.IsCanceled);

            // Document is sent only when it is non-empty.
            if (!string.IsNullOrEmpty(partnerTransaction.Document))
                p.Add("Document", partnerTransaction.Document);
            // Nullable IDs are skipped when null and strings when null or empty, so an empty
            // QRCode and a null one reach the procedure the same way.
            if (partnerTransaction.SaleOrderPaymentID != null)
                p.Add("SaleOrderPaymentID", partnerTransaction.SaleOrderPaymentID);
            if (partnerTransaction.PosInstallmentID != null)
                p.Add("PosInstallmentID", partnerTransaction.PosInstallmentID);
            if (!string.IsNullOrEmpty(partnerTransaction.PosTransactionID))
                p.Add("PosTransactionID", partnerTransaction.PosTransactionID);
            if (!string.IsNullOrEmpty(partnerTransaction.QRCode))
                p.Add("QRCode", partnerTransaction.QRCode);
            if (!string.IsNullOrEmpty(partnerTransaction.TransactionCpfCnpj))
                p.Add("TransactionCpfCnpj", partnerTransaction.TransactionCpfCnpj);
            // A CouponID of zero is treated as no coupon and is not sent.
            if (partnerTransaction.CouponID != 0)
                p.Add("CouponID", partnerTransaction.CouponID);
            p.Add("PaymentExternalCode", partnerTransaction.PaymentExternalCode);
            p.Add("IsPayed", partnerTransaction.IsPayed);
            p.Add("IsCanceled", partnerTransaction.IsCanceled);
            if (!string.IsNullOrEmpty(partnerTransaction.JsonResponse))
                p.Add("JsonResponse", partnerTransaction.JsonResponse);
            // Only the underlying value is sent, and only when a type has been set.
            if (partnerTransaction.TransactionType != null)
                p.Add("TransactionType", partnerTransaction.TransactionType.Value);
            return Database.ExecuteScalar("PartnerTransactionInsert", p, this.logger);
        }

        /// <summary>
        /// Private, reached only through Save for an existing ID. Unlike Insert it sends
        /// CancellationID and never Document, SaleOrderPaymentID, PosInstallmentID or
        /// PosTransactionID, so Save cannot change those fields after the insert.
        /// </summary>
        private void Update(PartnerTransaction partnerTransaction)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerID", partnerTransaction.PartnerID);
            p.Add("PartnerTransactionID", partnerTransaction.PartnerTransactionID);
            p.Add("ExternalReference", partnerTransaction.ExternalReference);
            p.Add("CancellationID", partnerTransaction.CancellationID);
            p.Add("IsPayed", partnerTransaction.IsPayed);
            p.Add("IsCanceled", partnerTransaction.IsCanceled);
            // As in Insert, an empty QRCode, TransactionCpfCnpj or JsonResponse is not passed at
            // all, so these parameters cannot carry an empty value to the update.
            if (!string.IsNullOrEmpty(partnerTransaction.QRCode))
                p.Add("QRCode", partnerTransaction.QRCode);
            if (!string.IsNullOrEmpty(partnerTransaction.TransactionCpfCnpj))
                p.Add("TransactionCpfCnpj", partnerTransaction.TransactionCpfCnpj);
            // A zero CouponID is left out here too.
            if (partnerTransaction.CouponID != 0)
                p.Add("CouponID", partnerTransaction.CouponID);
            p.Add("PaymentExternalCode", partnerTransaction.PaymentExternalCode);
            if (!string.IsNullOrEmpty(partnerTransaction.JsonResponse))
                p.Add("JsonResponse", partnerTransaction.JsonResponse);
            if (partnerTransaction.TransactionType != null)
                p.Add("TransactionType", partnerTransaction.TransactionType.Value);
            Database.Execute("PartnerTransactionUpdate", p, this.logger, 180);
        }

        /// <summary>
        /// Example: a new object with ID 0 goes to Insert; if the procedure returns 57, the
        /// object's ID becomes 57 and Get(57) is returned. An object with ID 57 goes to Update and
        /// is then re-read the same way. The caller should use the returned object, which reflects
        /// what the database holds.
        /// </summary>
        public virtual PartnerTransaction Save(PartnerTransaction partnerTransaction)
        {
            if (partnerTransaction.PartnerTransactionID == 0)
                partnerTransaction.PartnerTransactionID = Insert(partnerTransaction);
            else
                Update(partnerTransaction);

            return Get(partnerTransaction.PartnerTransactionID);
        }

        /// <summary>
        /// Writes only the JSON response of one transaction in the current install; a null or empty
        /// jsonResponse leaves the JsonResponse parameter out.
        /// </summary>
        public void SetJsonResponse(int partnerTransactionID, string jsonResponse)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", this.installAttributes.ClientId);
            p.Add("PartnerTransactionID", partnerTransactionID);
            if (!string.IsNullOrEmpty(jsonResponse))
                p.Add("JsonResponse", jsonResponse);
            Database.Execute("PartnerTransactionSetJsonResponse", p, this.logger, 180);
        }

        /// <summary>
        /// Like GetByTransactionID, this uses a first-or-default query with an explicit
        /// stored-procedure command type, so only the first matching row is returned when several
        /// share the value.
        /// </summary>
        public PartnerTransaction GetByLastOrderTransaction(PartnersEnum partnerID, string lastOrderTransaction)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", this.installAttributes.ClientId);
            p.Add("PartnerID", (int)partnerID);
            p.Add("lastOrderTransaction", lastOrderTransaction);
            return Database.QueryFirstOrDefault<PartnerTransaction>("PartnerTransactionGetByLastOrderTransaction", p, this.logger, CommandType.StoredProcedure);
        }
    }
}
