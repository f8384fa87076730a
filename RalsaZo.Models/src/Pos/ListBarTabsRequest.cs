/*
 * Pages a bar tab listing by page number and page size.
 */
namespace RalsaZo.Models.Pos
{
    public class ListBarTabsRequest
    {
        public int page { get; set; }
        public int size { get; set; }
    }
}
