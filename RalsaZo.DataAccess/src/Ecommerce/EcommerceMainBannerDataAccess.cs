/*
 * Wraps the stored procedures that read, create, change, delete and page main banner records for
 * one install. Every method builds a Dapper DynamicParameters set that includes the install's
 * ClientId, so each call is limited to the tenant given at construction. It then passes the
 * procedure name, the parameters and the logger to the Database helper. The two
 * constructor-injected fields are the only shared state, and the methods need no particular call
 * order.
 */
using Dapper;
using RalsaZo.Erp;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Utils;
using System;

namespace RalsaZo.DataAccess.Ecommerce
{
    public class EcommerceMainBannerDataAccess
    {

        /// <summary>
        /// Supplies ClientId, which every procedure call here sends to scope its work to this
        /// install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Handed to each Database call; this class never writes to it directly.
        /// </summary>
        private readonly ILogger logger;

        public EcommerceMainBannerDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }


        /// <summary>
        /// Obtém as informações do Banner
        /// </summary>
        /// <param name="mainBannerID"></param>
        /// <returns></returns>
        public EcommerceMainBanner Get(int mainBannerID)
        {
            //Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();
            // The banner ID alone does not select a row; the procedure also receives the install
            // ID, so the same number under another install is not found here.
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("MainBannerID", mainBannerID);

            //Retorna as informações
            return Database.QuerySingleOrDefault<EcommerceMainBanner>("EcommerceMainBannerGet", parameters, logger);
        }

        /// <summary>
        /// Salva o Banner
        /// </summary>
        /// <param name="ecommerceMainBanner"></param>
        /// <returns>MainBanner</returns>
        public int Insert(EcommerceMainBanner ecommerceMainBanner)
        {
            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();
            // Insert sends no MainBannerID; it returns, unchanged, whatever int the insert
            // procedure yields as its scalar result.
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("Title", ecommerceMainBanner.Title);
            parameters.Add("SubTitle", ecommerceMainBanner.SubTitle);
            parameters.Add("Link", ecommerceMainBanner.Link);
            parameters.Add("Image", ecommerceMainBanner.Image);
            parameters.Add("Text", ecommerceMainBanner.Text);
            // Dates go to the procedure exactly as the model holds them, with no check that
            // StartDate comes before EndDate.
            parameters.Add("StartDate", ecommerceMainBanner.StartDate);
            parameters.Add("EndDate", ecommerceMainBanner.EndDate);
            parameters.Add("IsActive", ecommerceMainBanner.IsActive);
            // Type and RedirectBannerType are bound as the model holds them, with no mapping done
            // here.
            parameters.Add("Type", ecommerceMainBanner.Type);
            parameters.Add("RedirectBannerType", ecommerceMainBanner.RedirectBannerType);
            parameters.Add("RedirectName", ecommerceMainBanner.RedirectName);

            // Executa o Procedure
            return Database.ExecuteScalar("EcommerceMainBannerInsert", parameters, logger);
        }

        /// <summary>
        /// Edita o Banner
        /// </summary>
        /// <param name="ecommerceMainBanner"></param>
        /// <returns>MainBanner</returns>
        public int Update(EcommerceMainBanner ecommerceMainBanner)
        {
            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();
            // Update sends the same field set as Insert, plus MainBannerID, so a new banner column
            // has to be added to both lists to stay consistent.
            parameters.Add("InstallID", installAttributes.ClientId);
            // This ID, together with the install ID, identifies the row the update procedure
            // changes.
            parameters.Add("MainBannerID", ecommerceMainBanner.MainBannerID);
            parameters.Add("Title", ecommerceMainBanner.Title);
            parameters.Add("SubTitle", ecommerceMainBanner.SubTitle);
            parameters.Add("Link", ecommerceMainBanner.Link);
            parameters.Add("Image", ecommerceMainBanner.Image);
            parameters.Add("Text", ecommerceMainBanner.Text);
            parameters.Add("StartDate", ecommerceMainBanner.StartDate);
            parameters.Add("EndDate", ecommerceMainBanner.EndDate);
            parameters.Add("IsActive", ecommerceMainBanner.IsActive);
            parameters.Add("Type", ecommerceMainBanner.Type);
            parameters.Add("RedirectBannerType", ecommerceMainBanner.RedirectBannerType);
            parameters.Add("RedirectName", ecommerceMainBanner.RedirectName);

            // Executa o Procedure
            return Database.ExecuteScalar("EcommerceMainBannerUpdate", parameters, logger);
        }

        /// <summary>
        /// Deleta o Banner
        /// </summary>
        /// <param name="mainBannerID"></param>
        public void Delete(int mainBannerID)
        {
            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();
            // Delete returns nothing, so the caller cannot tell from this method whether a row
            // matched.
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("MainBannerID", mainBannerID);

            // Executa o Procedure
            Database.Execute("EcommerceMainBannerDelete", parameters, logger);
        }

        /// <summary>
        /// Paginação do Banner
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="searchTerm"></param>
        /// <returns></returns>
        public PagedList<EcommerceMainBanner> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, DateTime? startDate = null, DateTime? endDate = null)
        {
            //Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();
            // page and pageSize are sent to the procedure here and are also passed separately to
            // ExecutePagedList below, so both receive the same values.
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // Optional filters are added only when set, so the procedure sees no parameter at all
            // for an absent filter. An empty searchTerm counts as absent, just as null does.
            if (!String.IsNullOrEmpty(searchTerm))
                parameters.Add("searchTerm", searchTerm);

            // The date keeps any time part it carries, because it is passed through without
            // truncation.
            if (startDate.HasValue)
                parameters.Add("startDate", startDate);

            if (endDate.HasValue)
                parameters.Add("endDate", endDate);

            // Hands back the PagedList built by ExecutePagedList from the procedure's rows and the
            // page values.
            return Database.ExecutePagedList<EcommerceMainBanner>("EcommerceMainBannerPagedList", page, pageSize, parameters, logger);

        }


    }
}
