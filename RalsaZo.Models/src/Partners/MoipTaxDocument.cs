/*
 * Tax document pair: a Type such as CPF or CNPJ, as MoipCustomer sets it, and the Number.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipTaxDocument
    {
        public string Type { get; set; }
        public string Number { get; set; }
    }
}
