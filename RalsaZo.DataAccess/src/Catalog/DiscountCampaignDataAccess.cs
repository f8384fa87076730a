/*
 * Reads and writes discount campaigns for the current install through stored procedures, called
 * via the Database helper with Dapper parameters. Every call sends installAttributes.ClientId as
 * installID, which scopes each procedure to one client. Insert and Update flatten a campaign's
 * rules, state list, coupons and email into DataTables and send them as table-valued parameters
 * alongside the scalar fields. Get rebuilds the same pieces from four result sets. Insert ends by
 * calling Get with the new ID, so callers receive the campaign as stored rather than the object
 * they passed in.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Catalog
{
    public class DiscountCampaignDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is sent as installID on every procedure call in this class.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed through to every Database call; the class itself writes no log entries.
        /// </summary>
        private readonly ILogger logger;

        public DiscountCampaignDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Loads one campaign and its child data in a single procedure call, and returns null when
        /// the procedure yields no campaign row.
        /// </summary>
        public DiscountCampaign Get(int discountCampaignID)
        {
            //Envio parametros
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("discountCampaignID", discountCampaignID);

            //Consulto no SP
            var result = Database.QueryMultiple<DiscountCampaign, DiscountCampaignRule, DiscountCampaignCoupon,DiscountCampaignEmail>("DiscountCampaignGet", parameters, logger, 180);
            // SingleOrDefault throws if the first result set holds more than one row, so the
            // procedure must return at most one campaign for the given ID.
            var discountCampaign = result.Result1.SingleOrDefault();
            // Child collections are attached only when the campaign exists; otherwise the other
            // three result sets are ignored.
            if (discountCampaign != null)
            {
                discountCampaign.DiscountCampaignRules = result.Result2.ToList();
                discountCampaign.DiscountCampaignCoupons = result.Result3.ToList();
                // Only the first email row is kept, and with no row the property is null.
                discountCampaign.DiscountCampaignEmail = result.Result4.FirstOrDefault();
            }

            //Retorno objeto
            return discountCampaign;
        }

        /// <summary>
        /// Each filter is sent only when it has a value, so the procedure sees the parameter as
        /// absent rather than null. Page and pageSize are always sent, and they are also passed
        /// directly to ExecutePagedList.
        /// </summary>
        public PagedList<DiscountCampaign> GetPagedList(int page = 1, int pageSize = 20, string name = null, DateTime? startDate = null, DateTime? endDate = null, bool? active = null, int? typeID = null, byte? configurationID = null)
        {
            //Envio parametros
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            //Paginação
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // An empty name counts as no filter, so name "" adds no parameter, the same as null.
            if (!string.IsNullOrEmpty(name))
            {
                parameters.Add("name", name);
            }

            if (startDate != null)
            {
                parameters.Add("startDate", startDate);
            }
            if (endDate != null)
            {
                parameters.Add("endDate", endDate);
            }

            if (active != null)
            {
                parameters.Add("active", active);
            }

            if (typeID != null)
            {
                parameters.Add("typeID", typeID);
            }

            if (configurationID != null)
            {
                parameters.Add("configurationID", configurationID);
            }

            return Database.ExecutePagedList<DiscountCampaign>("DiscountCampaignPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Saves a new campaign and returns it as reloaded by Get. The passed object's
        /// DiscountCampaignID is also overwritten with the value returned by the procedure.
        /// </summary>
        public DiscountCampaign Insert(DiscountCampaign discountCampaign)
        {
            //Parametro de Descontos
            DataTable rulesParameter = CreateDiscountCampaignRulesParameter(discountCampaign.DiscountCampaignRules);
            //UF
            DataTable ufParameter = CreateDiscountCampaignUfParameter(discountCampaign.States);
            //Cupons de Desconto
            DataTable couponParameter = CreateDiscountCampaignCouponListParameter(discountCampaign.DiscountCampaignCoupons);

            //Email Campanha de Desconto
            DataTable emailParameter = CreateDiscountCampaignEmail(discountCampaign.DiscountCampaignEmail);


            //Preenche os parâmetros
            //Envio parametros
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);             
            parameters.Add("name", discountCampaign.Name);
            // Date drops the time of day, so a StartDate at 14:30 is sent as the same day at
            // 00:00; EndDate is treated the same way.
            parameters.Add("startDate", discountCampaign.StartDate.Date);
            parameters.Add("endDate", discountCampaign.EndDate.Date);
            parameters.Add("type", discountCampaign.Type);
            parameters.Add("discountValue", discountCampaign.DiscountValue);
            parameters.Add("isPercentage", discountCampaign.IsPercentage);
            parameters.Add("minimumValue", discountCampaign.MinimumValue);
            parameters.Add("hasCoupons", discountCampaign.HasCoupons);
            parameters.Add("active", discountCampaign.Active);
            // Each DataTable goes out as a table-valued parameter of the named SQL type. An empty
            // table is still sent when the campaign has no rules, states, coupons or email.
            parameters.Add("discountCampaignRule", Database.GetTableValueParameter(rulesParameter, "dbo.DiscountCampaignRuleTableType"));
            parameters.Add("discountCampaignUF", Database.GetTableValueParameter(ufParameter, "dbo.DiscountCampaignUFTableType"));
            parameters.Add("discountCampainCoupon", Database.GetTableValueParameter(couponParameter, "dbo.DiscountCampaignCouponTableType"));
            parameters.Add("discountCampainEmail", Database.GetTableValueParameter(emailParameter, "dbo.DiscountCampaignEmailCampaign "));
            parameters.Add("configurationID", discountCampaign.ConfigurationID);

            //Executo no dapper
            discountCampaign.DiscountCampaignID = Database.ExecuteScalar("DiscountCampaignInsert", parameters, logger);
            // The reload returns whatever the procedure actually stored, not the values held in
            // memory.
            return Get(discountCampaign.DiscountCampaignID);
        }

        /// <summary>
        /// Writes every field and child table of the existing campaign identified by
        /// DiscountCampaignID. Nothing is reloaded afterwards, so the caller keeps its own object.
        /// </summary>
        public void Update(DiscountCampaign discountCampaign, bool? changeStatus)
        {
            //Parametro de Descontos
            DataTable rulesParameter = CreateDiscountCampaignRulesParameter(discountCampaign.DiscountCampaignRules);
            //UF
            DataTable ufParameter = CreateDiscountCampaignUfParameter(discountCampaign.States);
            //Cupons de Desconto
            DataTable couponParameter = CreateDiscountCampaignCouponListParameter(discountCampaign.DiscountCampaignCoupons);
            //Email Campanha de Desconto
            DataTable emailParameter = CreateDiscountCampaignEmail(discountCampaign.DiscountCampaignEmail);

            //Preenche os parâmetros
            //Envio parametros
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("discountCampaignID", discountCampaign.DiscountCampaignID);
            parameters.Add("name", discountCampaign.Name);
            parameters.Add("startDate", discountCampaign.StartDate.Date);
            parameters.Add("endDate", discountCampaign.EndDate.Date);
            parameters.Add("type", discountCampaign.Type);
            parameters.Add("discountValue", discountCampaign.DiscountValue);
            parameters.Add("minimumValue", discountCampaign.MinimumValue);
            parameters.Add("isPercentage", discountCampaign.IsPercentage);
            parameters.Add("hasCoupons", discountCampaign.HasCoupons);
            parameters.Add("active", discountCampaign.Active);
            //Se Status
            parameters.Add("changeStatus", changeStatus);
            parameters.Add("discountCampaignRule", Database.GetTableValueParameter(rulesParameter, "dbo.DiscountCampaignRuleTableType"));
            parameters.Add("discountCampaignUF", Database.GetTableValueParameter(ufParameter, "dbo.DiscountCampaignUFTableType"));
            parameters.Add("discountCampainCoupon", Database.GetTableValueParameter(couponParameter, "dbo.DiscountCampaignCouponTableType"));
            parameters.Add("discountCampainEmail", Database.GetTableValueParameter(emailParameter, "dbo.DiscountCampaignEmailCampaign "));
            parameters.Add("configurationID", discountCampaign.ConfigurationID);

            //Executo no dapper
            Database.Execute("DiscountCampaignUpdate", parameters, logger,180);
            return;
        }

        /// <summary>
        /// Deletes the campaign with this ID within the current install.
        /// </summary>
        public void Delete(int discountCampaignID)
        {
            //Envio parametros
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("discountCampaignID", discountCampaignID);

            //Executo a exclusão
            Database.Execute("DiscountCampaignDelete", parameters, logger, 180);
        }

        #region Metodos Auxiliares
        /// <summary>
        /// Cria os parametros das Regras da campanha de desconto
        /// </summary>
        private DataTable CreateDiscountCampaignRulesParameter(List<DiscountCampaignRule> DiscountCampaignRule)
        {
            // Builds one row per rule, with columns in the order of the SQL table type, because
            // table-valued parameters match columns by position. A null list gives an empty table
            // whose columns are still defined.
            var table = new DataTable();
            //Descrição das colunas do DataTable
            table.Columns.Add("DiscountCampaignRuleID", typeof(int));
            table.Columns.Add("Type", typeof(int));
            table.Columns.Add("ItemID", typeof(int));
            table.Columns.Add("EcommerceCategoryID", typeof(int));
            table.Columns.Add("EcommerceSubcategoryID", typeof(int));
            table.Columns.Add("Name", typeof(string));

            if (DiscountCampaignRule != null)
            {
                foreach (var dc in DiscountCampaignRule)
                {
                    //Adiciona os registro na datatable
                    table.Rows.Add
                    (
                        dc.DiscountCampaignRuleID,
                        dc.Type,
                        dc.ItemID,
                        dc.EcommerceCategoryID,
                        dc.EcommerceSubcategoryID,
                        dc.Name
                    );
                }
            }
            return table;
        }

        /// <summary>
        /// Cria os parametros das UFs da campanha de desconto
        /// </summary>
        private DataTable CreateDiscountCampaignUfParameter(string DiscountCampaignUf)
        {
            // Turns a semicolon-separated list of numeric state IDs into a one-column table. A
            // null string gives an empty table.
            var table = new DataTable();

            //Coluna do datatable
            table.Columns.Add("UfID", typeof(int));

            if (DiscountCampaignUf != null)
            {
                //Divide os ids separados por ;
                var ufs = DiscountCampaignUf.Split(';');
                if(ufs != null)
                {
                    foreach (var uf in ufs)
                    {
                        // Empty pieces from leading, trailing or doubled separators are skipped,
                        // so "12;;35;" gives the rows 12 and 35.
                        if (!string.IsNullOrEmpty(uf))
                        {
                            // int.Parse throws FormatException on a non-numeric piece. That aborts
                            // the whole Insert or Update before any procedure runs.
                            table.Rows.Add(int.Parse(uf));
                        }
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Cria os parametros dos cupons de desconto
        /// </summary>
        private DataTable CreateDiscountCampaignCouponListParameter(List<DiscountCampaignCoupon> DiscountCampainCoupon)
        {
            // Builds one row per coupon in the order ID, code, user. A null list gives an empty
            // table.
            var table = new DataTable();
            //Descrição das colunas do DataTable
            table.Columns.Add("discountCampaignCouponID", typeof(int));
            table.Columns.Add("code", typeof(string));
            table.Columns.Add("userID", typeof(int));
            if (DiscountCampainCoupon != null)
            {
                foreach (var coupon in DiscountCampainCoupon)
                {
                    //Adiciona os registro na datatable
                    table.Rows.Add
                    (
                        coupon.DiscountCampaignCouponID,
                        coupon.Code,
                        coupon.UserID
                    );
                }
            }
            return table;
        }

        /// <summary>
        /// Cria os parametros do email da campanha de desconto
        /// </summary>
        private DataTable CreateDiscountCampaignEmail(DiscountCampaignEmail discountCampainEmail)
        {
            // Holds at most one row, because a campaign carries a single email. A null email gives
            // an empty table with all eleven columns defined.
            var table = new DataTable();
            //Descrição das colunas do DataTable
            table.Columns.Add("discountCampaignEmailId", typeof(int));
            table.Columns.Add("discountCampaignId", typeof(int));
            table.Columns.Add("emailSubject", typeof(string));
            table.Columns.Add("emailTitle", typeof(string));
            table.Columns.Add("emailDescription", typeof(string));
            table.Columns.Add("emailColor", typeof(string));
            table.Columns.Add("emailMessage", typeof(string));
            table.Columns.Add("emailTextButton", typeof(string));
            table.Columns.Add("emailLinkButton", typeof(string));
            table.Columns.Add("emailColorButton", typeof(string));
            table.Columns.Add("emailUrlImage", typeof(string));

            if (discountCampainEmail != null)
            {
                //Adiciona os registro na datatable
                table.Rows.Add
                (
                    discountCampainEmail.DiscountCampaignEmailID,
                    discountCampainEmail.DiscountCampaignID,
                    discountCampainEmail.EmailSubject,
                    discountCampainEmail.EmailTitle,
                    discountCampainEmail.EmailDescription,
                    discountCampainEmail.EmailColor,
                    discountCampainEmail.EmailMessage,
                    discountCampainEmail.EmailTextButton,
                    discountCampainEmail.EmailLinkButton,
                    discountCampainEmail.EmailColorButton,
                    discountCampainEmail.EmailUrlImage
                );
                
            }
            return table;
        }
        #endregion
    }
}
