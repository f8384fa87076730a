/*
 * Reads the install's e-commerce configuration and records its PagSeguro authorization, each
 * through one stored procedure. Both methods send the install's ClientId under the name id_omega
 * rather than installID. GetConfiguration returns a loosely typed DataTable, so callers find
 * values by column name.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System.Data;

namespace RalsaZo.DataAccess.Ecommerce
{
    public class EcommerceDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public DataTable GetConfiguration()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("id_omega", installAttributes.ClientId);

            IDataReader dataReader = Database.ExecuteReader("ec_all_sp_Configuration_get", parameters, logger);

            DataTable dtConfiguration = new DataTable();
            // The table's columns and their types come from whatever result set the procedure
            // returns, not from a schema defined here.
            dtConfiguration.Load(dataReader);

            return dtConfiguration;
        }

        /// <summary>
        /// Sends the authorization flag, token and public key for the install. A null code is sent
        /// as a null token.
        /// </summary>
        public void UpdatePagSeguroAuthorization(int ok, string code = null, string publicKey = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("id_omega", this.installAttributes.ClientId);
            // The int flag is passed through as given, without conversion.
            parameters.Add("in_AuthorizedPagSeguro", ok);
            parameters.Add("ds_PagSeguroToken", code);
            // Calling with only ok sends null for both the token and the public key.
            parameters.Add("ds_PagSeguroPublicKey", publicKey);

            Database.Execute("ec_sp_UpdatePagSeguroAuthorization", parameters, logger);
        }
    }
}
