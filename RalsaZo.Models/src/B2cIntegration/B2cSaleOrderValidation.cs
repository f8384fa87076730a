/*
 * Pairs a SaleOrder with an Error flag and a Message describing the outcome.
 */
using RalsaZo.Models.Sale;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2CSaleOrderValidation
    {
        public SaleOrder SaleOrder { get; set; }
        public bool Error { get; set; }
        public string Message { get; set; }
    }
}
