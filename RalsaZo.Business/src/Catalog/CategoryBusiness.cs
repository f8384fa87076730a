/*
 * Serves catalog categories by creating a new CategoryDataAccess for each call from the stored
 * install attributes and logger, so the class keeps no other state between calls. Most methods
 * pass straight through to the data layer. List builds a full tree by loading categories,
 * subcategories and item summaries separately and joining them in memory. Save and CompleteSave
 * both treat a zero CategoryID as a new record.
 */
namespace RalsaZo.Business.Catalog
{
    using RalsaZo.DataAccess.Catalog;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Catalog;
    using RalsaZo.Models.Common;
    using System.Collections.Generic;
    using System.Linq;
    using Category = RalsaZo.Models.Sync.Category;
    using Subcategory = RalsaZo.Models.Sync.SubCategory;

    public class CategoryBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CategoryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The three loads are independent and are joined here: each category gets the
        /// subcategories with its CategoryID, then each subcategory gets the items matching both
        /// its CategoryID and SubcategoryID. For example, an item with CategoryID 3 and
        /// SubcategoryID 7 lands only under subcategory 7 of category 3. An item matching no
        /// subcategory appears nowhere in the tree.
        /// </summary>
        public List<Category> List()
        {
            List<Category> list = new CategoryDataAccess(this.installAttributes, this.logger).List();
            List<Subcategory> listSubcategory = new SubcategoryDataAccess(this.installAttributes, this.logger).List(null);
            List<ItemSummary> listItem = new ItemSummaryBusiness(this.installAttributes, this.logger).List(true);

            // This pass must run first, because the item pass below walks the SubcategoryList
            // lists assigned here.
            list.ForEach(x => x.SubcategoryList = new List<Subcategory>(from c in listSubcategory where c.CategoryID == x.CategoryID select c));
            list.ForEach(x =>
                x.SubcategoryList.ForEach(c => c.ItemList = new List<ItemSummary>(from z in listItem where z.CategoryID == c.CategoryID && z.SubcategoryID == c.SubcategoryID select z)));

            return list;
        }

        /// <summary>
        /// Unlike List, this attaches only subcategories, loaded for a one-element list holding the
        /// fetched category, and leaves their item lists unfilled.
        /// </summary>
        public Category Get(int categoryID)
        {
            Category response = new CategoryDataAccess(this.installAttributes, this.logger).Get(categoryID);
            response.SubcategoryList = new SubcategoryDataAccess(this.installAttributes, this.logger).List(new List<Category> { response });
            return response;
        }

        /// <summary>
        /// A zero CategoryID means insert and anything else means update; the caller's own instance
        /// is returned rather than a reloaded copy.
        /// </summary>
        public Category Save(Category category)
        {
            if (category.CategoryID == 0)
            {
                new CategoryDataAccess(this.installAttributes, this.logger).Insert(category);
            }
            else
            {
                new CategoryDataAccess(this.installAttributes, this.logger).Update(category);
            }

            return category;
        }

        public void Delete(int categoryID)
        {
            new CategoryDataAccess(this.installAttributes, this.logger).Delete(categoryID);
        }

        public List<Item> CategoryProducts(int categoryID)
        {
            return new CategoryDataAccess(this.installAttributes, this.logger).CategoryProducts(categoryID);
        }

        public List<Category> SaveListOrder(List<Category> categoryList)
        {            
            return new CategoryDataAccess(this.installAttributes, this.logger).SaveListOrder(categoryList);
        }

        public List<ItemSummary> ListItem(string searchTerm)
        {
            return new ItemSummaryBusiness(this.installAttributes, this.logger).ListByTerm(searchTerm);
        }

        public Category CompleteGet(int categoryID)
        {
            return new CategoryDataAccess(this.installAttributes, this.logger).CompleteGet(categoryID);
        }

        /// <summary>
        /// This uses the same zero-ID rule as Save, but the result comes from the data layer
        /// instead of being the passed instance.
        /// </summary>
        public Category CompleteSave(Category category)
        {
            if (category.CategoryID == 0)
            {
                return new CategoryDataAccess(this.installAttributes, this.logger).CompleteInsert(category);
            }
            else
            {
                return new CategoryDataAccess(this.installAttributes, this.logger).CompleteUpdate(category);
            }
        }

        public PagedList<Category> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            return new CategoryDataAccess(this.installAttributes, this.logger).GetPagedList(page, pageSize, searchTerm);
        }
    }
}
