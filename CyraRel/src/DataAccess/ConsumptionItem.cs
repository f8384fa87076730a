using CyraRel.Models;
using RalsaZo.Models.Sync;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Itens dos consumos (tabela ConsumptionItems do arquivo SQLite)
    /// </summary>
    class ConsumptionItem : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ConsumptionItem(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        /// <summary>
        /// Grava o item, preenche e devolve o ID gerado
        /// </summary>
        public long InsertConsumptionItem(RalsaZo.Models.Sync.ConsumptionItem consumptionItem)
        {
            return consumptionItem.ID = Insert(transaction, TablesEnum.ConsumptionItems.ToString(), consumptionItem, "ID");
        }

        public void UpdateConsumptionItem(RalsaZo.Models.Sync.ConsumptionItem consumptionItem)
        {
            Update(transaction, TablesEnum.ConsumptionItems.ToString(), consumptionItem, "ID");
        }
    }
}
