/*
 * Agenda filters 0 to 5; ShowAll at 0 is also the default value.
 */
namespace RalsaZo.Models.WorkOrder
{
    public enum AgendaTypesEnum
    {
        ShowAll = 0,
        Schedule = 1,
        Payable = 2,
        Receivable = 3,
        Sales = 4,
        Purchases = 5
    }
}
