/*
 * Creates, updates, deletes, fetches, lists and pages document types through stored procedures,
 * with every call limited to the install's ClientId. Insert writes the scalar returned by its
 * procedure back into the passed DocumentType's DocumentTypeID, so callers read the new ID from
 * the object they passed in. The paged list adds a name filter only when a search term is given.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Person
{
    public class DocumentTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DocumentTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void Insert(DocumentType documentType)
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("installID", installAttributes.ClientId);
            paramOut.Add("name", documentType.Name);
            // The caller's object is changed in place; this method returns nothing, so the ID can
            // only be read from documentType afterwards.
            documentType.DocumentTypeID = Database.ExecuteScalar("DocumentTypeInsert", paramOut, logger);
        }

        public void Update(DocumentType documentType)
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("installID", installAttributes.ClientId);
            paramOut.Add("documentTypeID", documentType.DocumentTypeID);
            paramOut.Add("name", documentType.Name);
            Database.Execute("DocumentTypeUpdate", paramOut, logger);
        }

        public void Delete(int documentTypeID)
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("installID", installAttributes.ClientId);
            paramOut.Add("documentTypeID", documentTypeID);
            Database.Execute("DocumentTypeDelete", paramOut, logger);
        }

        public DocumentType Get(int documentTypeID)
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("installID", installAttributes.ClientId);
            paramOut.Add("documentTypeID", documentTypeID);
            return Database.QuerySingleOrDefault<DocumentType>("DocumentTypeGet", paramOut, logger);
        }

        public List<DocumentType> List()
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("installID", installAttributes.ClientId);
            return Database.Query<DocumentType>("DocumentTypeList", paramOut, logger);
        }

        /// <summary>
        /// Defaults give the first page of 20 items with no filter.
        /// </summary>
        public PagedList<DocumentType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("installID", installAttributes.ClientId);
            paramOut.Add("page", page);
            paramOut.Add("pageSize", pageSize);
            // Null and empty search terms both leave the name parameter out entirely instead of
            // sending an empty value.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                paramOut.Add("name", searchTerm);
            }
            // page and pageSize go into the parameter set and are also passed to ExecutePagedList
            // on their own.
            return Database.ExecutePagedList<DocumentType>("DocumentTypePagedList", page, pageSize, paramOut, logger);
        }
    }
}
