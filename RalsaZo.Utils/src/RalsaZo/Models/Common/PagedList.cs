using System.Collections.Generic;

namespace RalsaZo.Models.Common
{
    /// <summary>
    /// One page of a query: the page's items and where it stands among all the items.
    /// </summary>
    public class PagedList<T> : PagedList
    {
        public List<T> Items { get; set; }

        public PagedList(int page, int pageSize, int totalItems, List<T> items)
        {
            Page = page;
            ItemsPage = pageSize;
            TotalItems = totalItems;
            TotalPages = pageSize > 0 ? (totalItems + pageSize - 1) / pageSize : 0;
            Items = items;
        }
    }
}
