/*
 * Saves only the waiters whose top-level fields differ from what is currently stored. The stored
 * list is read once, each incoming employee is matched to it by ID, and a differing match is saved
 * through the same data access object.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using KellermanSoftware.CompareNetObjects;
using Employee = RalsaZo.Models.Person.Employee;

namespace RalsaZo.Business.Person
{
    public class WaiterBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public WaiterBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Employee> SaveWaiters(List<Employee> employees)
        {
            WaiterDataAccess waiterDA = new WaiterDataAccess(installAttributes, logger);
            // The stored list is read once, before any save. If the input repeats an ID, each copy
            // is compared with the original stored row.
            List<Employee> _employees = waiterDA.List();
            foreach (Employee employee in employees)
            {
                // This is null when no stored employee has the ID. A null compared with an
                // employee counts as unequal, so a new waiter is always saved.
                Employee currentEmployee = _employees.FirstOrDefault(e => e.EmployeeID == employee.EmployeeID);
                // With CompareChildren off, only direct members are compared. A change only inside
                // a child object or collection does not trigger a save.
                CompareLogic compareLogic = new CompareLogic() { Config = { CompareChildren = false } };
                var result = compareLogic.Compare(currentEmployee, employee);
                if (!result.AreEqual)
                {
                    waiterDA.Save(employee);
                }
            }
            // Returns the input list as it came in, whether or not anything was saved.
            return employees;
        }
    }
}
