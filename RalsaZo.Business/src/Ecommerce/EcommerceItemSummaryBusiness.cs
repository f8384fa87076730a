/*
 * Passes item-summary queries and updates straight to the data layer, creating a new data-access
 * object per call. List takes a nullable category filter, which the category tree passes as true,
 * and ListByTerm serves the term search that EcommerceCategoryBusiness.ListItem exposes.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;

namespace RalsaZo.Business.Ecommerce
{
    public class EcommerceItemSummaryBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceItemSummaryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        
        public List<EcommerceItemSummary> List(bool? hasCategory)
        {
            return new EcommerceItemSummaryDataAccess(installAttributes, logger).List(hasCategory);
        }

        public List<EcommerceItemSummary> ListByTerm(string searchTerm)
        {
            return new EcommerceItemSummaryDataAccess(installAttributes, logger).ListByTerm(searchTerm);
        }

        public void Update(EcommerceItemSummary ecommerceItemSummary) 
        {
            new EcommerceItemSummaryDataAccess(installAttributes, logger).Update(ecommerceItemSummary);
        }
    }
}
