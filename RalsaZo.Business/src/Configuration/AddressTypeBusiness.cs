/*
 * Gives callers the address types, listing them and inserting new ones, by passing each request to
 * a data-access object built on every call from the install attributes and logger set in the
 * constructor. No validation happens here.
 */
using RalsaZo.DataAccess;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;
using System.Collections.Generic;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;

namespace RalsaZo.Business.Configuration
{
    public class AddressTypeBusiness
    {
        #region Constructors

        public AddressTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns all address types from data access.
        /// </summary>
        public List<AddressType> List()
        {
            var dataAccess = new AddressTypeDataAccess(installAttributes, logger);
            return dataAccess.List();
        }

        /// <summary>
        /// Always inserts. Passing an existing address type does not update it.
        /// </summary>
        public AddressType Save(AddressType addressType)
        {
            AddressTypeDataAccess dataAccess = new AddressTypeDataAccess(installAttributes, logger);
            // The object returned is whatever Insert gives back, not the argument. The Save
            // methods in the other configuration classes return their own input.
            return dataAccess.Insert(addressType);
        }

        #endregion
        
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;
    }
}
