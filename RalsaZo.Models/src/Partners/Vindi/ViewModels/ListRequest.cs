/*
 * Paging starts at page 1 with 25 items per page unless these are set.
 */
namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    public class ListRequest
    {
        public string query { get; set; }
        public int page { get; set; } = 1;
        public int per_page { get; set; } = 25;
    }
}
