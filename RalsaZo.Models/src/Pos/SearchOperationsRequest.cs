/*
 * Filters one POS's operations by kind. Each kind flag is nullable, so it can be left unset.
 */
namespace RalsaZo.Models.Pos
{
    public class SearchOperationsRequest
    {
        public int PosID { get; set; }
        public bool? InSale { get; set; }
        public bool? InOpen { get; set; }
        public bool? InClose { get; set; }
        public bool? InCashFree { get; set; }
        public bool? InCashIncrease { get; set; }
    }
}
