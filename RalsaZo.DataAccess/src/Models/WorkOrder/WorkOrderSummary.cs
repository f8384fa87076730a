/*
 * An empty class with no members, so an instance carries no data.
 */
namespace RalsaZo.Models.WorkOrder
{
    public class WorkOrderSummary
    {
    }
}
