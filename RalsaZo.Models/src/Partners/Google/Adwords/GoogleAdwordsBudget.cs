/*
 * Budget record holding an ID, a name and a decimal value.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsBudget
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public decimal Value { get; set; }
    }
}
