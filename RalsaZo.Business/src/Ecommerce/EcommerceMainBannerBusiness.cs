/*
 * Loads, pages, saves and deletes main banners through the data layer. Save inserts when the ID is
 * 0 and updates otherwise, then reloads the banner with Get using the integer the data layer
 * returned, so that value must be the banner's ID for the reload to find it.
 */
using System;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Common;
namespace RalsaZo.Business.Ecommerce
{
    public class EcommerceMainBannerBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceMainBannerBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public EcommerceMainBanner Get(int mainBannerID)
        {
           return new EcommerceMainBannerDataAccess(installAttributes, logger).Get(mainBannerID);
        }

        /// <summary>
        /// Defaults to the first page of 20; the search term and optional date range are passed
        /// through unchanged for the data layer to filter on.
        /// </summary>
        public PagedList<EcommerceMainBanner> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, DateTime? startDate = null, DateTime? endDate = null)
        {
            return new EcommerceMainBannerDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, startDate, endDate);
        }

        public EcommerceMainBanner Save(EcommerceMainBanner ecommerceMainBanner)
        {
            int reult;
            if(ecommerceMainBanner.MainBannerID == 0)
            {
                reult = new EcommerceMainBannerDataAccess(installAttributes, logger).Insert(ecommerceMainBanner);
            }
            else
            {
                reult = new EcommerceMainBannerDataAccess(installAttributes, logger).Update(ecommerceMainBanner);
            }

            return Get(reult);
        }

        public void Delete(int mainBannerID)
        {
             new EcommerceMainBannerDataAccess(installAttributes, logger).Delete(mainBannerID);
        }

    }
}
