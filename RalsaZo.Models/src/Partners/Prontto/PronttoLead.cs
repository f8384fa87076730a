/*
 * Holds one lead's company data (name, CNPJ, employee count) and a responsible contact's name,
 * email and phone.
 */
namespace RalsaZo.Models.Partners.Prontto
{
    public class PronttoLead
    {
        public string CompanyName { get; set; }
        public string CNPJ { get; set; }
        public int EmployeesNumber { get; set; }
        public string ResponsibleName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
