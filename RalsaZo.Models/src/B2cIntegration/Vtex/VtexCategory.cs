/*
 * Describes a VTEX category that can nest. children holds sub-categories of the same type, so
 * walking a tree means recursing through that list. FatherCategoryId refers to another category by
 * id.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Keywords { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// hasChildren is set on its own and is not derived from the children list.
        /// </summary>
        public bool hasChildren{ get; set; }
        public string url { get; set; }
        public List<VtexCategory> children { get; set; }
        public string MetaTagDescription  { get; set; }
        public string AdWordsRemarketingCode  { get; set; }
        public string LomadeeCampaignCode  { get; set; }
        /// <summary>
        /// FatherCategoryId and GlobalCategoryId are nullable, so an unset id is null rather than
        /// 0.
        /// </summary>
        public int? FatherCategoryId  { get; set; }
        public int? GlobalCategoryId  { get; set; }
        public bool ShowInStoreFront  { get; set; }
        public bool ShowBrandFilter  { get; set; }
        public bool IsActive  { get; set; }
        public bool ActiveStoreFrontLink  { get; set; }
        public int? Score  { get; set; }
        public string StockKeepingUnitSelectionMode  { get; set; }

    }
}
