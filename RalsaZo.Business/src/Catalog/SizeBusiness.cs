/*
 * Size catalog CRUD: each call forwards to a new SizeDataAccess built from the stored install
 * context and logger. Save chooses insert or update by SizeID and returns the same object it was
 * given, with no re-read.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;
using RalsaZo.Erp.Interfaces.Logging;
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Catalog
{
	public class SizeBusiness
	{
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;
		public SizeBusiness(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		#region CRUD
		public List<Size> List()
		{
			return new SizeDataAccess(installAttributes, logger).List();
		}


		public Size Get(int sizeID)
		{
			return new SizeDataAccess(installAttributes, logger).Get(sizeID);
		}
		public Size Save(Size size)
		{
			// A SizeID of 0 means a new size, so it is inserted; any other ID is updated.
			if (size.SizeID == 0)
			{
				new SizeDataAccess(installAttributes, logger).Insert(size);
			}
			else
			{
				new SizeDataAccess(installAttributes, logger).Update(size);
			}

			// Returns the caller's instance, so any ID set on it comes only from what Insert does
			// to that object.
			return size;
		}


		public void Delete(int sizeID)
		{
			new SizeDataAccess(installAttributes, logger).Delete(sizeID);
		}
		#endregion
	}
}
