/*
 * Describes one item line; nothing here multiplies Quantity by UnitPrice into a total.
 */
namespace RalsaZo.Models.Partners
{
    public class MercadoPagoItem
    {
        public string CurrencyID { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public string Title { get; set; }
    }
}
