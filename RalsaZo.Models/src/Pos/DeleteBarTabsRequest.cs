/*
 * Gives a start and an end number that select the bar tabs to delete.
 */
namespace RalsaZo.Models.Pos
{
    public class DeleteBarTabsRequest
    {
        public int start { get; set; }
        public int end { get; set; }
    }
}
