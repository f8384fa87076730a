/*
 * Pairs a budget status ID with its name.
 */
namespace RalsaZo.Models.Sale
{
    public class SaleBudgetStatus
    {
        public int SaleBudgetStatusID { get; set; }

        public string Name { get; set; }
    }
}
