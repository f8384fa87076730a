using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// ClientType Business
    /// </summary>
    public class ClientTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ClientTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Method used to retrieve ClientType
        /// </summary>
        /// <param name="clientTypeID">ClientType ID</param>
        /// <returns>ClientType object</returns>
        public ClientType Get(int clientTypeID)
        {
            // Each call builds a fresh data access object from the install attributes, so no state
            // is kept between calls.
            return new ClientTypeDataAccess(installAttributes, logger).Get(clientTypeID);
        }

        /// <summary>
        /// Method used to retrieve all ClientTypes
        /// </summary>
        /// <returns>List of ClientType object</returns>
        public List<ClientType> List()
        {
            return new ClientTypeDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Method used to retrieve paginated ClientTypes
        /// </summary>
        /// <param name="page">Page number</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="searchTerm">Name filter</param>
        /// <returns>List of ClientType object</returns>
        public PagedList<ClientType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            return new ClientTypeDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm);
        }

        /// <summary>
        /// Method used to save ClientType
        /// </summary>
        /// <param name="clientType">ClientType object</param>
        /// <returns>ClientType object</returns>
        public ClientType Save(ClientType clientType)
        {
            // An ID of 0 marks a new record and goes to Insert; any other value updates the
            // existing row. The same object is returned, so any ID the insert assigns is visible
            // only if the data layer writes it back.
            if (clientType.ClientTypeID == 0)
            {
                new ClientTypeDataAccess(installAttributes, logger).Insert(clientType);
            }
            else
            {
                new ClientTypeDataAccess(installAttributes, logger).Update(clientType);
            }

            return clientType;
        }

        /// <summary>
        /// Method used to delete ClientType
        /// </summary>
        /// <param name="clientTypeID">ClientType ID</param>
        public void Delete(int clientTypeID)
        {
            new ClientTypeDataAccess(installAttributes, logger).Delete(clientTypeID);
        }

        /// <summary>
        /// Method used to retrieve price list data from ClientType
        /// </summary>
        /// <param name="clientTypeID">ClientType ID</param>
        /// <returns>ClientType object</returns>
        public ClientType PriceListGet(int clientTypeID)
        {
            return new ClientTypeDataAccess(installAttributes, logger).PriceListGet(clientTypeID);
        }

        /// <summary>
        /// Method used to save price list data from ClientType
        /// </summary>
        /// <param name="clientType">ClientType object</param>
        /// <returns>ClientType object</returns>
        public ClientType PriceListSave(ClientType clientType)
        {
            // One data access instance is reused here, so the insert or update and the reload
            // below share it.
            var clientTypeDataAccess = new ClientTypeDataAccess(installAttributes, logger);
            if (clientType.ClientTypeID == 0)
            {
                clientTypeDataAccess.PriceListInsert(clientType);
            }
            else
            {
                clientTypeDataAccess.PriceListUpdate(clientType);
            }

            // The price list is read back after saving, so the caller gets what was stored rather
            // than the object it sent. For an insert this relies on the ID having been set on the
            // object.
            return clientTypeDataAccess.PriceListGet(clientType.ClientTypeID);
        }
    }
}
