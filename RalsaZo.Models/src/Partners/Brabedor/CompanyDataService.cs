/*
 * Service entry: a description with its cost and unit value, with no codes.
 */
namespace RalsaZo.Models.Partners.Brabedor
{
    public class CompanyDataService
    {
        public string ItemDescription { get; set; }
        public decimal ItemCost { get; set; }
        public decimal ValueItemUnit { get; set; }
    }
}
