using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using System.Collections.Generic;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// DocumentType Business
    /// </summary>
    public class DocumentTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DocumentTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Method used to retrieve DocumentType
        /// </summary>
        /// <param name="documentTypeID">DocumentType ID</param>
        /// <returns>DocumentType object</returns>
        public DocumentType Get(int documentTypeID)
        {
            // Each call creates its own data access instance, bound to the current install's
            // attributes.
            return new DocumentTypeDataAccess(installAttributes, logger).Get(documentTypeID);
        }

        /// <summary>
        /// Method used to retrieve all DocumentTypes
        /// </summary>
        /// <returns>List of DocumentType object</returns>
        public List<DocumentType> List()
        {
            return new DocumentTypeDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Method used to retrieve paginated DocumentTypes
        /// </summary>
        /// <param name="page">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="searchTerm">Name filter</param>
        /// <returns>List of DocumentType object</returns>
        public PagedList<DocumentType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            return new DocumentTypeDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm);
        }

        /// <summary>
        /// Method used to save DocumentType
        /// </summary>
        /// <param name="documentType">DocumentType object</param>
        /// <returns>DocumentType object</returns>
        public DocumentType Save(DocumentType documentType)
        {
            // An ID of 0 inserts a new record; any other value updates one. The object passed in
            // is returned as it is, without being reloaded.
            if (documentType.DocumentTypeID == 0)
            {
                new DocumentTypeDataAccess(installAttributes, logger).Insert(documentType);
            }
            else
            {
                new DocumentTypeDataAccess(installAttributes, logger).Update(documentType);
            }

            return documentType;
        }

        /// <summary>
        /// Method used to delete DocumentType
        /// </summary>
        /// <param name="documentTypeID">DocumentType ID</param>
        public void Delete(int documentTypeID)
        {
            // Delete does no dependency check here, so any constraint is left to the data layer.
            new DocumentTypeDataAccess(installAttributes, logger).Delete(documentTypeID);
        }
    }
}
