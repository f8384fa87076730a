/*
 * Reads and writes promotions through named database commands, passing installAttributes.ClientId
 * as InstallID on every call. GetPagedList and Get each read several result sets in one round
 * trip, then attach the matching Item objects to every promotion by ItemID and, when present,
 * TargetItemID. Save sends the promotion's fields, stores the returned ID on the passed object,
 * and reloads the record through Get so callers receive it with its items attached.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Sale
{
    public class PromotionDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PromotionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Optional filters are sent only when supplied, so an empty searchTerm behaves like null
        /// and is left out entirely.
        /// </summary>
        public PagedList<Promotion> GetPagedList(int page, int pageSize, string searchTerm = null, bool? isActive = null, bool? isNotExpired = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("searchTerm", searchTerm);
            }

            if (isActive.HasValue)
            {
                parameters.Add("isActive", isActive.Value);
            }

            if(isNotExpired.HasValue)
            {
                parameters.Add("isNotExpired", isNotExpired.Value);
            }

            // The first result set holds the page's promotions, the second the total row count,
            // and the third every item those promotions refer to.
            ResultMultiple<Promotion, int, Item> result = Database.QueryMultiple<Promotion, int, Item>("PromotionPagedList", parameters, logger, 180);
            List<Promotion> promotions = result.Result1.ToList();
            // Falls back to 0 when the count set is empty, so the paged list then reports no rows
            // in total.
            int count = result.Result2.FirstOrDefault();
            List<Item> items = result.Result3.ToList();

            PagedList<Promotion> pagedList = new PagedList<Promotion>(page, pageSize, count, promotions);

            foreach (Promotion promotion in pagedList.Items)
            {
                // First throws if a promotion's ItemID has no row in the item set, whereas a
                // missing target item below just leaves TargetItem null.
                promotion.Item = items.First(x => x.ItemID == promotion.ItemID);

                if(promotion.TargetItemID != null)
                {
                    promotion.TargetItem = items.FirstOrDefault(x => x.ItemID == promotion.TargetItemID.Value);
                }
            }

            return pagedList;
        }

        /// <summary>
        /// Returns null when no promotion matches the ID for this install, and in that case no
        /// items are attached.
        /// </summary>
        public Promotion Get(int promotionID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PromotionID", promotionID);

            ResultMultiple<Promotion, Item> result = Database.QueryMultiple<Promotion, Item>("PromotionGet", parameters, logger, 180);
            Promotion promotion = result.Result1.FirstOrDefault();

            if (promotion == null)
            {
                return promotion;
            }

            List<Item> items = result.Result2.ToList();

            // Uses the same lookup rules as the paged list: the main item must be present, and the
            // target item is optional.
            promotion.Item = items.First(x => x.ItemID == promotion.ItemID);

            if (promotion.TargetItemID != null)
            {
                promotion.TargetItem = items.FirstOrDefault(x => x.ItemID == promotion.TargetItemID.Value);
            }

            return promotion;
        }

        /// <summary>
        /// Nullable fields such as the target item, dates and times are left out of the parameters
        /// when they are unset, rather than sent as null.
        /// </summary>
        public Promotion Save(Promotion promotion)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("PromotionID", promotion.PromotionID);
            parameters.Add("PromotionType", promotion.PromotionType);
            parameters.Add("ItemAmount", promotion.ItemAmount);
            parameters.Add("ItemID", promotion.ItemID);
            parameters.Add("Benefit", promotion.Benefit);
            parameters.Add("IsSameItem", promotion.IsSameItem);
            parameters.Add("IsActive", promotion.IsActive);

            if(promotion.TargetItemID != null)
            {
                parameters.Add("TargetItemID", promotion.TargetItemID.Value);
            }

            if (promotion.StartDate.HasValue)
            {
                parameters.Add("StartDate", promotion.StartDate.Value);
            }

            if (promotion.EndDate.HasValue)
            {
                parameters.Add("EndDate", promotion.EndDate.Value);
            }

            if (promotion.StartTime.HasValue)
            {
                parameters.Add("StartTime", promotion.StartTime.Value);
            }

            if (promotion.EndTime.HasValue)
            {
                parameters.Add("EndTime", promotion.EndTime.Value);
            }

            // The passed promotion is updated with the returned ID, but the method returns a
            // separate instance freshly loaded by Get.
            promotion.PromotionID = Database.ExecuteScalar("PromotionSave", parameters, logger);

            return Get(promotion.PromotionID);
        }
    }
}
