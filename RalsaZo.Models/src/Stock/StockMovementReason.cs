/*
 * Pairs an integer reason ID with its Name string.
 */
namespace RalsaZo.Models.Stock
{
    public class StockMovementReason
    {
        public int ReasonID { get; set; }
        
        public string Name { get; set; }
    }
}
