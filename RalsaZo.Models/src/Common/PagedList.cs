/*
 * Abstract base carrying paging counters: total items, current page, page count and items per
 * page.
 */
namespace RalsaZo.Models.Common
{
    [IgnoreAngularGenerator]
    public abstract class PagedList
    {
        public int TotalItems { get; set; }
        public int Page { get; set; }
        public int TotalPages { get; set; }
        public int ItemsPage { get; set; }
    }
}
