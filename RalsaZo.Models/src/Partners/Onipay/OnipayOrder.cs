using RalsaZo.Models.Person;
using RalsaZo.Models.Sale;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// A sale order as Onipay receives it (built from the SaleOrder's JSON).
    /// </summary>
    public class OnipayOrder : SaleOrder
    {
        /// <summary>
        /// The client's CNPJ when it is a legal person, else its CPF.
        /// </summary>
        public string GetVatNumber()
        {
            return Client?.PersonEntityType == PersonEntityTypesEnum.Legal ? Client.Cnpj : Client?.Cpf;
        }
    }
}
