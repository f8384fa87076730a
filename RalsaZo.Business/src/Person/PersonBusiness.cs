using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using System;
using System.Collections.Generic;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// Person Business
    /// </summary>
    public class PersonBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public PersonBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Method used to autocomplete persons
        /// </summary>
        /// <param name="searchTerm">Search term</param>
        /// <returns>List of Person object</returns>
        public List<Models.Person.Person> Autocomplete(string searchTerm)
        {
            // Each call reads straight from the data layer; nothing is cached.
            return new PersonDataAccess(installAttributes, logger).Autocomplete(searchTerm);
        }

        public Models.Person.Person Get(int personID)
        {
            return new PersonDataAccess(installAttributes, logger).Get(personID);
        }
        /// <returns>List of User object</returns>
        public List<User> List()
        {
            return new PersonDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Method used to retrieve person attribute
        /// </summary>
        /// <param name="personId">Person ID</param>
        /// <param name="attributeTypeId">Attribute type ID</param>
        /// <returns>PersonAttribute object</returns>
        public PersonAttribute GetPersonAttribute(int personId, int attributeTypeId)
        {
            // This reads one attribute, selected by person and attribute type.
            return new PersonAttributeDataAccess(installAttributes, logger).Get(personId, attributeTypeId);
        }

        /// <summary>
        /// Method used to insert or update person attribute
        /// </summary>
        /// <param name="personAttributeId">Person attribute ID</param>
        /// <param name="personId">Person ID</param>
        /// <param name="attributeTypeId">Attribute type ID</param>
        /// <param name="value">Attribute value</param>
        public void SavePersonAttribute(int personAttributeId, int personId, int attributeTypeId, string value)
        {
            new PersonAttributeDataAccess(installAttributes, logger).InsertUpdate(personAttributeId, personId, attributeTypeId, value);
        }
    }
}
