using RalsaZo.Models.Sync;
using System;
using System.Collections.Generic;

namespace CyraRel.Models
{
    /// <summary>
    /// Print payload for a bar tab's consumption. PrinterNumber selects the device by the
    /// enumeration in its own comment, so values outside 0 to 3 name no listed printer.
    /// </summary>
    public class BarTabConsumptionPrint
    {
        /// <summary>
        /// Número da impressora que será impresso o comprovante. Enumerador: 0 = Impressora não fiscal 1, 1 = Impressora não fiscal 2, 2 = Térmica 1, 3 = Térmica 2
        /// </summary>
        /// <value>
        /// The printer number.
        /// </value>
        public int PrinterNumber { get; set; }

        /// <summary>
        /// Gets or sets the bar tab number.
        /// </summary>
        /// <value>
        /// The bar tab number.
        /// </value>
        public long BarTabNumber { get; set; }

        /// <summary>
        /// The order date.
        /// </summary>
        public DateTime OrderDate { get; set; }

        /// <summary>
        /// Gets or sets the attendant.
        /// </summary>
        /// <value>
        /// The attendant.
        /// </value>
        public String attendant { get; set; }

        /// <summary>
        /// Bar Tab Consumption
        /// </summary>
        public Consumption Consumption { get; set; }

        /// <summary>
        /// Gets or sets the list items.
        /// </summary>
        /// <value>
        /// The list items.
        /// </value>
        public List<ConsumptionItem> ListItems { get; set; }

        /// <summary>
        /// Bar Tab Companies
        /// </summary>
        public List<Company> Companies { get; set; }
    }
}
