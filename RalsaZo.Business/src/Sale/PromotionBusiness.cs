/*
 * Passes promotion paging, lookup and save requests straight to one data-access object, built from
 * the constructor's install attributes and logger, and adds no logic of its own.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Sale
{
    public class PromotionBusiness
    {
        private readonly PromotionDataAccess promotionDataAccess;

        public PromotionBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            promotionDataAccess = new PromotionDataAccess(installAttributes, logger);
        }

        /// <summary>
        /// The defaults ask for page 1 of 20 rows, and the search term and both flags are passed on
        /// as given, including null.
        /// </summary>
        public PagedList<Promotion> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, bool? isActive = null, bool? isNotExpired = null)
        {
            return promotionDataAccess.GetPagedList(page, pageSize, searchTerm, isActive, isNotExpired);
        }

        public Promotion Get(int promotionID)
        {
            return promotionDataAccess.Get(promotionID);
        }

        /// <summary>
        /// Callers receive the data-access result.
        /// </summary>
        public Promotion Save(Promotion promotion)
        {
            return promotionDataAccess.Save(promotion);
        }
    }
}
