/*
 * Reads and writes invoice-party person records through stored procedures called with Dapper, and
 * every call in this class sends the install's ClientId as installID. The lookups (autocomplete,
 * load by id and the two existence checks) return PersonInvoice models. GetForInvoice reads two
 * result sets, the person and its addresses, and both existence checks reuse it to load the record
 * they find. Insert and update turn the address list into a DataTable sent as a table-valued
 * parameter. They add optional fields only when those fields have a value, and they time and log
 * the procedure call.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace RalsaZo.DataAccess.Person
{
    public class PersonInvoiceDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is sent as installID on every procedure call made by this
        /// class.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed into each Database call and also used directly to log the timing of insert and
        /// update.
        /// </summary>
        private readonly ILogger logger;

        public PersonInvoiceDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the rows of PersonInvoiceAutocomplete for the search term, which is passed
        /// unchanged; any matching rules belong to the procedure.
        /// </summary>
        public List<PersonInvoice> Autocomplete(string searchTerm)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("SearchTerm", searchTerm);

            return Database.Query<PersonInvoice>( "PersonInvoiceAutocomplete", dynamicParameters, logger);
        }

        public PersonInvoice GetForInvoice(int personInvoiceID)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("personInvoiceID", personInvoiceID);

            // The procedure returns two result sets: Result1 holds the person rows and Result2
            // holds the addresses.
            var result = Database.QueryMultiple<PersonInvoice, PersonInvoiceAddress>("PersonGetForInvoice", dynamicParameters, logger);

            // Only the first person row is used. When no row comes back the method returns null
            // and the address set is dropped.
            var personInvoice = result.Result1.FirstOrDefault();

            if (personInvoice != null)
            {
                personInvoice.PersonInvoiceAddressList = result.Result2;
            }

            return personInvoice;
        }

        /// <summary>
        /// Asks ClientCheckExists for a person ID that matches the entity type and documents. It
        /// returns null when nothing is found or the match is the same person, and otherwise loads
        /// that other record through GetForInvoice.
        /// </summary>
        public PersonInvoice CheckExists(int personInvoiceId, int personEntityType, string cpf, string cnpj)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("PersonEntityType", personEntityType);
            dynamicParameters.Add("Cpf", cpf);
            dynamicParameters.Add("Cnpj", cnpj);
            dynamicParameters.Add("PersonID", personInvoiceId);

            // QueryFirstOrDefault<int> gives 0 when the procedure returns no row, so 0 means no
            // match.
            var existsPersonInvoiceID = Database.QueryFirstOrDefault<int>("ClientCheckExists", dynamicParameters, logger);

            // Example: editing person 42 whose CPF matches only itself gives 42 == 42, so the
            // result is null; a match of 57 returns person 57's full record.
            if (existsPersonInvoiceID == personInvoiceId || existsPersonInvoiceID == 0)
            {
                return null;
            }
            else
            {
                return GetForInvoice(existsPersonInvoiceID);
            }
        }

        /// <summary>
        /// Every filter is optional. A parameter is added only when a value is given, so filters
        /// left out are not part of the call at all.
        /// </summary>
        public PersonInvoice CheckExistsForRecoveryInvoice(int? isClient = null, int? personEntityType = null, string cpf = null, string cnpj = null)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);

            if (personEntityType.HasValue)
                dynamicParameters.Add("PersonEntityType", personEntityType);

            if (cpf != null || !string.IsNullOrEmpty(cpf))
                dynamicParameters.Add("Cpf", cpf);

            if (cnpj != null)
                dynamicParameters.Add("Cnpj", cnpj);

            if (isClient.HasValue)
                dynamicParameters.Add("isClient", isClient);

            // As in CheckExists, 0 means no row came back.
            var existsPersonInvoiceID = Database.QueryFirstOrDefault<int>("CheckExistsForRecoveryInvoice", dynamicParameters, logger);

            if (existsPersonInvoiceID == isClient || existsPersonInvoiceID == 0)
            {
                return null;
            }
            else
            {
                // A found ID is loaded in full, addresses included.
                return GetForInvoice(existsPersonInvoiceID);
            }
        }

        /// <summary>
        /// Inserts the person and its addresses in one PersonInsertForInvoice call, then writes the
        /// ID the procedure returns back onto the passed object, where callers can read it after
        /// the call.
        /// </summary>
        public void InsertForInvoice(PersonInvoice personInvoice)
        {
            // Built first, so a null address list still gives an empty table with all sixteen
            // columns.
            var personInvoiceAddressList = CreateClientAddressListParameter(personInvoice.PersonInvoiceAddressList);

            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("PersonEntityType", (int)personInvoice.PersonEntityType);
            dynamicParameters.Add("OfficialName", personInvoice.OfficialName);

            if (!string.IsNullOrWhiteSpace(personInvoice.Phone))
            {
                dynamicParameters.Add("Phone", personInvoice.Phone);
            }

            if (!string.IsNullOrWhiteSpace(personInvoice.Email))
            {
                dynamicParameters.Add("Email", personInvoice.Email);
            }

            // Only the documents for the entity type are sent: CPF and document number for
            // individuals, CNPJ and IE otherwise. Blank values and a literal "0" are skipped.
            if (personInvoice.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrWhiteSpace(personInvoice.Cpf) && !personInvoice.Cpf.Equals("0"))
                {
                    dynamicParameters.Add("Cpf", personInvoice.Cpf);
                }

                if (!string.IsNullOrWhiteSpace(personInvoice.DocumentNumber) && !personInvoice.DocumentNumber.Equals("0"))
                {
                    dynamicParameters.Add("DocumentNumber", personInvoice.DocumentNumber);
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(personInvoice.Cnpj) && !personInvoice.Cnpj.Equals("0"))
                {
                    dynamicParameters.Add("Cnpj", personInvoice.Cnpj);
                }

                if (!string.IsNullOrWhiteSpace(personInvoice.Ie) && !personInvoice.Ie.Equals("0"))
                {
                    dynamicParameters.Add("Ie", personInvoice.Ie);
                }
            }

            // isClient is only ever sent as 1; for a non-client the parameter is left out instead
            // of being sent as 0.
            if (personInvoice.IsClient)
            {
                dynamicParameters.Add("isClient", 1);
            }

            dynamicParameters.Add("PersonInvoiceID", personInvoice.PersonInvoiceID);

            // Table-valued parameter columns are matched by position, so the DataTable's column
            // order must match dbo.PersonInsertForInvoiceTableType.
            dynamicParameters.Add("personInvoiceAddressList", Database.GetTableValueParameter(personInvoiceAddressList, "dbo.PersonInsertForInvoiceTableType"));

            var stopwatch = Stopwatch.StartNew();

            // Gives the new ID, or 0 if the procedure returns no row; that value is stored on the
            // object either way.
            var personInvoiceID = Database.QueryFirstOrDefault<int>("PersonInsertForInvoice", dynamicParameters, logger);

            stopwatch.Stop();
            // Logs the returned ID, the full parameter text and the elapsed milliseconds.
            logger.WriteMessage("PersonInvoice.PersonInsertForInvoice", $"New PersonInvoiceID={personInvoiceID} -- exec PersonInsertForInvoice ({Application.GetDapperParameteresText(dynamicParameters)})", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

            personInvoice.PersonInvoiceID = personInvoiceID;
        }

        /// <summary>
        /// Sends PersonUpdateForInvoice with the current values and the full address list. Unlike
        /// insert, it checks every document field whatever the entity type, and it reads nothing
        /// back.
        /// </summary>
        public void UpdateForInvoice(PersonInvoice personInvoice)
        {
            var personInvoiceAddressList = CreateClientAddressListParameter(personInvoice.PersonInvoiceAddressList);

            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("PersonInvoiceID", personInvoice.PersonInvoiceID);
            dynamicParameters.Add("PersonEntityType", (int)personInvoice.PersonEntityType);
            dynamicParameters.Add("OfficialName", personInvoice.OfficialName);

            if (!string.IsNullOrWhiteSpace(personInvoice.Phone))
            {
                dynamicParameters.Add("Phone", personInvoice.Phone);
            }

            if (!string.IsNullOrWhiteSpace(personInvoice.Email))
            {
                dynamicParameters.Add("Email", personInvoice.Email);
            }

            if (!string.IsNullOrWhiteSpace(personInvoice.Cpf) && !personInvoice.Cpf.Equals("0"))
            {
                dynamicParameters.Add("Cpf", personInvoice.Cpf);
            }

            if (!string.IsNullOrWhiteSpace(personInvoice.DocumentNumber) && !personInvoice.DocumentNumber.Equals("0"))
            {
                dynamicParameters.Add("DocumentNumber", personInvoice.DocumentNumber);
            }

            if (!string.IsNullOrWhiteSpace(personInvoice.Cnpj) && !personInvoice.Cnpj.Equals("0"))
            {
                dynamicParameters.Add("Cnpj", personInvoice.Cnpj);
            }

            if (!string.IsNullOrWhiteSpace(personInvoice.Ie))
            {
                dynamicParameters.Add("Ie", personInvoice.Ie);
            }

            if (personInvoice.IsClient)
            {
                dynamicParameters.Add("isClient", 1);
            }

            // Uses the update table type, whose column order must also match the DataTable built
            // below.
            dynamicParameters.Add("personInvoiceAddressList", Database.GetTableValueParameter(personInvoiceAddressList, "dbo.PersonUpdateForInvoiceTableType"));

            var stopwatch = Stopwatch.StartNew();

            Database.Execute("PersonUpdateForInvoice", dynamicParameters, logger);

            stopwatch.Stop();
            logger.WriteMessage("PersonInvoice.PersonUpdateForInvoice", $"exec PersonUpdateForInvoice ({Application.GetDapperParameteresText(dynamicParameters)})", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

        }

        /// <summary>
        /// Turns addresses into a DataTable for a table-valued parameter; the columns are added in
        /// a fixed order and each row's values follow that same order.
        /// </summary>
        private DataTable CreateClientAddressListParameter(List<PersonInvoiceAddress> personInvoiceAddressList)
        {
            var table = new DataTable();

            table.Columns.Add("PersonInvoiceAddressID", typeof(int));
            table.Columns.Add("PersonInvoiceID", typeof(int));
            table.Columns.Add("AddressTypeID", typeof(int));
            table.Columns.Add("AddressID", typeof(int));
            table.Columns.Add("Address", typeof(string));
            table.Columns.Add("Number", typeof(string));
            table.Columns.Add("Complement", typeof(string));
            table.Columns.Add("District", typeof(string));
            table.Columns.Add("City", typeof(string));
            table.Columns.Add("State", typeof(string));
            table.Columns.Add("Country", typeof(string));
            table.Columns.Add("Zipcode", typeof(string));
            table.Columns.Add("CityIbgeCode", typeof(int));
            table.Columns.Add("StateIbgeCode", typeof(int));
            table.Columns.Add("IsActive", typeof(int));
            table.Columns.Add("IsExterior", typeof(int));

            // A null or empty list gives a table with columns but no rows, so the procedure
            // receives an empty set instead of null.
            if (personInvoiceAddressList != null && personInvoiceAddressList.Count > 0)
            {
                foreach (var item in personInvoiceAddressList)
                {
                    // Values are placed by position, so reordering these arguments or the columns
                    // above puts data in the wrong column or makes the type conversion fail.
                    table.Rows.Add(
                        item.PersonInvoiceAddressID,
                        item.PersonInvoiceID,
                        item.AddressTypeID,
                        item.AddressID,
                        item.Address,
                        item.Number,
                        item.Complement,
                        item.District,
                        item.City,
                        item.State,
                        item.Country,
                        item.Zipcode,
                        item.CityIbgeCode,
                        item.StateIbgeCode,
                        item.IsActive,
                        item.IsExterior
                    );
                }
            }

            return table;
        }

    }
}
