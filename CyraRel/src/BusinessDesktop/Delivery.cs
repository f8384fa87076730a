/*
 * Groups delivery consumption items by the printers they name and sends one print job per printer
 * to PrinterBusiness. Category notes are read once inside a transaction, and every job gets the
 * same notes list. Jobs are numbered on from currentPrinterCount, so a caller printing several
 * batches can report a running count out of totalPrinterCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyraRel.BusinessDesktop
{
    public class Delivery
    {
        private Models.DatabaseConfig databaseConfig;

        public Delivery(Models.DatabaseConfig databaseConfig)
        {
            this.databaseConfig = databaseConfig;
        }

        public void PrintConsumptionItems(RalsaZo.Models.Sync.DeliveryConsumption deliveryConsumption, List<RalsaZo.Models.Sync.ConsumptionItem> consumptionItems, int currentPrinterCount, int totalPrinterCount)
        {
            using (Models.DatabaseTransaction databaseTransaction = new Models.DatabaseTransaction(databaseConfig))
            {
                List<RalsaZo.Models.Sync.ItemCategoryNote> listItemCategoryNotes = new DataAccess.ItemCategoryNote(databaseTransaction).ListItemCategoryNotes();

                Dictionary<int, List<RalsaZo.Models.Sync.ConsumptionItem>> dictionaryConsumptionItems = new Dictionary<int, List<RalsaZo.Models.Sync.ConsumptionItem>>();

                foreach (RalsaZo.Models.Sync.ConsumptionItem consumptionItem in consumptionItems)
                {
                    // Items with no printer numbers are left out of every print job.
                    if (string.IsNullOrEmpty(consumptionItem.PrinterNumbers))
                        continue;

                    string[] arrayPrinterNumber = consumptionItem.PrinterNumbers.Split(new char[] { ',' });
                    // Duplicates are removed by their text, so "1,1,2" adds the item once to
                    // printer 1 and once to printer 2.
                    arrayPrinterNumber = arrayPrinterNumber.Distinct().ToArray();

                    foreach (string printerNumber in arrayPrinterNumber)
                    {

                        // Every entry must parse as an integer. An empty entry, as in "1,,2",
                        // throws before anything is printed.
                        if (!dictionaryConsumptionItems.ContainsKey(int.Parse(printerNumber)))
                            dictionaryConsumptionItems.Add(int.Parse(printerNumber), new List<RalsaZo.Models.Sync.ConsumptionItem>());

                        dictionaryConsumptionItems[int.Parse(printerNumber)].Add(consumptionItem);
                    }
                }

                // Only the notes were read in this transaction, so it is committed before printing
                // starts.
                databaseTransaction.Commit();

                // Example: with currentPrinterCount 2 and three printers, the jobs are numbered 3,
                // 4 and 5.
                int printerCount = currentPrinterCount;

                foreach (KeyValuePair<int, List<RalsaZo.Models.Sync.ConsumptionItem>> kvp in dictionaryConsumptionItems)
                {
                    var consumptionPrintItem = new Models.ConsumptionPrintItem();
                    consumptionPrintItem.PrinterNumber = kvp.Key;
                    consumptionPrintItem.BarTabNumber = 0;
                    // The order date is the time of printing, not a date taken from the delivery.
                    consumptionPrintItem.OrderDate = DateTime.Now;
                    consumptionPrintItem.ListItems = kvp.Value;
                    consumptionPrintItem.ListItemCategoryNotes = listItemCategoryNotes;

                    new BusinessDesktop.PrinterBusiness().PrintDeliveryConsumptionItem(deliveryConsumption, consumptionPrintItem, ++printerCount, totalPrinterCount);
                }
            }
        }

    }
}
