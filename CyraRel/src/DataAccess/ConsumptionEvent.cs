/*
 * Inserts consumption events into ConsumptionEvents with the transaction held since construction,
 * writing the generated ID onto the event and returning it.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Eventos dos consumos: transferências, cancelamentos (tabela ConsumptionEvents do arquivo SQLite)
    /// </summary>
    class ConsumptionEvent : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ConsumptionEvent(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public long InsertConsumptionEvent(RalsaZo.Models.Sync.ConsumptionEvent consumptionEvent)
        {
            // Insert yields a nullable ID. If it is null, .Value throws InvalidOperationException,
            // and by then the null has already been stored on the event.
            return (consumptionEvent.ID = Insert(transaction, TablesEnum.ConsumptionEvents.ToString(), consumptionEvent, "ID")).Value;
        }
    }
}
