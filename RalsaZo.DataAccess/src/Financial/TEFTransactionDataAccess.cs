/*
 * Stores an electronic funds transfer (TEF) card transaction and reads it back by ID. Insert maps
 * the transaction's fields, plus the item amount and order origin passed alongside it, into
 * TEFTransactionInsert. It takes the new ID that the procedure returns and passes it to Get. The
 * returned object is therefore freshly read from the database, not the instance that was passed
 * in. Both calls are scoped by the install's ClientId.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.TEF;
using System.Data;

namespace RalsaZo.DataAccess.Financial
{
    public class TEFTransactionDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TEFTransactionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public TEFTransaction Insert(TEFTransaction transaction, decimal itemAmount, OrderOriginEnum origin, int originKey)
        {
            //Mapear o objeto que sera definido a quantidade de parametros	
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            // The provider enum is cast to int before it is sent, and Origin below is handled the
            // same way.
            parameters.Add("TEFProviderID", (int)transaction.TEFProvider);
            parameters.Add("TransactionJson", transaction.JsonData);
            parameters.Add("Provider", transaction.Provider);
            parameters.Add("NSU", transaction.NSU);
            parameters.Add("NSUHost", transaction.NSUHost);
            parameters.Add("TotalValue", transaction.TotalValue);
            parameters.Add("TransactionDate", transaction.TransactionDate);
            parameters.Add("MerchantID", transaction.MerchantID);
            parameters.Add("AuthCode", transaction.AuthCode);
            parameters.Add("CardBrand", transaction.CardBrand);
            parameters.Add("CardType", transaction.CardType);
            parameters.Add("FinancingType", transaction.FinancingType);
            parameters.Add("TerminalID", transaction.TerminalID);
            parameters.Add("ProductName", transaction.ProductName);
            // ItemAmount, Origin and OriginKey come from the method's arguments, not from the
            // transaction object.
            parameters.Add("ItemAmount", itemAmount);
            parameters.Add("Origin", (int)origin);
            parameters.Add("OriginKey", originKey);

            //Executar a query que retornar o ID Inserido		
            int lastInsertID = RalsaZo.Utils.Database.ExecuteScalar("TEFTransactionInsert", parameters, logger);

            // A second round trip loads the stored row, so the caller gets the values the database
            // actually saved. The passed transaction object is not updated with the new ID.
            return Get(lastInsertID);
        }
        public TEFTransaction Get(int tefTransactionID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("TefTransactionID", tefTransactionID);

            // Passes CommandType.StoredProcedure explicitly, unlike the other calls in this class.
            return RalsaZo.Utils.Database.QueryFirstOrDefault<TEFTransaction>("TEFTransactionGet", parameters, logger, CommandType.StoredProcedure);
        }
    }
}
