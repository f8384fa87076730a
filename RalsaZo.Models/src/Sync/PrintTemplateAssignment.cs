using System;

namespace RalsaZo.Models.Sync
{
    public class PrintTemplateAssignment
    {
        /// <summary>
        /// Identificador da fila de impressão. Null = aplica-se a todas as filas da instalação.
        /// </summary>
        public int? PosPrintQueueID { get; set; }
        /// <summary>
        /// Holds only the template key; the layout itself travels in LayoutJson.
        /// </summary>
        public int PrintTemplateID { get; set; }
        /// <summary>
        /// Tipo de impressão: PlacedOrder | Receipt.
        /// </summary>
        public string PrintType { get; set; }
        /// <summary>
        /// Layout is raw JSON text, and this model does not parse or validate it.
        /// </summary>
        public string LayoutJson { get; set; }
        public DateTime LastChange { get; set; }
        public DateTime? SyncDate { get; set; }
    }
}
