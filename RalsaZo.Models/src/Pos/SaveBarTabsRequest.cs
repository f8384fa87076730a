/*
 * Gives a start and an end number for the bar tabs to save.
 */
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Pos
{
    public class SaveBarTabsRequest
    {
        public int start { get; set; }
        public int end { get; set; }
    }
}
