/*
 * Gives stored-procedure access to tags for the current install, including lookups by ID or
 * external code, plain and paged listings, writes and a dependency listing. Unlike the size and
 * subcategory classes it uses no cache, so every call reaches the database and writes need no
 * invalidation. Each call sends installAttributes.ClientId as InstallID.
 */
using Dapper;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data.SqlClient;
using Tag = RalsaZo.Models.Sync.Tag;

namespace RalsaZo.DataAccess.Catalog
{
    public class TagDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TagDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Tag Get(int tagID)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("TagID", tagID);

            return Database.QuerySingleOrDefault<Tag>("TagGet", sqlParameters, this.logger);
        }

        public List<Tag> List()
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("InstallID", installAttributes.ClientId);

            return Database.Query<Tag>("TagList", sqlParameters, this.logger);
        }

        /// <summary>
        /// Defaults to page 1 of 20 rows. page and pageSize are sent as procedure parameters and
        /// are also handed to ExecutePagedList alongside those parameters.
        /// </summary>
        public PagedList<Tag> GetPagedList(int page = 1, int pageSize = 20, string name = null)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("Page", page);
            sqlParameters.Add("PageSize", pageSize);

            // Name is added only when it has text, so null and an empty string both leave the Name
            // parameter out entirely rather than sending an empty filter.
            if (!string.IsNullOrEmpty(name))
            {
                sqlParameters.Add("Name", name);
            }

            return Database.ExecutePagedList<Tag>("TagPagedList", page, pageSize, sqlParameters, this.logger);
        }

        public void Insert(Tag Tag)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("Name", Tag.Name);
            sqlParameters.Add("IsActive", Tag.IsActive);

            // The scalar from TagInsert is written back to Tag.TagID, so the passed object holds
            // the new key.
            Tag.TagID = Database.ExecuteScalar("TagInsert", sqlParameters, logger);
        }

        public void Update(Tag Tag)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("TagID", Tag.TagID);
            sqlParameters.Add("Name", Tag.Name);
            sqlParameters.Add("IsActive", Tag.IsActive);

            Database.Execute("TagUpdate", sqlParameters, logger, 180);
        }

        public void Delete(int tagID)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("TagID", tagID);

            Database.Execute("TagDelete", sqlParameters, logger, 180);
        }

        /// <summary>
        /// Returns the RecordDependencyItem rows that TagListDependencies reports for one tag.
        /// Delete does not call it, so a caller that wants this listing before deleting must
        /// request it separately.
        /// </summary>
        public List<RecordDependencyItem> ListDependencies(int tagID)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("TagID", tagID);

            return Database.Query<RecordDependencyItem>("TagListDependencies", sqlParameters, this.logger);
        }

        public Tag GetTagByExternalCode(string ExternalCode)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("ExternalCode", ExternalCode);

            // Looks the tag up by ExternalCode instead of TagID, through the same
            // single-or-default query as Get, so an unknown code yields the default result.
            return Database.QuerySingleOrDefault<Tag>("GetTagByExternalCode", sqlParameters, this.logger);
        }

    }
}
