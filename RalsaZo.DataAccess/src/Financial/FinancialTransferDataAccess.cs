/*
 * Reads, creates and changes transfers between two financial accounts for the current
 * installation. Each method sends the installation's ClientId with its parameters. TransferInsert
 * and TransferUpdate take the integer returned by their command as a transfer ID and reload that
 * row through Get, so callers receive the stored record rather than the object they passed in.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Financial
{
    public class FinancialTransferDataAccess
    {
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        public FinancialTransferDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Loads one transfer by ID within the current installation's ClientId.
        /// </summary>
        public FinancialTransfer Get(int transferID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", installAttributes.ClientId);
            p.Add("transferID", transferID);

            return Database.QuerySingleOrDefault<FinancialTransfer>("TransferGet", p, logger);
        }

        /// <summary>
        /// Sends every field except TransferID; the scalar the command returns is used as the new
        /// transfer's ID.
        /// </summary>
        public FinancialTransfer TransferInsert(FinancialTransfer financialTransfer)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", installAttributes.ClientId);
            p.Add("Date", financialTransfer.Date);
            p.Add("Value", financialTransfer.Value);
            p.Add("Document", financialTransfer.Document);
            p.Add("Observation", financialTransfer.Observation);
            p.Add("OriginAccountID", financialTransfer.OriginAccountID);
            p.Add("TargetAccountID", financialTransfer.TargetAccountID);
            p.Add("PaymentTypeID", financialTransfer.PaymentTypeID);

            int key = Database.ExecuteScalar("TransferInsert", p, logger);
            // The returned object comes from a fresh read by key, so it reflects the stored row
            // rather than financialTransfer.
            return Get(key);
        }

        public FinancialTransfer TransferUpdate(FinancialTransfer financialTransfer)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", installAttributes.ClientId);
            p.Add("TransferID", financialTransfer.TransferID);
            p.Add("Date", financialTransfer.Date);
            p.Add("Value", financialTransfer.Value);
            p.Add("Document", financialTransfer.Document);
            p.Add("Observation", financialTransfer.Observation);
            p.Add("OriginAccountID", financialTransfer.OriginAccountID);
            p.Add("TargetAccountID", financialTransfer.TargetAccountID);
            p.Add("PaymentTypeID", financialTransfer.PaymentTypeID);

            // The update command's scalar result, not financialTransfer.TransferID, decides which
            // row Get reloads.
            int key = Database.ExecuteScalar("TransferUpdate", p, logger);
            return Get(key);
        }

    }
}
