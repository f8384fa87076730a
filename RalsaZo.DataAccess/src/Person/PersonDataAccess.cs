/*
 * Looks up persons and users through stored procedures run by the shared Database helper. Each
 * call is scoped by installID from the injected InstallAttributes.ClientId and logged through the
 * injected logger. Autocomplete passes search text, Get fetches one person by id, and List returns
 * users rather than persons.
 */
using Dapper;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RalsaZo.DataAccess.Person
{
    public class PersonDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public PersonDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// searchTerm is sent as given, with no trimming or wildcard added here.
        /// </summary>
        public List<Models.Person.Person> Autocomplete(string searchTerm)
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            para.Add("SearchTerm", searchTerm);

            return Database.Query<RalsaZo.Models.Person.Person>("PersonAutocomplete", para, logger);
        }

        public RalsaZo.Models.Person.Person Get(int personID)
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            para.Add("personID", personID);

            return Database.QuerySingleOrDefault<RalsaZo.Models.Person.Person>("PersonGet", para, logger);
        }

        /// <summary>
        /// No filter beyond the install is sent.
        /// </summary>
        public List<Models.Person.User> List()
        {
            var para = new DynamicParameters();
            para.Add("installID", installAttributes.ClientId);
            return Database.Query<RalsaZo.Models.Person.User>("UserList", para, logger);
        }
    }
}
