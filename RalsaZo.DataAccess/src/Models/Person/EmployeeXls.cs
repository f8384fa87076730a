/*
 * An imported employee row in which every property, Erros included, is a string. Unlike ClientXls
 * and SupplierXls, it has no ids, no row number, no record operation and no comparison method.
 */
namespace RalsaZo.Models.Person
{
    public class EmployeeXls
    {
        /// <summary>
        /// Code is the only field here that neither ClientXls nor SupplierXls has.
        /// </summary>
        public string Code { get; set; }
        public string OfficialName { get; set; }
        public string Name { get; set; }
        public string PersonGender { get; set; }
        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentIssuer { get; set; }
        public string DocumentState { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Site { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public string Erros { get; set; }
    }
}
