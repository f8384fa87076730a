/*
 * Currency data: a Tipo string plus two decimal amounts.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Currency
    {
        public string Tipo { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorPagamento { get; set; }
    }
}
