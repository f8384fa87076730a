/*
 * Mutable record with no logic holding import fields for an item and a list of
 * InvoiceItemImportAddition children.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceItemImport
    {
        public int InvoiceItemImportID { get; set; }
        public int InvoiceID { get; set; }
        public int InvoiceItemID { get; set; }
        public string ImportDeclarationNumber { get; set; }
        public DateTime ImportDeclarationDate { get; set; }
        public string ImportClearanceSite { get; set; }
        public string ImportClearanceUF { get; set; }
        public DateTime ImportClearanceDate { get; set; }
        public int ImportTransportRouteType { get; set; }
        public decimal? ImportAFRMM { get; set; }
        public int ImportType { get; set; }
        public string ImportPurchaseDocument { get; set; }
        public string ImportPurchaseUF { get; set; }
        public string ImportExportCode { get; set; }
        /// <summary>
        /// Starts null and must be assigned before use; each addition carries InvoiceItemImportID
        /// and ItemImportTempID, which match this record's fields of the same names only if callers
        /// set them so.
        /// </summary>
        public List<InvoiceItemImportAddition> Additions { get; set; }
        public int TempID { get; set; }
        public int ItemImportTempID { get; set; }
    }
}
