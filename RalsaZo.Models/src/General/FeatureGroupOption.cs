/*
 * Boolean switches grouped under one FeatureGroupOptionID, one per area: product and service
 * invoices, other invoices, POS, sale orders, e-commerce, banking, cash flow and stock control.
 */
namespace RalsaZo.Models.General
{
    public class FeatureGroupOption
    {
        public int FeatureGroupOptionID { get; set; }
        public bool NfProduct { get; set; }
        public bool NfService { get; set; }
        public bool InvoiceOther { get; set; }
        public bool Pos { get; set; }
        public bool SaleOrder { get; set; }
        public bool Ecommerce { get; set; }
        public bool Banking { get; set; }
        public bool CashFlow { get; set; }
        public bool StockControl { get; set; }
    }
}
