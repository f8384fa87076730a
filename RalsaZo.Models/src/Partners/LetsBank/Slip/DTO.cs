/*
 * Used for fine and interest settings: an amount, a day count and an optional percentage.
 */
namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class DTO
    {
        public decimal amount { get; set; }
        public int daysFor { get; set; }
        public decimal? percentage { get; set; }
    }
}
