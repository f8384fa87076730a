using RalsaZo.Models.Sync;
using System;
using System.Collections.Generic;

namespace CyraRel.Models
{
    /// <summary>
    /// Itens de um consumo a imprimir numa impressora de produção (cozinha, bar)
    /// </summary>
    public class ConsumptionPrintItem
    {
        public Consumption Consumption { get; set; }

        public int PrinterNumber { get; set; }

        public int BarTabNumber { get; set; }

        public DateTime OrderDate { get; set; }

        public List<ConsumptionItem> ListItems { get; set; }

        public List<ItemCategoryNote> ListItemCategoryNotes { get; set; }

        public int CurrentPrinterCount { get; set; }

        public int TotalPrinterCount { get; set; }
    }
}
