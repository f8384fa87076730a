/*
 * Stores one PBM authorization under the current install and hands back the key the insert returns
 * in two ways: it sets PBMAuthBdID on the passed object and also returns it.
 * CouponItemPBMAuthDataAccess later sends that stored value as pbmAuthBdID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Pos
{
    public class PBMAuthDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PBMAuthDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public int Insert(PBMAuth pbmAuth)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // PBMAuthID is the caller's own identifier and is sent as input. It is separate from
            // PBMAuthBdID, which comes back from this insert.
            parameters.Add("pbmAuthID", pbmAuth.PBMAuthID);
            // PBMType is cast to int and sent as pbmTypeID. InvoiceModel likewise goes out under
            // the name invoiceModelID.
            parameters.Add("pbmTypeID", (int)pbmAuth.PBMType);
            parameters.Add("couponID", pbmAuth.CouponID);
            parameters.Add("invoiceDanfe", pbmAuth.InvoiceDanfe);
            parameters.Add("invoiceModelID", pbmAuth.InvoiceModel);
            parameters.Add("nsu", pbmAuth.Nsu);
            parameters.Add("authData", pbmAuth.AuthData);
            parameters.Add("pbmAuthorizationCode", pbmAuth.PbmAuthorizationCode);
            parameters.Add("transactionDate", pbmAuth.TransactionDate);
            parameters.Add("nfceAuthorizationCode", pbmAuth.NfceAuthorizationCode);

            var pbmAuthID = Database.ExecuteScalar(DatabaseEnum.RalsaZo, "PBMAuthInsert", parameters, logger, 180);
            pbmAuth.PBMAuthBdID = pbmAuthID;
            return pbmAuthID;
        }
    }
}
