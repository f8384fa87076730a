/*
 * Holds an employee record: personal data, tax identifiers, contact details and waiter
 * credentials. It also holds lists of addresses, contacts, documents and bank details, plus an
 * optional linked User. There is no logic; every member is a settable property.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Person
{
    public class Employee
    {
        public int EmployeeID { get; set; }
        /// <summary>
        /// UserID is nullable, so an employee can exist without a user account. User holds the
        /// loaded object, and nothing here keeps it in step with UserID.
        /// </summary>
        public int? UserID { get; set; }
        public string OfficialName { get; set; }
        public string Name { get; set; }
        public bool Blocked { get; set; }

        public PersonEntityTypesEnum PersonEntityType { get; set; }

        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentIssuer { get; set; }
        public string DocumentState { get; set; }
        public DateTime? Birthday { get; set; }
        public PersonGendersEnum PersonGender { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Site { get; set; }
        public string Observation { get; set; }
        public string Code { get; set; }
        public bool Outsourced { get; set; }
        public List<EmployeeAddress> EmployeeAddressList { get; set; }
        public List<EmployeeContact> EmployeeContactList { get; set; }
        public List<EmployeeDocument> EmployeeDocumentList { get; set; }
        public List<EmployeeBankDetails> EmployeeBankDetailsList { get; set; }
        public User User { get; set; }
        /// <summary>
        /// Both waiter fields are optional and are set independently of each other.
        /// </summary>
        public int? WaiterNumber { get; set; }
        public string WaiterPassword { get; set; }
    }
}
