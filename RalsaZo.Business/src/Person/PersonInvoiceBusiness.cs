/*
 * Reads, checks and saves invoice person records for the current tenant, each call creating a new
 * PersonInvoiceDataAccess with the install attributes and logger.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using System.Collections.Generic;

namespace RalsaZo.Business.Person
{
    /// <summary>
    /// PersonInvoice Business
    /// </summary>
    public class PersonInvoiceBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public PersonInvoiceBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Method used to autocomplete persons
        /// </summary>
        /// <param name="searchTerm">Search term</param>
        /// <returns>List of PersonInvoice object</returns>
        public List<PersonInvoice> Autocomplete(string searchTerm)
        {
            return new PersonInvoiceDataAccess(installAttributes, logger).Autocomplete(searchTerm);
        }

        /// <summary>
        /// Method used to retrieve invoice
        /// </summary>
        /// <param name="personInvoiceID">PersonInvoice ID</param>
        /// <returns>PersonInvoice object</returns>
        public PersonInvoice GetForInvoice(int personInvoiceID)
        {
            return new PersonInvoiceDataAccess(installAttributes, logger).GetForInvoice(personInvoiceID);
        }

        /// <summary>
        /// Passes the ID, the entity type and both CPF and CNPJ straight to the data access, which
        /// decides what counts as an existing record and returns it as a PersonInvoice.
        /// </summary>
        public PersonInvoice CheckExists(int personInvoiceID, int personEntityType, string cpf, string cnpj)
        {
            return new PersonInvoiceDataAccess(installAttributes, logger).CheckExists(personInvoiceID, personEntityType, cpf, cnpj);
        }

        /// <summary>
        /// Method used to save invoice
        /// </summary>
        /// <param name="personInvoice">PersonInvoice object</param>
        /// <returns>PersonInvoice object</returns>
        public PersonInvoice SaveForInvoice(PersonInvoice personInvoice)
        {
            // PersonInvoiceID 0 selects InsertForInvoice; any other ID selects UpdateForInvoice.
            if (personInvoice.PersonInvoiceID == 0)
            {
                new PersonInvoiceDataAccess(installAttributes, logger).InsertForInvoice(personInvoice);
            }
            else
            {
                new PersonInvoiceDataAccess(installAttributes, logger).UpdateForInvoice(personInvoice);
            }

            // Returns the record re-read through GetForInvoice by the object's PersonInvoiceID
            // rather than the object passed in, so the caller gets the values as stored.
            return GetForInvoice(personInvoice.PersonInvoiceID);
        }
    }
}
