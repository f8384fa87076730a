/*
 * Pairs a store's CNPJ or CPF with a store POS name, using snake_case names.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayCreateBox
    {
        public string store_cnpj_cpf { get; set; }

        public string store_pos_name { get; set; }
    }
}
