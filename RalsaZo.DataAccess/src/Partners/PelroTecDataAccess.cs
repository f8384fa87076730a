using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.PelroTec;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners
{
    /// <summary>
    /// Reads and writes partner credentials and their items through stored procedures, always
    /// scoped to the install's client ID taken from the injected install attributes.
    /// </summary>
    public class PelroTecDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        public PelroTecDataAccess(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Loads every credential for the install in one round trip. The second result set holds
        /// the items of all credentials, and each item is attached to its owner by matching
        /// credential IDs.
        /// </summary>
        public List<Credential> Get()
        {
            var parameter = new DynamicParameters();

            parameter.Add("installID", installAttributes.ClientId);

            var queryResult = Database.QueryMultiple<Credential, CredentialItems>(
                "PartnetPelroTecCredentialGet",
                parameter, logger, 180);

            var credentialList = queryResult.Result1;

            // A null or empty first result ends the call with a new empty list, so callers never
            // get null and the item set is not read.
            if (credentialList == null || credentialList.Count == 0)
            {
                return new List<Credential>();
            }

            var itemList = queryResult.Result2;

            foreach (var item in credentialList)
            {
                // Filtering the full item list once per credential costs credentials × items
                // comparisons; for example, 3 credentials and 20 items means 60 checks. A
                // credential with no matching items gets an empty list, not null.
                item.Items = itemList.Where(x => x.CredentialID == item.CredentialId).ToList();
            }

            return credentialList;
        }

        /// <summary>
        /// Returns null when no credential matches. Otherwise it uses the first row and attaches
        /// only the items that carry that row's ID.
        /// </summary>
        public Credential GetByCredential(string credentialID, string orderID = null)
        {
            var parameter = new DynamicParameters();

            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("CredentialID", credentialID);

            // The order filter is sent only for a non-empty order ID, so null and "" both run the
            // query without it.
            if (!string.IsNullOrEmpty(orderID))
            {
                parameter.Add("OrderID", orderID);
            }

            var queryResult = Database.QueryMultiple<Credential, CredentialItems>(
                "PartnetPelroTecCredentialGetByCredential",
                parameter, logger, 180);

            var credential = queryResult.Result1.FirstOrDefault();

            if (credential == null)
            {
                return null;
            }

            var items = queryResult.Result2;

            credential.Items = items.Where(x => x.CredentialID == credential.CredentialId).ToList();

            return credential;
        }

        /// <summary>
        /// Sends all credentials and their items in a single call as two table-valued parameters,
        /// so the procedure receives both sets together.
        /// </summary>
        public void Insert(List<Credential> credentialList)
        {
            var credentialParameter = CreateCredentialListParameter(credentialList);
            var itemParamenter = CreateCredentialItemListParameter(credentialList);

            var parameter = new DynamicParameters();

            parameter.Add("installID", installAttributes.ClientId);
            // These type names must match table types defined in the database, and each
            // DataTable's columns must follow the column order of its type.
            parameter.Add("PelroTecCredentialList", Database.GetTableValueParameter(credentialParameter, "dbo.PelroTecCredentialTableType"));
            parameter.Add("PelroTecCredentialItemList", Database.GetTableValueParameter(itemParamenter, "dbo.PelroTecCredentialItemTableType"));

            Database.Execute("PartnetPelroTecCredentialInsert",
                parameter, logger, 180);
        }

        /// <summary>
        /// Marks one credential as delivered, identified by its ID and type, plus its order when
        /// the credential has one.
        /// </summary>
        public void MarkAsDelivered(Credential credential)
        {
            var parameter = new DynamicParameters();

            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("CredentialID", credential.CredentialId);
            parameter.Add("CredentialType", credential.CredentialType);

            // Without an order value, the OrderID parameter is left out entirely rather than sent
            // as null.
            if (credential.OrderID.HasValue)
            {
                parameter.Add("OrderID", credential.OrderID);
            }

            Database.Execute("PartnetPelroTecCredentialUpdate",
                parameter, logger, 180);
        }

        private System.Data.DataTable CreateCredentialListParameter(List<Credential> credentialList)
        {
            var table = new System.Data.DataTable();

            table.Columns.Add("CredentialID", typeof(string));
            table.Columns.Add("Document", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Email", typeof(string));
            // OrderId and CredentialType are int columns; a credential without an order puts a
            // null value in its row.
            table.Columns.Add("OrderId", typeof(int));
            table.Columns.Add("OrderDate", typeof(DateTime));
            table.Columns.Add("CredentialType", typeof(int));
            
            // A null or empty list still produces a table with all columns and no rows, and that
            // table is passed on to the procedure.
            if (credentialList != null && credentialList.Count > 0)
            {
                foreach (var item in credentialList)
                {
                    // Row values are positional, so they must stay in the same order as the
                    // columns added above.
                    table.Rows.Add(item.CredentialId, 
                        item.ClientDocument, 
                        item.Name, 
                        item.Email,
                        item.OrderID ?? null,
                        item.OrderDate,
                        item.CredentialType);
                }
            }

            return table;
        }

        /// <summary>
        /// Flattens the items of every credential into one table, one row per item. Credentials
        /// whose item list is null or empty add no rows.
        /// </summary>
        private System.Data.DataTable CreateCredentialItemListParameter(List<Credential> credentialItemList)
        {
            var table = new System.Data.DataTable();

            table.Columns.Add("CredentialID", typeof(string));
            table.Columns.Add("OrderId", typeof(int));
            table.Columns.Add("Item", typeof(string));
            // Quantity is carried as a string column, matching the item table type rather than a
            // numeric type.
            table.Columns.Add("Quantity", typeof(string));
         
            if (credentialItemList != null && credentialItemList.Count > 0)
            {
                foreach (var credential in credentialItemList)
                {
                    if (credential.Items != null && credential.Items.Count > 0)
                    {
                        foreach (var item in credential.Items)
                        {
                            // The order ID comes from the owning credential, not from the item, so
                            // every item row of one credential shares that credential's order.
                            table.Rows.Add(item.CredentialID,
                                credential.OrderID ?? null,
                                item.ItemName,
                                item.Quantity);
                        }
                    }
                }
            }

            return table;
        }
    }
}
