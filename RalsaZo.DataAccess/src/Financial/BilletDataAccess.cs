/*
 * Reads and writes billets through stored procedures, and every call sends the install's ClientId.
 * Lookups go by internal ID, by partner billet ID together with partner, or list the billets of a
 * sale order. UpdateIssueInfo and Save both turn billets into rows of a
 * dbo.BilletIssueInfoTableType table via the private helper and call the same
 * BilletUpdateIssueInfo procedure. Save just wraps its one billet in a list. ConfirmBilletPayment
 * records a payment for a partner billet and hands back a billet ID taken from the procedure's
 * return value.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using RalsaZo.Models.Partners;

namespace RalsaZo.DataAccess.Financial
{
    public class BilletDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BilletDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Billet Get(int billetID)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("BilletID", billetID);

            return Database.QuerySingleOrDefault<Billet>("BilletGet", param, logger);
        }

        public Billet GetByPartnerId(string partnerBilletID, int partnerId)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("PartnerBilletID", partnerBilletID);
            param.Add("PartnerId", partnerId);

            // Both the partner's billet ID and the numeric partner ID are sent, so the lookup is
            // by the pair, not by the partner billet ID alone.
            return Database.QuerySingleOrDefault<Billet>("BilletGetByPartner", param, logger);
        }

        public void UpdateIssueInfo(List<Billet> updatableBilletList)
        {
            // All billets go in one table parameter, so a single procedure call covers the whole
            // list. A null or empty list sends a table with no rows.
            var updateInfo = CreateBilletIssueInfoListParameter(updatableBilletList);

            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("BilletIssueInfoList", Database.GetTableValueParameter(updateInfo, "dbo.BilletIssueInfoTableType"));

            Database.Execute("BilletUpdateIssueInfo", param, logger, 180);
        }

        public void Save(Billet billet)
        {
            // Same table type and procedure as UpdateIssueInfo, with exactly one row.
            var updateInfo = CreateBilletIssueInfoListParameter(new List<Billet>() { billet });

            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("BilletIssueInfoList", Database.GetTableValueParameter(updateInfo, "dbo.BilletIssueInfoTableType"));

            Database.Execute("BilletUpdateIssueInfo", param, logger, 180);
        }

        public void ConfirmBilletPayment(string partnerBilletId, PartnersEnum partner, BilletStatusEnum status, DateTime? paymentDate, decimal amount, decimal discount, decimal interest, decimal totalAmount, string ofxCode, out int billetId)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("PartnerBilletID", partnerBilletId);
            // The partner enum is sent as its integer value, while the status enum below is sent
            // as its name string.
            param.Add("PartnerId", (int)partner);
            param.Add("Status", status.ToString());
            // The decimal amounts are cast to double, so they reach the database as floating-point
            // values rather than exact decimals.
            param.Add("Amount", (double)amount);
            param.Add("Discount", (double)discount);
            param.Add("Interest", (double)interest);
            param.Add("TotalValue", (double)totalAmount);
            param.Add("OfxCode", ofxCode);
            // Registered with ReturnValue direction so it receives the procedure's RETURN result
            // rather than a result set.
            param.Add("ReturnValue", 0, DbType.Int32, ParameterDirection.ReturnValue);

            // PaymentDate is added only when it has a value; for null the procedure gets no
            // PaymentDate argument at all.
            if (paymentDate.HasValue)
            {
                param.Add("PaymentDate", paymentDate.Value);
            }

            Database.Execute("BilletPaymentConfirmation", param, logger, 180);

            // Read after Execute, since the return value is only set once the procedure has
            // finished.
            billetId = param.Get<int>("ReturnValue");
        }

        /// <summary>
        /// Builds the rows for dbo.BilletIssueInfoTableType. Values are placed by position, so the
        /// 24 columns here and the 24 values per row must stay in step. The Date column takes
        /// ExpireDate and BilletDescription takes Description, so the names do not match one to
        /// one.
        /// </summary>
        private DataTable CreateBilletIssueInfoListParameter(List<Billet> Items)
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("BilletID", typeof(int));
            dataTable.Columns.Add("PartnerID", typeof(int));
            dataTable.Columns.Add("PartnerBilletID", typeof(string));
            dataTable.Columns.Add("OurNumber", typeof(string));
            dataTable.Columns.Add("Url", typeof(string));
            dataTable.Columns.Add("PaidAt", typeof(DateTime));
            dataTable.Columns.Add("Status", typeof(string));
            dataTable.Columns.Add("Json", typeof(string));
            dataTable.Columns.Add("Linecode", typeof(string));
            dataTable.Columns.Add("Value", typeof(decimal));
            dataTable.Columns.Add("Date", typeof(DateTime));
            dataTable.Columns.Add("BilletDescription", typeof(string));
            dataTable.Columns.Add("EventID", typeof(int));
            dataTable.Columns.Add("ClientID", typeof(int));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Document", typeof(string));
            dataTable.Columns.Add("Email", typeof(string));
            dataTable.Columns.Add("Street", typeof(string));
            dataTable.Columns.Add("Number", typeof(string));
            dataTable.Columns.Add("Complement", typeof(string));
            dataTable.Columns.Add("District", typeof(string));
            dataTable.Columns.Add("City", typeof(string));
            dataTable.Columns.Add("State", typeof(string));
            dataTable.Columns.Add("Zipcode", typeof(string));

            // Null or empty input gives a table with columns only.
            if (Items != null && Items.Count > 0)
            {
                foreach (Billet i in Items)
                {
                    dataTable.Rows.Add(new object[] {
                        i.BilletID,
                        i.PartnerID,
                        i.PartnerBilletID,
                        i.OurNumber,
                        i.Url,
                        i.PaidAt,
                        i.Status,
                        i.Json,
                        i.Linecode,
                        i.Value,
                        i.ExpireDate,
                        i.Description,
                        i.EventID,
                        i.ClientID,
                        i.Name,
                        i.Document,
                        i.Email,
                        i.Street,
                        i.Number,
                        i.Complement,
                        i.District,
                        i.City,
                        i.State,
                        i.Zipcode
                    });
                }
            }

            return dataTable;
        }

        public List<Billet> BilletList(int saleOrderID)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("SaleOrderID", saleOrderID);

            // Returns the billets tied to one sale order within this install.
            return Database.Query<Billet>("BilletList", param, logger);
        }
    }
}
