/*
 * The constructor presets currency "BRL" and a zero-shipping subtotal, so Subtotals is non-null
 * right after construction.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipAmount
    {
        public string Currency { get; set; }
        public MoipSubtotals Subtotals { get; set; }
        public MoipAmount()
        {
            Currency = "BRL";
            Subtotals = new MoipSubtotals();
        }
    }
}
