/*
 * Product data: GTIN, NCM and description, plus an integer GTIN type code and an integer CEST.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class FiscalProduct
    {
        public string GTIN { get; set; }

        public string NCM { get; set; }

        public string Description { get; set; }

        public int GTINType { get; set; }
        public int CEST { get; set; }
    }
}
