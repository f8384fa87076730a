/*
 * Reads and saves the waiter settings held on employee records for one install. Both methods scope
 * their procedure call by the install's ClientId and run it through the shared Database helper
 * with the logger.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Configuration;
using Employee = RalsaZo.Models.Person.Employee;

namespace RalsaZo.DataAccess.Person
{
    public class WaiterDataAccess
    {
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        public WaiterDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Employee> List()
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            // Results come back as Employee objects from the WaiterList procedure.
            return Database.Query<Employee>("WaiterList", parameters, logger: logger);
        }

        /// <summary>
        /// Only the employee's ID, waiter number and waiter password are sent, and no other
        /// Employee field reaches WaiterSave.
        /// </summary>
        public void Save(Employee employee)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("employeeID", employee.EmployeeID);
            parameters.Add("waiterNumber", employee.WaiterNumber);
            parameters.Add("waiterPassword", employee.WaiterPassword);

            Database.Query<Employee>("WaiterSave", parameters, logger: logger);
        }


    }
}
