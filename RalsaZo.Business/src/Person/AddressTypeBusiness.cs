/*
 * Passes address-type reads, paged searches, saves and deletes straight to an
 * AddressTypeDataAccess, adding no checks of its own. Each call builds a fresh data-access object
 * from the stored install attributes and logger, so calls share nothing else.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using System.Collections.Generic;



namespace RalsaZo.Business.Person
{
    public class AddressTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public AddressTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public AddressType Get(int addressTypeID)
        {
            return new AddressTypeDataAccess(installAttributes, logger).Get(addressTypeID);
        }

        public List<AddressType> List()
        {
            return new AddressTypeDataAccess(installAttributes, logger).List();            
        }

        public PagedList<AddressType> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            return new AddressTypeDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm);            
        }

        public AddressType Save(AddressType addressType)
        {
            // An ID of zero marks a new record to insert, and any other ID is updated. The same
            // object is returned either way, so the caller sees any change the data access made to
            // it.
            if (addressType.AddressTypeID == 0)
            {
                new AddressTypeDataAccess(installAttributes, logger).Insert(addressType);
            }
            else
            {
                new AddressTypeDataAccess(installAttributes, logger).Update(addressType);
            }

            return addressType;
        }

        public void Delete(int addressTypeID)
        {
            new AddressTypeDataAccess(installAttributes, logger).Delete(addressTypeID);
        }
    }
}
