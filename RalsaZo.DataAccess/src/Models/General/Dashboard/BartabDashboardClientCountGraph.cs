/*
 * An empty class with no properties.
 */
namespace RalsaZo.Models.General.Dashboard
{
    public class BartabDashboardClientCountGraph
    {
    }
}
