using RalsaZo.Models.Catalog;
using RalsaZo.Models.Person;
using System.Collections.Generic;

namespace RalsaZo.Models.General
{
    public class ImportTableValidate
    {
        public List<RalsaZo.Models.Person.EmployeeXls> Employees { get; set; }
        public int ItemQuantity { get; set; }
        public string ProcessId { get; set; }
        public List<RalsaZo.Models.Catalog.ServiceXls> Services { get; set; }
        public List<RalsaZo.Models.Person.SupplierXls> Supliers { get; set; }
        public List<ImportValidationMessage> ValidationMessages { get; set; }
    }
}
