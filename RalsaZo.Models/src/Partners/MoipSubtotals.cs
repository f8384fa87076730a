/*
 * Subtotals with Shipping as an int, explicitly set to zero on construction.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipSubtotals
    {
        public int Shipping { get; set; }

        public MoipSubtotals()
        {
            Shipping = 0;
        }
    }
}
