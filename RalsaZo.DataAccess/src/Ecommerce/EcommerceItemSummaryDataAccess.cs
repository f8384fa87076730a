/*
 * Lists, searches and updates product summaries for the current install through stored procedures.
 * Each call sends the install's ClientId as installID. The two list methods add their filter only
 * when it is supplied; when no filter is given the parameter is left out of the call entirely.
 * Update writes the item's category and subcategory assignment from the summary object. No results
 * are cached.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Ecommerce
{
    public class EcommerceItemSummaryDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceItemSummaryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<EcommerceItemSummary> List(bool? hasCategory)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // A null hasCategory leaves the parameter out; true and false are both sent as given.
            if (hasCategory.HasValue)
            {
                parameters.Add("hasCategory", hasCategory);
            }

            return Database.Query<EcommerceItemSummary>("EcommerceItemSummaryList", parameters, logger);
        }

        public List<EcommerceItemSummary> ListByTerm(string searchTerm)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // Only null is checked, so an empty string is still sent as searchTerm.
            if (searchTerm != null)
            {
                parameters.Add("searchTerm", searchTerm);
            }

            return Database.Query<EcommerceItemSummary>("EcommerceItemSummaryListByTerm", parameters, logger);
        }

        public void Update(EcommerceItemSummary ecommerceItemSummary)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", ecommerceItemSummary.ItemID);
            // Both the category and the subcategory are taken from the object on every call. To
            // change one of them, the caller must still set the other to the value it should keep.
            parameters.Add("ecommerceCategoryID", ecommerceItemSummary.EcommerceCategoryID);
            parameters.Add("ecommerceSubcategoryID", ecommerceItemSummary.EcommerceSubcategoryID);

            Database.Execute("EcommerceItemSummaryUpdate", parameters, logger);
        }
    }
}
