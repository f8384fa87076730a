/*
 * Handles catalog offer pages: paged listing, saving and deletion by ID. Each method creates an
 * OfferPageDataAccess from the install attributes and logger given to the constructor. Save always
 * inserts and returns the object that the insert returns.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Catalog
{
    public class OfferPageBusiness
    {
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public OfferPageBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public RalsaZo.Models.Common.PagedList<RalsaZo.Models.Catalog.OfferPage> GetPagedList(int page = 1, int pageSize = 20)
        {
            var offerPageDataAccess = new OfferPageDataAccess(installAttributes, logger);
            return offerPageDataAccess.GetPagedList(page, pageSize);
        }

        /// <summary>
        /// There is no update path here: every call goes through Insert, whatever the page's
        /// current ID.
        /// </summary>
        public OfferPage Save(OfferPage offerPage)
        {
            var offerPageDataAccess = new OfferPageDataAccess(installAttributes, logger);
            offerPage = offerPageDataAccess.Insert(offerPage);
            return offerPage;
        }

        /// <summary>
        /// The value is the ID of the offer page to remove.
        /// </summary>
        public void Delete(int value)
        {
            var offerPageDataAccess = new OfferPageDataAccess(installAttributes, logger);
            offerPageDataAccess.Delete(value);
        }
    }
}
