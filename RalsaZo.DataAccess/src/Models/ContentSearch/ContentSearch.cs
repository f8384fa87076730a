/*
 * The result of a search across areas, holding one PagedList each for catalog, contact, financial,
 * invoice, purchase and sale records.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.ContentSearch
{
    public class ContentSearch
    {
        public PagedList<CatalogRecord> Catalog { get; set; }
        public PagedList<ContactRecord> Contact { get; set; }
        public PagedList<FinancialRecord> Financial { get; set; }
        public PagedList<InvoiceRecord> Invoice { get; set; }
        public PagedList<PurchaseRecord> Purchase { get; set; }
        public PagedList<SaleRecord> Sale { get; set; }
    }
}
