/*
 * Holds one import declaration for an invoice line: declaration number and date, clearance site,
 * state and date, transport route, third-party import details and exporter code. Its additions are
 * kept in a child list.
 */
using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceItemImport
    {
        public int InvoiceItemImportID { get; set; }
        public int InvoiceID { get; set; }
        public int InvoiceItemID { get; set; }
        public string ImportDeclarationNumber { get; set; }
        public string ImportDeclarationDate { get; set; }
        public string ImportClearanceSite { get; set; }
        public string ImportClearanceUF { get; set; }
        public string ImportClearanceDate { get; set; }
        /// <summary>
        /// Route and import type are plain ints, so an unset record reads 0 for both.
        /// </summary>
        public int ImportTransportRouteType { get; set; }
        public string ImportAFRMM { get; set; }
        public int ImportType { get; set; }//Entrada por conta e ordem de terceiros
        public string ImportPurchaseDocument { get; set; }
        public string ImportPurchaseUF { get; set; }
        public string ImportExportCode { get; set; }
        public List<InvoiceItemImportAddition> Additions { get; set; }

    }
    
}
