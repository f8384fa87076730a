namespace RalsaZo.Models.WorkOrder
{
    public class WorkOrderExport
    {
    }
}
