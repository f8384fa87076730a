/*
 * Tag CRUD, paging, lookup by external code and a dependency check, each forwarding to a new
 * TagDataAccess. Tag here is aliased to the Sync Tag model. GetRecordDependency wraps the
 * dependency list in a RecordDependency and fills the flag and message only when dependencies
 * exist.
 */
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Models.Catalog;
using System.Collections.Generic;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using Tag = RalsaZo.Models.Sync.Tag;

namespace RalsaZo.Business.Catalog
{
	public class TagBusiness
	{
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;
		public TagBusiness(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}


		public Tag Get(int TagID)
		{
			return new TagDataAccess(installAttributes, this.logger).Get(TagID);
		}

		public List<Tag> List()
		{
			return new TagDataAccess(installAttributes, this.logger).List();
		}

		/// <summary>
		/// Defaults to page 1 with 20 per page; a null searchTerm goes to the data access
		/// unchanged.
		/// </summary>
		public PagedList<Tag> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
		{
			return new TagDataAccess(installAttributes, this.logger).GetPagedList(page, pageSize, searchTerm);
		}


		public Tag Save(Tag tag)
		{
			// A TagID of 0 means a new tag to insert; any other ID is updated. The passed object
			// is returned without a re-read.
			if (tag.TagID == 0)
			{
				new TagDataAccess(installAttributes, this.logger).Insert(tag);
			}
			else
			{
				new TagDataAccess(installAttributes, this.logger).Update(tag);
			}

			return tag;
		}

		public void Delete(int TagID)
		{
			new TagDataAccess(installAttributes, this.logger).Delete(TagID);
		}

		public RecordDependency GetRecordDependency(int TagID)
		{
			// HasDependencies and Message keep their defaults when no dependencies are found; the
			// list itself is always assigned, even when empty.
			RecordDependency result = new RecordDependency();

			List<RecordDependencyItem> dependencies = new TagDataAccess(installAttributes, this.logger).ListDependencies(TagID);
			result.ListDependencies = dependencies;

			if (dependencies.Count > 0)
			{
				result.HasDependencies = true;
				// The message text is built from the found dependencies by
				// Database.GetRecordDependencyMessage.
				result.Message = Database.GetRecordDependencyMessage(dependencies, 20);
			}

			return result;
		}

		#region Imports
		/// <summary>
		/// Looks up a tag by its external code for imports; what comes back when no tag matches
		/// depends on the data access.
		/// </summary>
		public Tag GetTagByExternalCode(string ExternalCode)
		{
			return new TagDataAccess(installAttributes, this.logger).GetTagByExternalCode(ExternalCode);
		}
		#endregion
	}
}
