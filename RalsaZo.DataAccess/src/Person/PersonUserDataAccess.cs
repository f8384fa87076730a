/*
 * Stores the install context and logger passed to its constructor, the same pair the invoice data
 * access uses to scope and log its stored procedure calls.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Person
{
    public class PersonUserDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PersonUserDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
    }
}
