/*
 * One order item. Quantity and prices are held as strings that nothing here parses or checks, and
 * linha is the only nullable number.
 */
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class LojaIntegradaSaleOrderItens
    {
        public string tipo { get; set; }
        public string produto_pai { get; set; }
        public string produto { get; set; }
        public string nome { get; set; }
        public string quantidade { get; set; }
        public string preco_cheio { get; set; }
        public string preco_venda { get; set; }
        public string preco_custo { get; set; }
        public string preco_subtotal { get; set; }
        public string sku { get; set; }
        public int? linha { get; set; }
    }
}
