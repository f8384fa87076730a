/*
 * Subcategory CRUD plus a listing of a subcategory's items, each call forwarding to a new
 * SubcategoryDataAccess. The Subcategory name here is an alias for the Sync SubCategory model, not
 * a Catalog type. Save picks insert or update by SubcategoryID and returns the object it was
 * passed.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using System.Collections.Generic;
using RalsaZo.Models.Common;
using Subcategory = RalsaZo.Models.Sync.SubCategory;

namespace RalsaZo.Business.Catalog
{
	public class SubcategoryBusiness
	{
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;
		public SubcategoryBusiness(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		#region CRUD
		public List<Subcategory> List()
		{
			return new SubcategoryDataAccess(installAttributes, logger).List();
		}


		public Subcategory Get(int subcategoryID)
		{
			return new SubcategoryDataAccess(installAttributes, logger).Get(subcategoryID);
		}
		public Subcategory Save(Subcategory subcategory)
		{
			// An ID of 0 marks a new subcategory to insert; any other ID is updated in place.
			if (subcategory.SubcategoryID == 0)
			{
				new SubcategoryDataAccess(installAttributes, logger).Insert(subcategory);
			}
			else
			{
				new SubcategoryDataAccess(installAttributes, logger).Update(subcategory);
			}

			return subcategory;
		}


		public void Delete(int subcategoryID)
		{
			new SubcategoryDataAccess(installAttributes, logger).Delete(subcategoryID);
		}


		/// <summary>
		/// Returns the items tied to the given subcategory, as fetched by the data access.
		/// </summary>
		public List<Item> SubcategoryProducts(int subcategoryID)
        {
			return new SubcategoryDataAccess(installAttributes, logger).SubcategoryProducts(subcategoryID);
		}
		#endregion
	}
}
