/*
 * Reads consumptions by ID or by operation and inserts or updates them, all through the
 * transaction passed in at construction. Every read path ends in LoadItemsAndEvents, which builds
 * Items as a parent/child tree from ConsumptionItems and fills Events from ConsumptionEvents.
 * Callers therefore get fully loaded consumptions, or null when nothing matches.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Consumos das comandas (tabela Consumptions), com seus itens (ConsumptionItems) e eventos (ConsumptionEvents)
    /// </summary>
    class Consumption : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public Consumption(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public RalsaZo.Models.Sync.Consumption GetConsumptionByID(long id)
        {
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE ID = @ID", TablesEnum.Consumptions);

            var consumption = ExecuteFirst<RalsaZo.Models.Sync.Consumption>(transaction, sqlStatement, new Dictionary<string, object> { { "@ID", id } });
            // Only a found row is loaded; a missing ID returns null without querying the child
            // tables.
            if (consumption != null)
                LoadItemsAndEvents(consumption);

            return consumption;
        }

        public RalsaZo.Models.Sync.Consumption GetConsumptionByOperationID(string operationID)
        {
            var consumptions = GetConsumptionsByOperationID(operationID);

            // The list is ordered by ID, so the last element is the newest: for IDs 3, 7 and 9
            // this returns the consumption with ID 9. A null list passes straight through when the
            // operation has none.
            return consumptions == null ? null : consumptions[consumptions.Count - 1];
        }

        /// <summary>
        /// Consumos da venda, do mais antigo ao mais novo; null quando não há nenhum
        /// </summary>
        public List<RalsaZo.Models.Sync.Consumption> GetConsumptionsByOperationID(string operationID)
        {
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE OperationID = @OperationID ORDER BY ID", TablesEnum.Consumptions);

            var consumptions = ExecuteList<RalsaZo.Models.Sync.Consumption>(transaction, sqlStatement, new Dictionary<string, object> { { "@OperationID", operationID } });
            // An empty result is turned into null; the single-consumption lookup above relies on
            // this to avoid indexing an empty list.
            if (consumptions.Count == 0)
                return null;

            consumptions.ForEach(LoadItemsAndEvents);
            return consumptions;
        }

        /// <summary>
        /// Gives the same result as GetConsumptionsByOperationID, including null when nothing
        /// matches.
        /// </summary>
        public List<RalsaZo.Models.Sync.Consumption> GetListConsumptionByOperationID(string operationID)
        {
            return GetConsumptionsByOperationID(operationID);
        }

        /// <summary>
        /// Grava o consumo e preenche o ID gerado
        /// </summary>
        public void InsertComsumption(RalsaZo.Models.Sync.Consumption consumption)
        {
            // Insert's result becomes the new ID. The names after the entity include Items and
            // Events, the two list members that LoadItemsAndEvents fills from other tables.
            consumption.ID = Insert(transaction, TablesEnum.Consumptions.ToString(), consumption, "ID", "Items", "Events");
        }

        public void UpdateComsumption(RalsaZo.Models.Sync.Consumption consumption)
        {
            Update(transaction, TablesEnum.Consumptions.ToString(), consumption, "ID");
        }

        private void LoadItemsAndEvents(RalsaZo.Models.Sync.Consumption consumption)
        {
            var parameters = new Dictionary<string, object> { { "@ConsumptionID", consumption.ID } };

            var items = ExecuteList<RalsaZo.Models.Sync.ConsumptionItem>(transaction, string.Format("SELECT * FROM {0} WHERE ConsumptionID = @ConsumptionID ORDER BY ID", TablesEnum.ConsumptionItems), parameters);
            // Every child list is created before the tree is built, so Add below never meets a
            // null list, and items without children end with an empty list rather than null.
            items.ForEach(item => item.ChildrenConsumptionItems = new List<RalsaZo.Models.Sync.ConsumptionItem>());

            // Itens do primeiro nível, com os filhos (adicionais) em ChildrenConsumptionItems; um filho cujo pai não está no consumo fica no primeiro nível
            consumption.Items = new List<RalsaZo.Models.Sync.ConsumptionItem>();
            foreach (var item in items)
            {
                // The parent lookup is a linear Find over this consumption's own items, so only
                // parents loaded here count. Example: items 10 (no parent), 11 (parent 10) and 12
                // (parent 99, not loaded) give Items = [10, 12] and children of 10 = [11]; deeper
                // levels nest the same way.
                var parent = item.ParentConsumptionItemID.HasValue ? items.Find(a => a.ID == item.ParentConsumptionItemID.Value) : null;
                (parent == null ? consumption.Items : parent.ChildrenConsumptionItems).Add(item);
            }
            // Reuses the same @ConsumptionID parameter dictionary; the event list is replaced
            // outright, ordered by ID.
            consumption.Events = ExecuteList<RalsaZo.Models.Sync.ConsumptionEvent>(transaction, string.Format("SELECT * FROM {0} WHERE ConsumptionID = @ConsumptionID ORDER BY ID", TablesEnum.ConsumptionEvents), parameters);
        }
    }
}
