/*
 * Builds the e-commerce category tree and passes category edits to the data layer. List loads
 * every category, the subcategories of those categories and the item summaries fetched with
 * List(true), then nests subcategories under their category and items under their subcategory in
 * memory. Get returns one category with its subcategories but attaches no items. Each method
 * creates a fresh data-access or business object from the stored install attributes and logger, so
 * no state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Business.Catalog;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;

namespace RalsaZo.Business.Ecommerce
{
    public class EcommerceCategoryBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceCategoryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<EcommerceCategory> List()
        {
            var ecommerceCategoryList = new EcommerceCategoryDataAccess(installAttributes, logger).List();

            var ecommerceSubcategoryList = new EcommerceSubcategoryDataAccess(installAttributes, logger).List(ecommerceCategoryList);

            var itemsList = new EcommerceItemSummaryBusiness(installAttributes, logger).List(true);

            // A category with no matching subcategory gets an empty list rather than null, which
            // the next loop relies on when it iterates each subcategory list.
            ecommerceCategoryList.ForEach(x => { x.EcommerceSubcategoryList = new List<EcommerceSubcategory>(ecommerceSubcategoryList.Where(c => c.EcommerceCategoryID == x.EcommerceCategoryID)); });

            ecommerceCategoryList.ForEach(x => {
                x.EcommerceSubcategoryList.ForEach(c =>
                {
                    // An item is attached only when both IDs match: an item with category 3 and
                    // subcategory 8 lands under subcategory 8 of category 3, and an item whose
                    // pair matches no loaded subcategory appears nowhere in the result.
                    c.ItemList = new List<EcommerceItemSummary>(itemsList.Where(z => z.EcommerceCategoryID == c.EcommerceCategoryID && z.EcommerceSubcategoryID == c.EcommerceSubcategoryID));
                });
            });

            return ecommerceCategoryList;
        }

        public EcommerceCategory Get(int categoryID)
        {
            var ecommerceCategory = new EcommerceCategoryDataAccess(installAttributes, logger).Get(categoryID);

            // The single category is wrapped in a list because the subcategory loader takes a list
            // of categories.
            ecommerceCategory.EcommerceSubcategoryList = new EcommerceSubcategoryDataAccess(installAttributes, logger).List(new List<EcommerceCategory> { ecommerceCategory });

            return ecommerceCategory;
        }

        public EcommerceCategory Save(EcommerceCategory ecommerceCategory)
        {
            // An ID of 0 marks a new category and any other value updates; the same instance
            // passed in is returned.
            if (ecommerceCategory.EcommerceCategoryID == 0)
            {
                new EcommerceCategoryDataAccess(installAttributes, logger).Insert(ecommerceCategory);
            }
            else
            {
                new EcommerceCategoryDataAccess(installAttributes, logger).Update(ecommerceCategory);
            }

            return ecommerceCategory;
        }

        public void Delete(int ecommerceCategoryID)
        {
            new EcommerceCategoryDataAccess(installAttributes, logger).Delete(ecommerceCategoryID);
        }

        public List<Item> EcommerceCategoryProducts(int ecommerceCategoryID)
        {
            return new EcommerceCategoryDataAccess(installAttributes, logger).EcommerceCategoryProducts(ecommerceCategoryID);
        }

        public List<EcommerceCategory> SaveListOrder(List<EcommerceCategory> ecommerceCategoryList)
        {
            return new EcommerceCategoryDataAccess(installAttributes, logger).SaveListOrder(ecommerceCategoryList);
        }

        public List<EcommerceItemSummary> ListItem(string searchTerm)
        {
            return new EcommerceItemSummaryBusiness(installAttributes, logger).ListByTerm(searchTerm);
        }
    }
}
