/*
 * Brand catalog operations that each create a new BrandDataAccess from the stored install
 * attributes and logger and pass the call straight to it, so nothing is kept between calls beyond
 * those two fields. Save chooses insert or update from the brand ID, and GetRecordDependency turns
 * the data layer's dependency list into a result with a flag and a message.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using System.Collections.Generic;

namespace RalsaZo.Business.Catalog
{
	public class BrandBusiness
	{
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BrandBusiness( InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

		public Brand Get(int brandID)
		{
            return new BrandDataAccess(installAttributes, logger).Get(brandID);
		}

        public List<Brand> List()
        {
            return new BrandDataAccess(installAttributes, logger).List();
        }

		public PagedList<Brand> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
		{
            return new BrandDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm);
		}

		public Brand Save(Brand brand)
		{
			// An ID of 0 marks a brand not stored yet; any other value, negative ones included,
			// goes to Update. The same object is returned to the caller.
			if(brand.BrandID == 0)
			{
                new BrandDataAccess(installAttributes, logger).Insert(brand);
			}
			else
			{
                new BrandDataAccess(installAttributes, logger).Update(brand);
			}

			return brand;
		}

		public void Delete(int brandID)
		{
            new BrandDataAccess(installAttributes, logger).Delete(brandID);
		}

        public RecordDependency GetRecordDependency(int brandID)
        {
            RecordDependency dependency = new RecordDependency();

            var list = new BrandDataAccess(installAttributes, logger).ListDependencies(brandID);
            dependency.ListDependencies = list;

            // With an empty list the result keeps its default flag and message; otherwise the
            // message is built from the list, passing 20 to the helper.
            if (list.Count > 0)
            {
                dependency.HasDependencies = true;
                dependency.Message = Utils.Database.GetRecordDependencyMessage(list, 20);
            }

            return dependency;
        }

        public void SaveBrandImageUrl(int brandID, string imageUrl)
        {
            new BrandDataAccess(installAttributes, logger).UpdateBrandImageUrl(brandID, imageUrl);
        }
	}
}
