/*
 * A buyer with a name, a company, contact details, CNPJ and CPF kept as strings, and a nested
 * address object.
 */
namespace RalsaZo.Models.Partners.BCash
{
    public class BcashBuyer
    {
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public string CellPhone { get; set; }
        public string Phone { get; set; }
        public BcashBuyerAddress Address { get; set; }
    }
}
